using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's inventory in the hub, the bottom 75 px of the screen: width by height slots of slotSize
/// pixels, the first one centred on the inventory's position. Each item is a copy from the item database
/// (Resources/ItemDatabase) held by a UI object in its slot, Inventory / Slots / Slot / Item, which
/// carries ItemOnObject, SplitItem and ConsumeItem, with its icon as its first child and its SlotCover.
/// In a stackable inventory a picked-up item joins the stack of its id.
/// </summary>
public class Inventory : MonoBehaviour
{
	public List<Item> ItemsInInventory = new List<Item>();
	public bool stackable = true;
	public int width = 8;
	public int height = 1;
	public int slotSize = 60;

	private ItemDataBaseList itemDatabase;
	private Transform slots;

	private void Start()
	{
		itemDatabase = Resources.Load<ItemDataBaseList>("ItemDatabase");
		slots = new GameObject("Slots", typeof(RectTransform)).transform;
		slots.parent = transform;
		for (int i = 0; i < width * height; i++)
		{
			var slot = NewUIObject("Slot", slots);
			slot.position = transform.position + new Vector3(i % width * slotSize, i / width * slotSize);
		}
	}

	private RectTransform NewUIObject(string name, Transform parent)
	{
		var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
		rect.parent = parent;
		rect.position = parent.position;
		rect.sizeDelta = new Vector2(slotSize, slotSize);
		return rect;
	}

	/// <summary>
	/// The item goes into the inventory and the world object, if any, leaves the scene.
	/// </summary>
	public void PickUpItem(int id, GameObject worldObject)
	{
		if (AddItem(itemDatabase.getItemByID(id), true) != null && worldObject != null)
		{
			Destroy(worldObject);
		}
	}

	/// <summary>
	/// The item goes into the inventory; the world object is left to the caller.
	/// </summary>
	public GameObject addItemToInventory(int id, GameObject worldObject)
	{
		return AddItem(itemDatabase.getItemByID(id), true);
	}

	/// <summary>
	/// A new stack of the item with that value, in a slot of its own.
	/// </summary>
	public GameObject addItemToInventory(int id, int value)
	{
		var item = itemDatabase.getItemByID(id);
		if (item != null)
		{
			item.itemValue = value;
		}
		return AddItem(item, false);
	}

	/// <summary>
	/// Returns the item's object, or null when there is no such item or no free slot.
	/// </summary>
	private GameObject AddItem(Item item, bool joinsStack)
	{
		if (item == null)
		{
			return null;
		}

		var stack = joinsStack && stackable ? ItemObjects().FirstOrDefault(o => o.item.itemID == item.itemID) : null;
		if (stack != null)
		{
			stack.item.itemValue += item.itemValue;
			return stack.gameObject;
		}

		var slot = slots.Cast<Transform>().FirstOrDefault(s => s.childCount == 0);
		if (slot == null)
		{
			return null;
		}

		var itemObject = NewUIObject(item.itemName, slot).gameObject;
		NewUIObject("Icon", itemObject.transform).gameObject.AddComponent<Image>();
		NewUIObject("SlotCover", itemObject.transform).gameObject.AddComponent<SlotCover>();
		itemObject.AddComponent<ItemOnObject>().item = item;
		itemObject.AddComponent<SplitItem>();
		itemObject.AddComponent<ConsumeItem>();
		updateItemList();
		return itemObject;
	}

	/// <summary>
	/// Takes one of the item away; its object goes with the last one.
	/// </summary>
	public void RemoveItem(int id)
	{
		var itemObject = ItemObjects().FirstOrDefault(o => o.item.itemID == id);
		if (itemObject != null && --itemObject.item.itemValue <= 0)
		{
			itemObject.transform.parent = null;
			Destroy(itemObject.gameObject);
			updateItemList();
		}
	}

	public bool checkIfItemAllreadyExist(int id)
	{
		return ItemsInInventory.Any(i => i.itemID == id);
	}

	/// <summary>
	/// The live item, not a copy, so that a change to it shows in the inventory.
	/// </summary>
	public Item GetItemObjectById(int id)
	{
		return ItemsInInventory.FirstOrDefault(i => i.itemID == id);
	}

	/// <summary>
	/// Reads the items from the slots, in slot order.
	/// </summary>
	public void updateItemList()
	{
		ItemsInInventory = ItemObjects().Select(o => o.item).ToList();
	}

	private IEnumerable<ItemOnObject> ItemObjects()
	{
		return slots.Cast<Transform>().Where(s => s.childCount > 0).Select(s => s.GetChild(0).GetComponent<ItemOnObject>());
	}
}
