/*
 * An object that hides another: the first left-click plays the before text and reveals the
 * concealed object, and later clicks play the after text.
 */
using UnityEngine;

public class ConcealementObject : ClickableObject, IClickable
{
		
	public string leftClickTextBefore;
	public string leftClickTextAfter;

	public GameObject concealedObject;

	ProtagonistController protagonist;

	public bool ObjectConcealed
	{
		get;
		set;
	}


	void Start()
	{		
		interactionManager = InteractionManager.FindInteractionManager();
		protagonist = InteractionManager.FindProtagonist();		
		dialogueRepository = InteractionManager.FindDialogueRepository();
		ObjectConcealed = true;
	}

	public void Use(string name = null)
	{
		if (ObjectConcealed)
		{
			dialogueRepository.StartConversation(leftClickTextBefore, gameObject);

			// With no concealedObject assigned, ObjectConcealed stays true, so the before text
			// repeats on every click.
			if (concealedObject != null)
			{
				var objClickable = concealedObject.GetComponent<ClickableObject>();
				objClickable.Hidden(false);				
				ObjectConcealed = false;
			}						
		}
		else
		{
			// Once the concealed object is revealed, the after text plays.
			dialogueRepository.StartConversation(leftClickTextAfter, gameObject);			
		}
		
	}
	
	/// <summary>
	/// The explicit implementation routes IClickable.Describe to ClickableObject.Describe.
	/// </summary>
	void IClickable.Describe(string name)
	{
		base.Describe(name);
	}
}
