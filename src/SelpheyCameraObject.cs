/*
 * A left click starts the leftClickText conversation with no object context and no zoom.
 * Description and item application forward to the ClickableObject implementations.
 */
using UnityEngine;

public class SelpheyCameraObject : ClickableObject, IClickable, IReceivable {
	public string leftClickText;

	void Start () {
		interactionManager = InteractionManager.FindInteractionManager();
		dialogueRepository = InteractionManager.FindDialogueRepository ();
	}
	
	public void Use(string name = null) {
		dialogueRepository.StartConversation (leftClickText, null, null, false);
	}

	void IClickable.Describe (string name) {
		this.Describe (name);
	}

	void IReceivable.ApplyItem (ItemOnObject item) {
		this.ApplyItem (item);
	}
}
