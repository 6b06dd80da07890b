/*
 * Splits an inventory stack in half when its slot is left-clicked while the configured split key
 * is held. Update tracks the key state using the InputManager asset loaded in Start. OnPointerDown
 * then halves the item's value and adds the rest as a new entry.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class SplitItem : MonoBehaviour, IPointerDownHandler {
	bool pressingButtonToSplit;
	public Inventory inv;
	static InputManager inputManagerDatabase = null;

	void Update(){
		if(Input.GetKeyDown(inputManagerDatabase.SplitItem))
			pressingButtonToSplit = true;
		
		if(Input.GetKeyUp(inputManagerDatabase.SplitItem))
			pressingButtonToSplit = false;
	}

	void Start(){
		inputManagerDatabase = Resources.Load("InputManager") as InputManager;
	}

	public void OnPointerDown(PointerEventData data){
		// get the inventory
		inv = gameObject.transform.parent.parent.parent.GetComponent<Inventory>();

		// A split also needs a stackable inventory with a free slot, that is, fewer items than
		// width times height.
		if( data.button == PointerEventData.InputButton.Left && 
			pressingButtonToSplit == true && 
			inv.stackable == true && 
			inv.ItemsInInventory.Count < (inv.height * inv.width) )
		{
			ItemOnObject ioo = GetComponent<ItemOnObject>();
			if(ioo.item.itemValue > 1)
			{
                // Integer halving keeps the smaller half in place: a stack of 7 keeps 3, and 4 is
                // added as the new entry.
                int OldValue = ioo.item.itemValue;
                ioo.item.itemValue = ioo.item.itemValue / 2;
                OldValue -= ioo.item.itemValue ;
                inv.addItemToInventory(ioo.item.itemID, OldValue);
				
				// A duplication object, when present, has its value set to the reduced amount.
				if(GetComponent<ConsumeItem>().duplication!=null){
					GameObject go = GetComponent<ConsumeItem>().duplication; 
					go.GetComponent<ItemOnObject>().item.itemValue = ioo.item.itemValue; 
				}

				inv.updateItemList();
			}
		}
	}

}
