using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Container of items
/// </summary>
public class ItemDataBaseList : ScriptableObject {

    /// <summary>
    /// List of all default items
    /// </summary>
    [SerializeField]
    public List<Item> itemList = new List<Item>();

	/// <summary>
	/// Gets the copy of item by iD
	/// </summary>
	/// <returns>The item by I.</returns>
	/// <param name="id">Item iD</param>
	public Item getItemByID(int id)
	{
		// Linear scan where the first entry with this id wins, so later duplicates are never
		// returned.
		for(int i = 0; i < itemList.Count; i++)
		{
			if(itemList[i].itemID == id)
			{
				// A copy is returned so callers can change fields without altering the database.
				return itemList[i].getCopy();
			}
		}
		return null;
	}
	
	/// <summary>
	/// Gets the item by name. It returns a copy
	/// </summary>
	/// <returns>The item by name.</returns>
	/// <param name="name">Name of the item</param>
	public Item getItemByName(string name)
	{
		for(int i = 0; i < itemList.Count; i++)
		{
			// Uses a culture-sensitive case-insensitive match. A null argument or a null itemName
			// throws a NullReferenceException.
			if(itemList[i].itemName.ToLower().Equals(name.ToLower()))
			{
				return itemList[i].getCopy();
			}		
		}
		return null;
	}

    /// <summary>
    /// Returns a copy of the item with specified identifier
    /// </summary>
    /// <param name="identifier">Identifier of item</param>
    /// <returns>Item object</returns>
    public Item getItemByIdentifier(string identifier)
    {
        // Ignores case with invariant-culture rules and returns the first match. A null argument
        // matches only items whose identifier is null.
        Item foundItem = itemList.FirstOrDefault(p => string.Equals(identifier, p.identifier, System.StringComparison.InvariantCultureIgnoreCase));
        if(foundItem != null)
        {
            return foundItem.getCopy();
        }
        return null;
    }
}
