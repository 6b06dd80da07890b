/*
 * Base class for scene objects the player can left-click, right-click or drop a dragged item on.
 * The mouse callbacks record which kind of interaction happened and pass the object to the
 * interaction manager. The positioning helpers let a caller test whether a horizontal position is
 * close enough or find the nearest spot to stand. Hidden and Disabled toggle renderers and
 * colliders, and the dialogue methods start conversations through the shared dialogue repository.
 */
using UnityEngine;

public class ClickableObject : MonoBehaviour
{
    public bool IsRightClick
    {
        get;
        set;
    }
	public bool isPositionRequired = true;

    public bool IsDraggedOn
    {
        get;
        set;
    }
        
    public float[] requiredUserXPositions;
    public Vector2 textOffset;
	public string rightClickText;
	public string dialogueReceiveItem;
    public bool triggersZoom = false;
	public Vector3 zoomVector = new Vector3(0f, 0f, -3.7f);
  
    internal InteractionManager interactionManager;
    internal TextRepositoryObject dialogueRepository;
		
	/// <summary>
	/// Half-width of the band accepted around each required position in IsUserPositioned.
	/// </summary>
	float allowableDelta;
	
	void Start()
	{
        interactionManager = InteractionManager.FindInteractionManager();
        dialogueRepository = InteractionManager.FindDialogueRepository();

	}
	
	void OnMouseDown()
	{		
		// Clearing the flag keeps an earlier drop from being mistaken for this click.
		IsDraggedOn = false;

        if (interactionManager.InteractionAllowed)
        {
            IsRightClick = false;
            interactionManager.SetObjectClicked(this);
        }
    }

    void OnMouseOver()
    {
        // Right clicks are handled here because OnMouseDown reports only the left button.
        if (Input.GetMouseButtonDown(1))
        {
            IsDraggedOn = false;

            if (interactionManager.InteractionAllowed)
            {
                IsRightClick = true;
                interactionManager.SetObjectClicked(this);
            }
        }

        // Releasing the left button over the object while an item is dragged counts as a drop, and
        // it is reported even when InteractionAllowed is false.
        if (Input.GetMouseButtonUp(0) && interactionManager.IsItemDragged)
        {
            IsRightClick = false;
            IsDraggedOn = true;
            interactionManager.SetObjectClicked(this);
        }
    }

	/// <summary>
	/// Returns true at once when positioning is not required. Otherwise the position must lie
	/// within plus or minus allowableDelta of any listed x, or of the object's own x when none are
	/// listed: with positions {2, 5} and delta 0.5, an input of 4.6 passes via 5.
	/// </summary>
	public bool IsUserPositioned(float horizontalPosition)
	{
        bool isPositioned = true;

        if (isPositionRequired)
        {
            isPositioned = false;

            if (requiredUserXPositions != null && requiredUserXPositions.Length > 0)
            {
                foreach (var position in requiredUserXPositions)
                {
                    if ((position - allowableDelta) <= horizontalPosition && horizontalPosition <= (position + allowableDelta))
                    {
                        isPositioned = true;
                        break;
                    }
                }
            }
            else
            {
                isPositioned = ((transform.position.x - allowableDelta) <= horizontalPosition && horizontalPosition <= (transform.position.x + allowableDelta));                
            }
        }

        return isPositioned;
	}

	/// <summary>
	/// Returns the input unchanged when positioning is not required. Otherwise it returns the
	/// nearest listed x, or the object's own x when the list is null or empty: with {2, 5} and 3.6,
	/// it returns 5 (distance 1.4 against 1.6). Because the comparison is strict, a tie keeps the
	/// earlier entry.
	/// </summary>
	public float GetClosestRequiredPosition(float horizontalPosition)
	{
		float closestRequiredXPosition = horizontalPosition;

		if (isPositionRequired)
		{
			closestRequiredXPosition = transform.position.x;

			float shortestDistance = float.MaxValue;

			if (requiredUserXPositions != null)
			{
				foreach (var position in requiredUserXPositions)
				{
					var distance = Mathf.Abs(horizontalPosition - position);

					if (distance < shortestDistance)
					{
						closestRequiredXPosition = position;
						shortestDistance = distance;
					}
				}
			}
		}

		return closestRequiredXPosition;
	}

