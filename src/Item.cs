using UnityEngine;

/// <summary>
/// Single piece of item that contains data about it
/// </summary>
[System.Serializable]
public class Item
{
    /// <summary>
    /// Identifier of this item
    /// </summary>
	public string identifier;
    
    /// <summary>
    /// Name of this item
    /// </summary>
	public string itemName;
	
	/// <summary>
	/// ID of this item
	/// </summary>
	public int itemID;
    
    /// <summary>
    /// Description of this item
    /// </summary>
	public string itemDescription;
	
	/// <summary>
	/// Icon of this item
	/// </summary>
	public Sprite itemIcon;
	
	/// <summary>
	/// Model of this item
	/// </summary>
	public GameObject itemModel;

    /// <summary>
    /// Type of item
    /// </summary>
	public ItemType itemType;

    /// <summary>
    /// Current item index in the database
    /// </summary>
	public int indexItemInList;
	
	/// <summary>
	/// Value of this item
	/// </summary>
	public int itemValue = 1;

    /// <summary>
    /// This value is also used as an identifier for finding the right string.
    /// If there is no string for this item it means that no one uses this item
    /// </summary>
    public string leftClickText;
    public string applyItemDialogue;

    /// <summary>
    /// Plays at mouse button up. Used in story mode for specifying items
    /// </summary>
    public AudioClip itemSound;

    /// <summary>
    /// Default constructor
    /// </summary>
    public Item()
    {
        
    }

	/// <summary>
	/// Constructor of Item class
	/// </summary>
	/// <param name="name">Name of the item</param>
	/// <param name="id">ID of the item</param>
	/// <param name="desc">Description of the item</param>
	/// <param name="icon">Icon of the item</param>
	/// <param name="model">Model of the item</param>
	/// <param name="type">Type of the item (consumable/equipment)</param>
	/// <param name="sendmessagetext">If you have an effect that you want to trigger with script</param>
	public Item(string name, int id, string desc, Sprite icon, GameObject model, ItemType type, string sendmessagetext)
	{
		// Items built here keep identifier, leftClickText and itemSound null and indexItemInList
		// zero. Lookups by identifier and click dialogue depend on those fields being set
		// elsewhere.
		this.itemName = name;
		this.itemID = id;
		this.itemDescription = desc;
		this.itemIcon = icon;
		this.itemModel = model;
		this.itemType = type;
	}

	/// <summary>
	/// Returns a copy of the item
	/// </summary>
	/// <returns>Copy of this item</returns>
	public Item getCopy()
	{
		// The copy is shallow: icon, model and sound references are shared with the source.
		// Reassigning a field on the copy leaves the database entry unchanged.
		return (Item)MemberwiseClone();
	}
}
