/*
 * A clickable, item-receiving vending machine moves through Idle, Working, FullTrey and Empty, and
 * its MachineState setter copies each change into a Dialoguer global float. Engage takes a coin,
 * starts the audio and the animator, blocks movement and sets Working. Update then polls the
 * animator until it reaches the after state, unblocks movement, resets the zoom, and either
 * reveals the bag and sets FullTrey or sets Empty. Use and ApplyItem choose a conversation from
 * the current state. Start must run before the other methods, because it caches the animator,
 * audio source, inventory, interaction manager and dialogue repository.
 */
using UnityEngine;

public class VendingMachineObject : ClickableObject, IClickable, IReceivable {
    public enum VendingMachineState { Idle, Working, FullTrey, Empty };

    public GameObject bagOfSugabytes;
    public string dialogueIdle = "VendingMachineIdle", dialogueEmpty = "VendingMachineEmpty", dialogueWorking = "VendingMachineWorking";
    public string dialogueFullTrey = "There is a bag in the tray!";
    public string dialoguePickUpCandy = "TakingTheSugabytes";

    private Animator anim;
    private Inventory inventory;
    private AudioSource vendingMachineAudio;

    /// <summary>
    /// The hashes are computed once, so the animator parameter is set and Update compares
    /// shortNameHash by int rather than by string.
    /// </summary>
    private int state = Animator.StringToHash("state");
    private int animStateIdle = Animator.StringToHash("VendingMachine");
    private int animStateWorking = Animator.StringToHash("VendingMachineWorking");
    private int animStateAfter = Animator.StringToHash("VendingMachineAfter");

    public VendingMachineState MachineState {
        get { return vendingMachineState; }
        // The cast writes the enum's ordinal to Dialoguer: Idle 0, Working 1, FullTrey 2, Empty 3.
        // Assigning the backing field directly would leave that global stale.
        set { vendingMachineState = value; Dialoguer.SetGlobalFloat(Variables.VendingMachineState, (float)value); }
    }
    /// <summary>
    /// Starts as Idle, the enum default of 0, but it is not copied to Dialoguer until the property
    /// is first assigned.
    /// </summary>
    private VendingMachineState vendingMachineState;

    void Start () {
        anim = GetComponent<Animator>();
        interactionManager = InteractionManager.FindInteractionManager();
        inventory = InteractionManager.FindInventory();
        dialogueRepository = InteractionManager.FindDialogueRepository();
        vendingMachineAudio = GetComponent<AudioSource>();
    }
    void Update() {
        if(MachineState == VendingMachineState.Working) {
            AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);
            // Only layer 0 is checked. Until it is in the VendingMachineAfter state, the machine
            // stays Working.
            if (animInfo.shortNameHash == animStateAfter) {
                interactionManager.IsMovementObstructed = false;
                if (bagOfSugabytes != null) {
                    MachineState = VendingMachineState.FullTrey;
                    PickableObject pickableScript = bagOfSugabytes.GetComponent<PickableObject>();
                    pickableScript.Hidden(false);
                    dialogueRepository.StartConversation(dialogueFullTrey);
                }
                else {
                    // Without a bag, the sequence ends with nothing to collect.
                    MachineState =  VendingMachineState.Empty;
                }
                ResetZoom(false);
            }
        } else if(MachineState != VendingMachineState.Empty && bagOfSugabytes == null) {
            MachineState = VendingMachineState.Empty;
        }
    }

    /// <summary>
    /// new hides ClickableObject.Use rather than overriding it. IClickable calls reach this method
    /// because the class re-lists the interface, but calls through a ClickableObject reference run
    /// the base version.
    /// </summary>
    public new void Use(string name = null) {
        // The noticed flag is set before the state branch, so every click counts.
        Dialoguer.SetGlobalBoolean(Variables.VendingMachineNoticed, true);

        if (MachineState == VendingMachineState.Idle) {
            dialogueRepository.StartConversation(dialogueIdle);
        } else if (MachineState == VendingMachineState.Empty) {
            dialogueRepository.StartConversation(dialogueEmpty);
        } else if (MachineState == VendingMachineState.FullTrey) {
            PickableObject pickableScript = bagOfSugabytes.GetComponent<PickableObject>();
            // The bag's PickableObject handles the pickup with its own dialogue, and the machine
            // then counts as Empty.
            pickableScript.Use(dialoguePickUpCandy);
            MachineState = VendingMachineState.Empty;
        } else {
            dialogueRepository.StartConversation(dialogueWorking);
        }
    }

    public new void Describe(string name = null) {
        // Marks the machine as noticed, as Use does, before the base description runs.
        Dialoguer.SetGlobalBoolean(Variables.VendingMachineNoticed, true);
        base.Describe(name);
    }

    public void ApplyItem(ItemOnObject itemOnObject) {
        if (MachineState == VendingMachineState.Working) {
            dialogueRepository.StartConversation(dialogueWorking);
        } else {
            if (itemOnObject != null) {
                // dialogueReceiveItem takes priority. When both are set, ReceivedItem gets the
                // item identifier and the machine's dialogue plays.
                if(!string.IsNullOrEmpty(itemOnObject.item.applyItemDialogue) || !string.IsNullOrEmpty(dialogueReceiveItem)) {
                    string dialogueName;
                    if(!string.IsNullOrEmpty(dialogueReceiveItem)) {
                        Dialoguer.SetGlobalString(Variables.ReceivedItem, itemOnObject.item.identifier);
                        dialogueName = dialogueReceiveItem;
                    } else {
                        Dialoguer.SetGlobalString(Variables.ItemApplicant, this.name);
                        dialogueName = itemOnObject.item.applyItemDialogue;
                    }
                    // Passes this gameObject along with the chosen dialogue name.
                    dialogueRepository.StartConversation(dialogueName, gameObject);
                    return;
                }
            }
            // Reached when the item is null or neither dialogue name is set.
            dialogueRepository.StartConversation("NegativeActionLines");
        }
    }

    /// <summary>
    /// Takes the coin. After Working is set, Update polls the animator from the next frame.
    /// </summary>
    public void Engage() {
        inventory.RemoveItem(Items.Coin);
        TriggerZoom(false);
        vendingMachineAudio.Play();
        // Sets the animator parameter to 1 before setting Working, so the animation has begun by
        // the time Update starts polling.
        anim.SetInteger(state, 1);
        MachineState = VendingMachineState.Working;
        interactionManager.IsMovementObstructed = true;
    }
}
