/*
 * Use picks the routine name, falling back to dialogueRoutine when none is passed. With no name,
 * the item goes straight into the inventory. Otherwise a conversation starts, zoomed and given
 * context through owner when one is set, else through this object.
 */
using UnityEngine;

public class PickableObject : ClickableObject, IClickable {
	public int itemID;
	public string dialogueRoutine;
	public ClickableObject owner;
	private Inventory inventory;

	void Start () {
			inventory = InteractionManager.FindInventory ();
			interactionManager = InteractionManager.FindInteractionManager();
			dialogueRepository = InteractionManager.FindDialogueRepository();			
	}

	public void Use(string name = null) {
		name = name ?? dialogueRoutine;
		if (string.IsNullOrEmpty (name)) {
			inventory.PickUpItem (itemID, gameObject);
		} else if (owner != null) {
			owner.TriggerZoom(false);
			dialogueRepository.StartConversation (name, gameObject, owner, false);
		} else {
			TriggerZoom(false);
			dialogueRepository.StartConversation (name, gameObject, this, false);
		}
	}

	void IClickable.Describe (string name) {
		this.Describe (name);
	}
}
