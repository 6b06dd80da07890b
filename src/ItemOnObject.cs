using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// This script creates a simple floating item on the scene
/// </summary>
public class ItemOnObject : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler , IPointerUpHandler, IBeginDragHandler 
{
    /// <summary>
    /// Screen pixels from the bottom edge. Drops released at or below this height produce no
    /// negative line.
    /// </summary>
    private const float HubHeight = 75;
    public Item item;
    private Image image;
    private InteractionManager interactionManager;
    private Text uiText;
    private Color color;
    private Color selectionColor = Color.red;
    public bool itemSelected = false;
    private bool isMouseOver = false;
    private TextRepositoryObject textRepository;
    
    private void Start()
    {
        // The icon Image must sit on the first child. GetChild(0) throws if there are no children.
        image = transform.GetChild(0).GetComponent<Image>();
        transform.GetChild(0).GetComponent<Image>().sprite = item.itemIcon;

        interactionManager = InteractionManager.FindInteractionManager();
        // Requires an active object tagged GuiText with a Text component, otherwise this throws.
        uiText = GameObject.FindGameObjectWithTag("GuiText").GetComponent<Text>();

        textRepository = InteractionManager.FindDialogueRepository();
    }

    private void Update()
    {
        // While interaction is blocked, the highlight and hover text are cleared every frame, even
        // during hover.
        if(!interactionManager.InteractionAllowed)
        {
            Highlighted(transform, false);
            uiText.text = " ";
            return;
        }

        // The name and highlight are reapplied every frame while hovered. They therefore come back
        // once interaction is allowed again without a new pointer-enter.
        if (isMouseOver)
        {
            uiText.text = item.itemName;
            Highlighted(transform, true);
        }
    }

    /// <summary>
    /// Pressing on the item with the left button and moving picks it up to be dropped on something,
    /// while interaction is allowed.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && interactionManager.InteractionAllowed)
        {
            itemSelected = true;
            interactionManager.SetSelectedInventoryItem(this);
            interactionManager.IsItemDragged = true;
        }
    }

    /// <summary>
    /// The drag ends after the release frame, once ClickableObject, ProtagonistController and
    /// OnPointerUp have seen it; the selection stays for the hero to apply.
    /// </summary>
    private void LateUpdate()
    {
        if (itemSelected && Input.GetMouseButtonUp(0))
        {
            itemSelected = false;
            interactionManager.IsItemDragged = false;
            Highlighted(transform, false);
        }
    }

    /// <summary>
    /// Changes item description in hub
    /// </summary>
    private void OnMouseOver()
    {
        // Unity calls this only for objects with colliders, separately from the EventSystem
        // pointer handlers. It writes the description to the same text as Update.
        if(interactionManager.InteractionAllowed)
        {
            uiText.text = item.itemDescription;
        }
        else
        {
            uiText.text = " ";
        }
    }
    
    /// <summary>
    /// Changes the color of the item when cursor enters trigger area
    /// </summary>
    /// <returns>Coroutine IEnumerator</returns>
    #region mouseIN
    IEnumerator mouseIN()
    {
        for (float i = color.r; i < 0.7; i+= 0.05f)
        {
            color.r = i;
            transform.GetChild(0).GetComponent<Image>().color = color;
            yield return new WaitForSeconds(0.0001f);
        }
        for (float i = color.b; i < 0.1; i += 0.01f)
        {
            color.b = i;
            transform.GetChild(0).GetComponent<Image>().color = color;
            yield return new WaitForSeconds(0.0001f);
        }
    }
    #endregion
    /// <summary>
    /// Changes the color of the item when cursor exits trigger area
    /// </summary>
    #region mouseOut



    IEnumerator mouseOUT()
    {
        for (float i = color.r; i >= 0; i -= 0.05f)
        {
            color.r = i;
            transform.GetChild(0).GetComponent<Image>().color = color;
            yield return new WaitForSeconds(0.0001f);
        }
        for (float i = color.b; i >= 0; i -= 0.005f)
        {
            color.b = i;
            transform.GetChild(0).GetComponent<Image>().color = color;
            yield return new WaitForSeconds(0.1f);
        }
    }
    #endregion
    public void OnPointerEnter(PointerEventData eventData)
    {
        isMouseOver = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        // The hover text is cleared even while interaction is blocked. The highlight stays on when
        // itemSelected is true.
        isMouseOver = false;
        uiText.text = " ";
        if(!interactionManager.InteractionAllowed)
        {
            return;
        }

        if(!itemSelected)
        {
            Highlighted(transform, false);
        }
    }

    /// <summary>
    /// Sets the highlight color of the specified item or resets it to white
    /// </summary>
    private void Highlighted(Transform item, bool isHighlighted)
    {
        Image image = item.GetChild(0).GetComponent<Image>();
        if (isHighlighted)  
        {        
            image.color = selectionColor;
        }
        else 
        {
            image.color = Color.white;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!interactionManager.InteractionAllowed)
        {
            return;
        }
        
        // Right click plays the item sound and then starts the description conversation. Returning
        // here skips the drag and left-click handling.
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            if (item.itemSound != null)
            {
                InteractionManager.ProtagonistPlaySound(item.itemSound);
            }
            textRepository.StartConversation(item.itemDescription, gameObject, null);
            return;
        }

        // Any button other than right reaches this point.
        if (!interactionManager.IsItemDragged)
        {
            // leftClickText is used as the conversation key.
            textRepository.StartConversation(item.leftClickText, gameObject, null);
        }
        else
        {
            // While dragging, a release above the hub that lands on no drag target gives a
            // negative reaction.
            if (Input.mousePosition.y > HubHeight)  //Workaround while there is not any UI elements below inventory
            {
                ClickableObject lastObject = interactionManager.GetLastSelectedObject();
                // The null check short-circuits before IsDraggedOn is read.
                if (lastObject == null || !lastObject.IsDraggedOn)
                {
                    if (!InteractionManager.IsProtagonistDraggedOn)
                    {
                        textRepository.StartConversation("NegativeActionLines");
                    }
                }
            }
        }
    }
}