	/// <summary>
	/// Hiding turns off every child renderer and also disables the colliders, so a hidden object
	/// cannot be clicked.
	/// </summary>
	public void Hidden(bool isHidden)
	{
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

		foreach (Renderer rend in renderers)
		{
			rend.enabled = !isHidden;
		}

        Disabled(isHidden);
	}

	public void Disabled(bool isDisabled)
	{
		// Only the first BoxCollider2D and the first BoxCollider found in the hierarchy are
		// toggled.
		BoxCollider2D box2D = gameObject.GetComponentInChildren<BoxCollider2D>();
		if (box2D != null)
		{
			box2D.enabled = !isDisabled;
		} 

		BoxCollider box = gameObject.GetComponentInChildren<BoxCollider>();
		if (box != null)
		{
			box.enabled = !isDisabled;
		}
	}

	internal void TriggerZoom(bool forceZoom = false)
	{
		// forceZoom lets callers zoom even for objects whose triggersZoom is off.
		if (forceZoom || triggersZoom)
		{
			InteractionManager.ChangeCameraZoom(zoomVector);
		}
	}

	internal void ResetZoom(bool forceReset = false)
	{
		if (forceReset || triggersZoom)
		{
			InteractionManager.ResetCameraZoom();
		}
	}

	/// <summary>
	/// Anchor for the text bubble: the object's position plus textOffset, where a y offset of
	/// exactly 0 means the repository's default vertical offset is used instead.
	/// </summary>
	public Vector2 TextBubblePosition
	{
		get
		{				
			return new Vector2(transform.position.x + textOffset.x, 
			                   transform.position.y + (textOffset.y != 0 ? textOffset.y : dialogueRepository.dialogueVerticalOffset));
		}
	     
		
	}

	// Dialogue functions

	public void Describe (string name = null)
	{
		// Uses the right-click text unless a dialogue name is passed.
		dialogueRepository.StartConversation(name ?? rightClickText, gameObject, GetComponent<TalkableObject>(), true);
	}

	public void ApplyItem(ItemOnObject itemOnObject)
	{
		if (itemOnObject != null)
		{
            string dialogue = null;

            // The object's own dialogueReceiveItem takes precedence and publishes the item
            // identifier as ReceivedItem. Otherwise the item's applyItemDialogue is used and this
            // object's name is published as ItemApplicant. With neither, or with a null item, the
            // negative-line conversation starts.
            if (!string.IsNullOrEmpty(itemOnObject.item.applyItemDialogue) || !string.IsNullOrEmpty(dialogueReceiveItem))
            {
                
                if (!string.IsNullOrEmpty(dialogueReceiveItem))
                {
                    Debug.Log(itemOnObject.item.identifier);
                    Dialoguer.SetGlobalString(Variables.ReceivedItem, itemOnObject.item.identifier);
                    dialogue = dialogueReceiveItem;
                }
                else
                {
                    Dialoguer.SetGlobalString(Variables.ItemApplicant, name);
                    dialogue = itemOnObject.item.applyItemDialogue;
                }

                var talkable = GetComponent<TalkableObject>();
                // With a TalkableObject present, it is passed as the speaker and the game object
                // is passed as null; otherwise the game object itself is passed.
                dialogueRepository.StartConversation(dialogue, talkable != null ? null : gameObject, talkable);
            }
            else
            {
				dialogueRepository.StartConversation("NegativeActionLines");
			}            
        }
		else
		{		
			dialogueRepository.StartConversation("NegativeActionLines");
		}
	}
}
