/*
 * A spoon that records in dialogue variables that it was noticed or clicked. A left-click starts
 * the owner's conversation, which zooms the camera only if the owner's triggersZoom is set.
 */
using UnityEngine;

public class BohemianSpoonObject : ClickableObject, IClickable
{
    public string dialoguePickUp;
    public TalkableObject owner;

    // Use this for initialization
    void Start()
    {
        interactionManager = InteractionManager.FindInteractionManager();
        dialogueRepository = InteractionManager.FindDialogueRepository();
    }

    public void Use(string name = null)
    {        
        Dialoguer.SetGlobalBoolean(Variables.SpoonNoticed, true);
        Dialoguer.SetGlobalBoolean(Variables.SpoonClicked, true);
        // Without an owner, Use only sets the two flags and starts no dialogue; the name defaults
        // to the owner's dialogueName.
        if (owner != null)
        {
            name = name ?? owner.dialogueName;
			owner.TriggerZoom(false);
            dialogueRepository.StartConversation(name, gameObject, owner);
        }
    }

    /// <summary>
    /// Declared with new, so it hides ClickableObject.Describe rather than overriding it, and a
    /// call made through a ClickableObject reference skips the SpoonNoticed flag.
    /// </summary>
    public new void Describe(string name = null)
    {
        Dialoguer.SetGlobalBoolean(Variables.SpoonNoticed, true);
        base.Describe(name);
    }


}
