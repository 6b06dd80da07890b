using UnityEngine;

/// <summary>
/// Script depicts slot cover that is visible at start and occupies size of a slot plus new space but does't obstacle mouse raycasting 
/// </summary>
public class SlotCover : MonoBehaviour {

    Inventory inv;
    RectTransform rT;

    void Start ()
    {
        // The Inventory must sit exactly four parents up. A shallower hierarchy throws here.
        inv = transform.parent.parent.parent.parent.GetComponent<Inventory>();
        rT = GetComponent<RectTransform>();
    }

    void Update ()
    {
        // This is read every frame so the cover follows slotSize changes. The z value is dropped
        // when converting to Vector2.
        rT.sizeDelta = new Vector3(inv.slotSize, inv.slotSize, 0f);
    }
}
