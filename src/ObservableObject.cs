/*
 * A left click zooms and then starts the leftClickText conversation with this object as context.
 * The explicit IClickable.Describe forwards to ClickableObject.Describe.
 */
using UnityEngine;

public class ObservableObject : ClickableObject, IClickable {
	public string leftClickText;

	void Start () {
		interactionManager = InteractionManager.FindInteractionManager();
		dialogueRepository = InteractionManager.FindDialogueRepository ();
	}

	public void Use(string name = null) {
		TriggerZoom (false);
		dialogueRepository.StartConversation (leftClickText, gameObject, this, true);
	}

	void IClickable.Describe (string name) {
		this.Describe (name);
	}
}
