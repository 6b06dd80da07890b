/*
 * Drives the bartender character through its animator and the props around it. Public methods set
 * the animator's "state" integer (0, 3 or 4), or reveal the drink and cap props and fire their
 * triggers. Update then watches which animator state is current and handles each step once. When a
 * distraction ends on the rising animation, it clears the distracted flag, frees player movement
 * and may start a dialogue. Three serving flags track the serve sequence and are all cleared when
 * the animator returns to idle.
 */
using UnityEngine;

public class BartenderObject : MonoBehaviour {

	public TipJarPickableObject tipJarObject;
	public PickableObject columnaLibreObject;
	public PickableObject bottleCap;

	public AudioClip openingCoalaCola;
	public AudioClip preparingColumnaLibre;
	public AudioClip servingColumnaLibre;
		
	public float distractionDuration = 17.0f;

	public string forbiddenJarText = "Please don't touch that!";

	bool isDistracted;
	bool isServing;
	bool isPreparing;
	bool isSliding;

	Vector3 startingPosition;
	Vector3 targetPosition;

	Inventory inventory;
	TalkableObject talkable;
	ProtagonistController protagonist;
	InteractionManager interactionManager;
	TextRepositoryObject dialogueRepository;

	bool isDialogueAlreadyInitalized;

	Animator anim;
	Animator columnaLibreAnim;
	Animator bottleCapAnim;

	AudioSource audioSource;

	/// <summary>
	/// Parameter and state names are hashed once, so the per-frame comparisons against
	/// shortNameHash and the SetInteger/SetTrigger calls avoid string lookups.
	/// </summary>
	int state = Animator.StringToHash("state");
	int slide = Animator.StringToHash("slide");
	int pop = Animator.StringToHash("pop");

	int animStateIdle = Animator.StringToHash("BartenderIdle");
	int animStateDescending = Animator.StringToHash("BartenderDiving");
	int animStateAscending = Animator.StringToHash("BartenderRising");
	int animStateDown = Animator.StringToHash("BartenderDown");
	int animStateReady = Animator.StringToHash("BartenderReady");
	int animStateRelaxed = Animator.StringToHash("BartenderRelaxed");
	int animStateOpeningCoalaCola = Animator.StringToHash("BartenderOpeningCoalaCola");
	int animStateServingColumnaLibre = Animator.StringToHash("BartenderServingColumnaLibre");
	int animStatePreparingColumnaLibre = Animator.StringToHash("BartenderPreparingColumnaLibre");

	/// <summary>
	/// The setter mirrors the flag into the dialogue system's global BartenderDistracted variable
	/// so conversations can branch on it; assign through this property rather than the field to
	/// keep both in step.
	/// </summary>
	public bool IsDistracted
	{
		get { return isDistracted; }
		set 
		{
			isDistracted = value;
			Dialoguer.SetGlobalBoolean(Variables.BartenderDistracted, value);
		}
	}

	void Start ()
	{
		startingPosition = transform.position;
		targetPosition = new Vector3(startingPosition.x, startingPosition.y - 1f, startingPosition.z);

		inventory = InteractionManager.FindInventory();
		protagonist = InteractionManager.FindProtagonist();
		interactionManager = InteractionManager.FindInteractionManager();
		dialogueRepository = InteractionManager.FindDialogueRepository();

		anim = GetComponent<Animator>();

		talkable = GetComponent<TalkableObject>();

		// The drink and cap props start hidden, with renderers and colliders off, and only
		// ServeColumnaLibre and OpenCoalaCola reveal them.
		columnaLibreObject.Hidden(true);
		bottleCap.Hidden(true);

		
		columnaLibreAnim = columnaLibreObject.GetComponent<Animator>();
		bottleCapAnim = bottleCap.GetComponent<Animator>();

		audioSource = GetComponent<AudioSource>();

	}

