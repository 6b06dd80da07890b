/*
 * Starts a dialogue when the object is used, unless it is busy, and routes the explicit IClickable
 * and IReceivable calls to its Describe and ApplyItem members.
 */
using UnityEngine;

public class TalkableObject : ClickableObject, IClickable, IReceivable
{
    /// <summary>
    /// Fallback conversation name for Use when no name is passed; if both are empty, nothing
    /// starts.
    /// </summary>
    public string dialogueName;

    public bool isBusy;

    private void Start()
    {
        interactionManager = InteractionManager.FindInteractionManager();
        dialogueRepository = InteractionManager.FindDialogueRepository();
    }

    public void Use(string name = null)
    {
        // While isBusy is true, Use returns without zooming or talking.
        if (!isBusy)
        {
            if (!string.IsNullOrEmpty(name))
            {
                TriggerZoom(false);
                dialogueRepository.StartConversation(name, null, this, false);
            }
            else
            {
                if (!string.IsNullOrEmpty(dialogueName))
                {
                    TriggerZoom(false);
                    dialogueRepository.StartConversation(dialogueName, null, this, false);
                }
            }
        }
    }

    void IClickable.Describe(string name)
    {
        Describe(name);
    }

    void IReceivable.ApplyItem(ItemOnObject item)
    {
        ApplyItem(item);
    }
}
