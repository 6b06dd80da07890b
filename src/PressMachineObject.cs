/*
 * Runs a press machine state machine. State changes are mirrored into a Dialoguer global float so
 * dialogue can read them. Fill consumes a bottle cap only in Off or Idle. Engage starts the
 * animation and blocks interaction, then Update waits for the PressAfter animator state to finish
 * the cycle and return to Idle.
 */
using UnityEngine;

public class PressMachineObject : ClickableObject, IClickable, IReceivable {
	private Animator anim;
	private Inventory inventory;
	private AudioSource pressAudio;

	/// <summary>
	/// Animator hashes; Update compares the layer-0 shortNameHash against animStateAfter to detect
	/// the end of a press cycle.
	/// </summary>
	int state = Animator.StringToHash ("state");
	int animStateIdle = Animator.StringToHash ("PressIdle");
	int animStateAfter = Animator.StringToHash ("PressAfter");
	int animStateWorking = Animator.StringToHash ("PressWorking");

	public string leftClickText = "PressMachineMain";
	public string dialogueTakingItem = "PressMachineTakingItem";
	PressMachineState machineState;

	/// <summary>
	/// Writing through this property publishes the numeric enum value, for example 4 for Filled.
	/// Start assigns the field directly, so Unknown is never published.
	/// </summary>
	public PressMachineState State{
		get { return machineState; }
		set { 
			machineState = value;
			Dialoguer.SetGlobalFloat(Variables.PressMachineState, (float) value);
		}
	}

	public enum PressMachineState {
		Unknown = -1,
		Off = 0,
		OffFilled = 1,
		Idle = 2,
		WorkingEmpty = 3,
		Filled = 4,
		WorkingFilled = 5
	}

	void Start () {
		anim = GetComponent<Animator> ();
		interactionManager = InteractionManager.FindInteractionManager();
		inventory = InteractionManager.FindInventory();
		dialogueRepository = InteractionManager.FindDialogueRepository();
		pressAudio = GetComponent<AudioSource> ();
		machineState = PressMachineState.Unknown;
	}

	 void Update(){
		if (State == PressMachineState.WorkingEmpty || State == PressMachineState.WorkingFilled) {
			if (anim.GetCurrentAnimatorStateInfo (0).shortNameHash == animStateAfter) {
				// Finish the cycle: undo the zoom, return the animator to state 0, then unblock
				// movement and interaction.
				ResetZoom(false);
				anim.SetInteger(state, 0);
				interactionManager.IsMovementObstructed = false;
				if(State == PressMachineState.WorkingFilled){
					// The taking-item dialogue runs only after a filled press, with no object or
					// owner context.
					dialogueRepository.StartConversation (dialogueTakingItem, null, null, false);
				}
				State = PressMachineState.Idle;
				interactionManager.InteractionAllowed = true;
				
			}
		} else if (machineState == PressMachineState.Unknown && Dialoguer.GetGlobalBoolean (Variables.PapansPressMentioned)) {
			State = PressMachineState.Off;
		}
	}

	public void Use(string name = null) {
		Dialoguer.SetGlobalBoolean(Variables.PressNoticed, true);
		dialogueRepository.StartConversation (leftClickText, gameObject, null, false);
	}

	/// <summary>
	/// Marks the press as noticed before delegating to the base description.
	/// </summary>
	public void Describe(string name = null) {
		Dialoguer.SetGlobalBoolean(Variables.PressNoticed, true);
		base.Describe (name);
	}

	/// <summary>
	/// In any other state, nothing changes and no cap is removed.
	/// </summary>
	public void Fill () {
		if (State == PressMachineState.Off) {
			State = PressMachineState.OffFilled;
			inventory.RemoveItem(Items.BottleCap);
		} else if (State == PressMachineState.Idle) {
			State = PressMachineState.Filled;
			inventory.RemoveItem(Items.BottleCap);
		}
	}

	public void Engage () {
		anim.SetInteger (state, 1);
		TriggerZoom (false);
		pressAudio.Play ();
		// Both filled states lead to WorkingFilled; anything else, Off included, runs empty, and
		// every cycle ends in Idle.
		if (State == PressMachineState.Filled || State == PressMachineState.OffFilled) {
			State = PressMachineState.WorkingFilled;
		} else {
			State = PressMachineState.WorkingEmpty;
		}
		interactionManager.InteractionAllowed = false;
	}

	void IReceivable.ApplyItem (ItemOnObject item) {
		this.ApplyItem (item);
	}
	
}
