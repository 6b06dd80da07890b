/*
 * Serializable dialogue entry: a name, regular and alternate line lists, display settings and
 * thresholds. Defaults are a 4 s duration, threshold 5, a 12 s reset and blocked interaction.
 * getCopy makes a shallow MemberwiseClone, so the copy shares the same lists.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TextItem
{
	// names of the item
	public string dialogueName;

	// properties
	public List<string> regularText;
	public List<string> easterEggText;
	public float duration;
	public bool startsAnimation;
	public bool blocksInteraction;
	public bool hidesInventory;
	
	public float easterEggTrashold;
	public float easterEggResetTimer;
	       
	public bool sequentialCycle;

	public TextItem()
	{
		this.duration = 4.0f;
		this.regularText = new List<string>();
		this.easterEggText = new List<string>();
		this.easterEggTrashold = 5;
		this.easterEggResetTimer = 12.0f;
		this.blocksInteraction = true;
		this.startsAnimation = false;
	}

	public TextItem getCopy()
	{
		return (TextItem)MemberwiseClone();
	}
}