	void Update()
	{

		AnimatorStateInfo animState = anim.GetCurrentAnimatorStateInfo(0);

		// Clearing IsDistracted here makes this branch run only once per rise, even though the
		// rising state stays current over several frames.
		if (IsDistracted && animState.shortNameHash == animStateAscending)
		{
			IsDistracted = false;
			anim.SetInteger(state, 0);
			interactionManager.IsMovementObstructed = false;

			// Allows at most one rising dialogue per distraction; DistractBartender and Alert
			// clear the flag again.
			if (!isDialogueAlreadyInitalized)
			{
				isDialogueAlreadyInitalized = true;

								
				// Case 1 applies when the tip jar is in the inventory. Case 2 applies when the
				// protagonist's x is below the bartender's x plus 2: with the bartender at 10 and
				// the protagonist at 11.5, case 2 is chosen. Otherwise no dialogue starts.
				if (inventory.checkIfItemAllreadyExist(Items.TipJar))
				{
					Dialoguer.SetGlobalFloat(Variables.BartenderRisingCase, 1);
					talkable.Use();
				}
				else if (protagonist.transform.position.x < (transform.position.x + 2.0f))
				{
					Dialoguer.SetGlobalFloat(Variables.BartenderRisingCase, 2);
					talkable.Use();
				}
			}
		}
		else if (isServing == false && animState.shortNameHash == animStateOpeningCoalaCola)
		{
			isServing = true;
			anim.SetInteger(state, 0);
		}
		
		else if (isServing)
		{
			
			// Each sound flag makes its clip play once per state entry instead of on every frame
			// the state is current.
			if (isPreparing == false && animState.shortNameHash == animStatePreparingColumnaLibre)
			{
				isPreparing = true;
				audioSource.PlayOneShot(preparingColumnaLibre, 0.6f);
			}
			else if (isSliding == false && animState.shortNameHash == animStateServingColumnaLibre)
			{
				isSliding = true;
				audioSource.PlayOneShot(servingColumnaLibre);
			}
			else if (animState.shortNameHash == animStateIdle)
			{
				isServing = false;
				isPreparing = false;
				isSliding = false;
				Dialoguer.SetGlobalBoolean(Variables.BartenderIsServing, false);
			}			
		}
	}

	/// <summary>
	/// Re-arms the rising dialogue and sets the animator state parameter back to 0.
	/// </summary>
	public void Alert()
	{
		isDialogueAlreadyInitalized = false;
		anim.SetInteger(state, 0);		
	}

	/// <summary>
	/// Falls back to forbiddenJarText when no exclamation is given, and to the tip jar as the
	/// conversation's object when no pickable is passed; the bartender's own TalkableObject is the
	/// speaker.
	/// </summary>
	public void ShowExclamation(string exclamation = null, GameObject pickable = null)
	{
		if (string.IsNullOrEmpty(exclamation))
		{
			exclamation = forbiddenJarText;
		}

		dialogueRepository.StartConversation(exclamation, pickable ?? tipJarObject.gameObject, GetComponent<TalkableObject>());
	}


	/// <summary>
	/// Marks the bartender distracted, including in Dialoguer, re-arms the rising dialogue and sets
	/// animator state 3.
	/// </summary>
	public void DistractBartender(string drink)
	{
		IsDistracted = true;
		isDialogueAlreadyInitalized = false;
		anim.SetInteger(state, 3);
	}

	/// <summary>
	/// Acts only when the jar is in the inventory: it removes the jar there and shows the scene jar
	/// again.
	/// </summary>
	public void ReturnJar()
	{
		if (inventory.checkIfItemAllreadyExist(Items.TipJar))
		{
		    inventory.RemoveItem(Items.TipJar);
            tipJarObject.Hidden(false);
			
		}
	}


	public void OpenCoalaCola()
	{
		// Reveals the cap and fires its pop trigger; when no cap is assigned, nothing happens.
		if (bottleCap != null)
		{
			bottleCap.Hidden(false);
			bottleCapAnim.SetTrigger(pop);
		}
	}

	public void ServeColumnaLibre()
	{
		if (columnaLibreObject != null)
		{
			columnaLibreObject.Hidden(false);
			columnaLibreAnim.SetTrigger(slide);
		}
	}

	public void PrepareColumnaLibre()
	{
		anim.SetInteger(state, 4);
	}

	public void PlayPopSound()
	{		
		audioSource.PlayOneShot(openingCoalaCola);
	}
}
