/*
 * Acts as the scene-wide hub. Static Find methods locate the inventory, protagonist, dialogue
 * repository, camera manager and this manager by tag, and cache them in static fields. Instance
 * state records the last clicked object, the selected inventory item and the flags that gate
 * movement and interaction. ProtagonistController reads and clears the click selection when the
 * mouse is released. Start restores Dialoguer global variables saved in PlayerPrefs and hides the
 * press machine floor sprites.
 */
using UnityEngine;

public class InteractionManager : MonoBehaviour {
	private ClickableObject lastSelectedObject;
	private ItemOnObject selectedInventoryItem;
	private static Inventory inventory;
	private static ProtagonistController protagonist;
	private static InteractionManager interactionManager;
	private static CameraFollowObject cameraManager;
	private static TextRepositoryObject dialogueRepository;
	/// <summary>
	/// Key under which Start reads the serialized Dialoguer global variable state from PlayerPrefs.
	/// </summary>
	private readonly string GLOBAL_VARIABLE_SAVE_KEY = "serialized_global_variable_state";
	/// <summary>
	/// Set by SetMovementTriggeredObject. TriggerMovementObject consumes it only when it carries a
	/// BartenderObject; any other object stays stored.
	/// </summary>
	private GameObject movementTriggeredObject;
	private static bool deactivatingSplashScreen;

	private void Start(){
		Dialoguer.Initialize ();
		InteractionAllowed = true;
		FindInventory ();
		FindCameraManager ();
		// With no saved key, Dialoguer keeps whatever globals it has after Initialize.
		if (PlayerPrefs.HasKey (GLOBAL_VARIABLE_SAVE_KEY)) {
			Dialoguer.SetGlobalVariablesState (PlayerPrefs.GetString (GLOBAL_VARIABLE_SAVE_KEY));
		}
		SetPressMachineFloorVisible (false);
		IsOutside = true;
		// InteractionAllowed ends false here, so input stays blocked until other code sets it
		// true.
		InteractionAllowed = false;
	}

	/// <summary>
	/// The tag lookup runs only while the cached static is null. Unity also treats a destroyed
	/// component as null, so a reloaded scene triggers a fresh search. If no object carries the
	/// tag, GetComponent is called on null and throws.
	/// </summary>
	public static Inventory FindInventory(){
		if (inventory == null) {
			inventory = GameObject.FindGameObjectWithTag ("MainInventory").GetComponent<Inventory> ();
		}
		return inventory;
	}

	public static ProtagonistController FindProtagonist(){
		if(protagonist == null) {
			protagonist = GameObject.FindGameObjectWithTag ("Player").GetComponent<ProtagonistController> ();
		}
		return protagonist;
	}

	public static TextRepositoryObject FindDialogueRepository(){
		if (dialogueRepository == null) {
			dialogueRepository = GameObject.FindGameObjectWithTag ("TextRepository").GetComponent<TextRepositoryObject> ();
		}
		return dialogueRepository;
	}

	public static InteractionManager FindInteractionManager(){
		if (interactionManager == null) {
			// GetComponentInChildren also matches a component on the tagged object itself.
			interactionManager = GameObject.FindGameObjectWithTag ("GameManager").GetComponentInChildren<InteractionManager> ();
		}
		return interactionManager;
	}

	public static bool IsProtagonistDraggedOn {
		get;
		set;
	}

	public static CameraFollowObject FindCameraManager(){
		if (cameraManager == null) {
			cameraManager =  GameObject.FindGameObjectWithTag("CameraManager").GetComponent<CameraFollowObject>();
		}
		return cameraManager;
	}

	/// <summary>
	/// Caches the camera manager on first use, so this works even when nothing has looked it up
	/// yet.
	/// </summary>
	public static Camera ActiveCamera {
		get {
			if (cameraManager == null) {
				FindCameraManager();
			}
			return cameraManager.GetActiveCamera();
		}
	}

	public static void SetPressMachineFloorVisible(bool isVisible) {
		SetGameObjectVisible("PressMachineFloor", isVisible);
	}

	/// <summary>
	/// Toggles every SpriteRenderer under the first object with the tag, including the object's own
	/// renderer. If no object has the tag, nothing happens.
	/// </summary>
	public static void SetGameObjectVisible(string gameObjectTag, bool isVisible) {
		GameObject gameObject = GameObject.FindGameObjectWithTag(gameObjectTag);
		if(gameObject != null) {
			var list = gameObject.GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer visual in list) {
				visual.enabled = isVisible;
			}
		}
	}

	public bool InteractionAllowed {
		get;
		set;
	}

	public void SetObjectClicked(ClickableObject selectedObject) {
		lastSelectedObject = selectedObject;
	}

	public void ClearLastSelectedObject() {
		lastSelectedObject = null;
	}

	public ClickableObject GetLastSelectedObject() {
		return lastSelectedObject;
	}

	public void SetSelectedInventoryItem(ItemOnObject inventoryItem) {
		selectedInventoryItem = inventoryItem;
	}

	public ItemOnObject GetSelectedInventoryItem() {
		return selectedInventoryItem;
	}

	public void ClearSelectedInventoryItem() {
		selectedInventoryItem = null;
	}

	public bool IsItemDragged {
		get;
		set;
	}

	public bool IsMovementObstructed{
		get;
		set;
	}

	/// <summary>
	/// Returns true only when the stored object has a BartenderObject; that bartender is then
	/// alerted and the field cleared. ProtagonistController treats true as a click fully used up by
	/// the obstruction.
	/// </summary>
	public bool TriggerMovementObject() {
		bool isTriggered = false;
		if (movementTriggeredObject != null) {
			BartenderObject bartender = movementTriggeredObject.GetComponent<BartenderObject>();
			if (bartender != null) {
				isTriggered = true;
				bartender.Alert();
				movementTriggeredObject = null;
			}
		}
		return isTriggered;
	}

	public void SetMovementTriggeredObject(GameObject objectToTrigger) {
		movementTriggeredObject = objectToTrigger;
	}

	public bool IsInsideThePub {
		get;
		set;
	}

	public bool IsOutside {
		get;
		set;
	}

	/// <summary>
	/// Does nothing until cameraManager has been cached by FindCameraManager or ActiveCamera.
	/// </summary>
	public static void ChangeCameraZoom(Vector3 zoomVector) {
		if (cameraManager != null) {
			cameraManager.StartZoom(zoomVector);
		}
	}

	public static void ResetCameraZoom() {
		if (cameraManager != null) {
			cameraManager.ResetZoom();
		}
	}

	public static void ProtagonistPlaySound(AudioClip clip, float scale = 1) {
		ProtagonistController protagonist = FindProtagonist();
		protagonist.PlaySound(clip, scale);
	}
}
