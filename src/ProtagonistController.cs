/*
 * Drives the player character each frame. While interaction is allowed, it handles the first
 * matching case in this order: an item dropped on the hero, a right-click description, an action
 * on a reached target, and otherwise a mouse release that picks a new x target to walk to. Walking
 * moves only along x and is halted by Blocks colliders, the bottom HUD strip, a moving elevator or
 * movement obstruction. Position changes only once the animator is in a walking state. OnGUI shows
 * timed thought bubbles, and all sounds share one AudioSource.
 */
using UnityEngine;

public class ProtagonistController : MonoBehaviour {

	/// <summary>
	/// Hashes of animator parameters and state names; Update compares the current shortNameHash
	/// against these to choose transitions.
	/// </summary>
	int state = Animator.StringToHash ("state");
	int flip = Animator.StringToHash ("flip");
	int protagonistIdleBreathLeft = Animator.StringToHash ("ProtagonistIdleBreathLeft");
	int protagonistIdleBreathRight = Animator.StringToHash ("ProtagonistIdleBreathRight");
	int protagonistIdleStareLeft = Animator.StringToHash ("ProtagonistIdleStareLeft");
	int protagonistIdleStareRight = Animator.StringToHash ("ProtagonistIdleStareRight");
	int protagonistTurningLeftToRight = Animator.StringToHash ("ProtagonistTurningLeftToRight");
	int protagonistTurningRightToLeft = Animator.StringToHash ("protagonistTurningRightToLeft");
	int protagonistWalkingLeft = Animator.StringToHash ("ProtagonistWalkingLeft");
	int protagonistWalkingStartLeft = Animator.StringToHash ("ProtagonistWalkingStartLeft");
	int protagonistWalkingRight = Animator.StringToHash ("ProtagonistWalkingRight");
	int protagonistWalkingStartRight = Animator.StringToHash ("ProtagonistWalkingStartRight");
	/// <summary>
	/// Height in pixels of a strip at the screen bottom; Input.mousePosition starts at the bottom,
	/// so releases below y 75 never move the hero.
	/// </summary>
	private const float HubHeight = 75;

	public float speed = 1.0f;
	public float stepVolume = 0.080f;
	public float generalVolume = 0.8f;
	public AudioClip stepLeftOutside;
	public AudioClip stepRightOutside;
	public AudioClip stepLeftInside;
	public AudioClip stepRightInside;

	/// <summary>
	/// Toggled when a walk starts in the opposite direction from an idle pose, and by Flip;
	/// TurnTowardsObject reads it to decide whether to flip.
	/// </summary>
	private bool facingRight = false;

	//movement handling
	private Vector3 targetPosition;
	private ObjectInArea objectInAreaScript;
	private Vector3 nextPosition;
	private Vector2 movementDirection;
	private bool isMoving;

	//animation handling
	private Animator anim;
	private AudioSource protagonistAudio;
	/// <summary>
	/// Mirrors the last value given to setAnimationState: 0 when stopping, 1 when walking left, 2
	/// when walking right.
	/// </summary>
	private int currentAnimationState;

	//interaction handling
	private ClickableObject interactionObject;
	private InteractionManager interactionManager;
	private TextRepositoryObject textRepository;
	private Renderer boxRenderer;

	//comment handling
	private bool isShowingThoughts;
	private GUIContent thoughtsContent;
	private float timer;
	private GUIStyle dialogFirstPersonStyle;
	private static GUISkin skin;
	/// <summary>
	/// Overwritten by every ShowThoughts call, whose own default is 4 seconds.
	/// </summary>
	private float descriptorDuration = 5f;

	void Start () {
		objectInAreaScript = GetComponent<ObjectInArea>();
		movementDirection.x = 0;
		movementDirection.y = 0;
		targetPosition = transform.position;
		anim = GetComponent<Animator> ();
		interactionManager = InteractionManager.FindInteractionManager ();
		textRepository = InteractionManager.FindDialogueRepository();
		boxRenderer = GetComponent<Renderer> ();
		// GetStyle is called on the loaded skin, so a missing ColumnaeSkin resource makes Start
		// throw.
		skin = Resources.Load<GUISkin>("ColumnaeSkin");
		dialogFirstPersonStyle = skin.GetStyle ("DialogueFirstPersonText");
		protagonistAudio = GetComponent<AudioSource> ();
	}
	
	void Update () {
		// Read once per frame, so a state set below is only seen on the next frame.
		AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo (0);
		if (interactionManager.InteractionAllowed) {
			// Set by OnMouseOver when an item is released on the hero. It starts the item's own
			// left-click conversation and clears the target so the hero stays put.
			if (InteractionManager.IsProtagonistDraggedOn) {
				ItemOnObject item = interactionManager.GetSelectedInventoryItem();
				if(item != null) {
					textRepository.StartConversation(item.item.leftClickText, item.gameObject, null, false);
				}
				interactionObject = null;
				targetPosition = transform.position;
				InteractionManager.IsProtagonistDraggedOn = false;
			} else if(interactionObject != null && interactionObject.IsRightClick) {
				TurnTowardsObject();
				IClickable clickable = interactionObject as IClickable;
				if (clickable != null) {
					clickable.Describe(null);
				} else {
					textRepository.StartConversation(interactionObject.rightClickText,interactionObject.gameObject, null, false);
				}
				interactionObject = null;
				targetPosition = transform.position;
			} else {
				// The arrival check runs before any step, so the action fires on the frame after
				// the hero lands on the required x.
				if(interactionObject != null && interactionObject.IsUserPositioned(transform.position.x)) {
					TurnTowardsObject();
					if(interactionObject.IsDraggedOn) {
						// A dragged item goes to the IReceivable implementation when the object
						// has one, otherwise to ClickableObject.ApplyItem.
						IReceivable receivable = interactionObject as IReceivable;
						var item = interactionManager.GetSelectedInventoryItem();
						if(receivable != null) {
							receivable.ApplyItem(item);
						} else {
							interactionObject.ApplyItem(item);
						}
					} else {
						IClickable clickable = interactionObject as IClickable;
						if(clickable != null) {
							clickable.Use(null);
						}
					}
					// Cleared so the action runs only once per click.
					interactionObject = null;
				} else {
					bool isMovementAllowed = true;
					if(objectInAreaScript != null) { 
						var area = objectInAreaScript.getArea();
						// Inside the Elevator area, walking is refused while the elevator tagged
						// Elevator reports that it is moving.
						if(area == CustomGlobalEnums.SpecialAreasEnum.Elevator) {
							GameObject elevator = GameObject.FindGameObjectWithTag("Elevator");
							var script = elevator.GetComponent<ElevatorScript>();
							if(script.isMoving()) {
								isMovementAllowed = false;
							}
						}
					}
					if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) {
						if(Input.mousePosition.y < HubHeight) {
							isMovementAllowed = false;
						} else {
							// A click that just skipped a dialogue line is used up and moves
							// nothing. While an item is dragged, the flag is reset but the click
							// still counts.
							if(Dialoguer.IsDialogueLineSkipped && !interactionManager.IsItemDragged) {
								isMovementAllowed = false;
								Dialoguer.IsDialogueLineSkipped = false;
							} else {
								if(Dialoguer.IsDialogueLineSkipped && interactionManager.IsItemDragged) {
									Dialoguer.IsDialogueLineSkipped = false;
								}
								var isComplexMovement = false;
								// When movement is obstructed, no new target is set. If the
								// obstruction alerts a bartender, the click ends there; otherwise
								// the clicked object is still recorded for a description or an
								// action already in reach.
								if(interactionManager.IsMovementObstructed) {
									isMovementAllowed = false;
									isComplexMovement = interactionManager.TriggerMovementObject();
								}
								if(!isComplexMovement) {
									// May be null when empty space was clicked. A right-button
									// release sets no target, so the right-click branch handles it
									// on the next frame.
									interactionObject = interactionManager.GetLastSelectedObject();
									if(Input.GetMouseButtonUp(0) && isMovementAllowed) {
										if(interactionObject != null) {
											// Walk to the object's nearest usable x, keeping the
											// hero's own y and z.
											targetPosition.x = interactionObject.GetClosestRequiredPosition(transform.position.x);
											targetPosition.y = transform.position.y;
											targetPosition.z = transform.position.z;
										} else if (interactionManager.IsItemDragged) {
											// Releasing a dragged item over empty space does not
											// move the hero.
											isMovementAllowed = false;
										} else {
											targetPosition = setTargetPosition(Input.mousePosition);				
										}
									}
								}
								// The selection is cleared on every release, so a later click
								// never reuses it.
								interactionManager.ClearLastSelectedObject();
							}
						}
					}
					// Direction depends on x alone: a target that differs only in y or z leaves
					// isMoving false.
					if(targetPosition != transform.position) {
						if (isMovementAllowed) {
							if(targetPosition.x > transform.position.x) {
								movementDirection = Vector2.right;
								isMoving = true;
							} else if (targetPosition.x < transform.position.x) {
								movementDirection = -Vector2.right;
								isMoving = true;
							} else {
								movementDirection = default(Vector2);
								isMoving = false;
							}
						} else {
							isMoving = false;		
						}
					}
					if (isMoving) {				
						// Each step is capped at speed times deltaTime; for example, speed 1 at 60
						// fps moves about 0.0167 units per frame.
						nextPosition = Vector3.MoveTowards (transform.position, targetPosition, speed * Time.deltaTime);
						Vector2 boxCastTargetPosition = new Vector2(nextPosition.x, nextPosition.y);
						Vector2 boxSize = new Vector2(boxRenderer.bounds.size.x, boxRenderer.bounds.size.y);
						// Casts the hero's bounds box 0.01 units ahead from the next position
						// against Blocks colliders, within a depth of -0.1 to 0.1.
						RaycastHit2D blockHit = Physics2D.BoxCast(boxCastTargetPosition, boxSize, 0, movementDirection, 0.01f, LayerMask.GetMask("Blocks"), -0.1f, 0.1f);
						if(!blockHit) {
							// From an idle pose, only the animation changes and the hero does not
							// move; starting the opposite way also toggles facingRight. Position
							// advances only while a walking state plays, so in other states such
							// as turning the hero holds still.
							if (currentState.shortNameHash == protagonistIdleBreathLeft || currentState.shortNameHash == protagonistIdleStareLeft) {
								if (nextPosition.x < transform.position.x) {
									setAnimationState(1);
								} else if (nextPosition.x > transform.position.x) {
									setAnimationState(2);
									facingRight = !facingRight;
								}
							} else if (currentState.shortNameHash == protagonistIdleBreathRight || currentState.shortNameHash == protagonistIdleStareRight) {
								if (nextPosition.x < transform.position.x) {
									setAnimationState(1);
									facingRight = !facingRight;
								} else if (nextPosition.x > transform.position.x) {
									setAnimationState(2);					
								}
							} else if (currentState.shortNameHash == protagonistWalkingLeft || currentState.shortNameHash == protagonistWalkingStartLeft) {
								// Reversing mid-walk switches the animator to the right-walk state
								// while still taking this step.
								if (nextPosition.x > transform.position.x) {
									setAnimationState(2);
								}
								transform.position = nextPosition;
							} else if (currentState.shortNameHash == protagonistWalkingRight || currentState.shortNameHash == protagonistWalkingStartRight) {
								if (nextPosition.x < transform.position.x) {
									setAnimationState(1);
								}
								transform.position = nextPosition;
							}
							// Vector3 equality allows a tiny gap that a last step can leave, so the
							// hero is set exactly on the target, where IsUserPositioned looks for him.
							if(targetPosition == transform.position) {
								transform.position = targetPosition;
								isMoving = false;
								setAnimationState(0);
								// Plays a closing footstep at scale 0.7.
								StepLeft(0.7f);
							}
						} else {
							Debug.Log ("Blocks");
							// A blocked step cancels the whole walk: the target is reset and the
							// hero goes idle with a footstep.
							targetPosition = transform.position;
							isMoving = false;
							setAnimationState(0);
							StepLeft(0.70f);
						}
					} else {
						// Drops any leftover target so an old walk cannot resume, and ends a
						// looping walk animation; the walk-start states are left alone.
						targetPosition = transform.position;
						if (currentState.shortNameHash == protagonistWalkingLeft || currentState.shortNameHash == protagonistWalkingRight) {
							setAnimationState(0);				
						} 
					}
				}
			}
		} else {
			// Blocking interaction, for example during dialogue, ends a walk and discards its
			// target, so the walk does not resume afterwards.
			if (currentState.shortNameHash == protagonistWalkingLeft || currentState.shortNameHash == protagonistWalkingRight) {
				setAnimationState(0);			
				isMoving = false;
				targetPosition = transform.position;				
			} 
		}
	}

	/// <summary>
	/// Only sets a static flag; Update acts on it the next time interaction is allowed.
	/// </summary>
	void OnMouseOver() {
		//If has item in hand and clicked
		if(Input.GetMouseButtonUp(0) && interactionManager.IsItemDragged) {
			InteractionManager.IsProtagonistDraggedOn = true;
		}
	}

	/// <summary>
	/// A new call replaces the current text and restarts the timer.
	/// </summary>
	public void ShowThoughts(string thoughts, float duration = 4f) {
		descriptorDuration = duration;
		isShowingThoughts = true;
		timer = 0f;
		thoughtsContent = new GUIContent(thoughts);
	}

	private void TurnTowardsObject() {
		// Flips only when the object lies on the other side; an equal x leaves the hero as is.
		if (interactionObject.transform.position.x < transform.position.x && facingRight) { 
			Flip ();
		} else if (interactionObject.transform.position.x > transform.position.x && !facingRight) {
			Flip ();
		}
	}

	void OnGUI() {
		if (isShowingThoughts) {
			// Unity calls OnGUI more than once per frame, so the timer advances on the repaint only.
			if (timer <= descriptorDuration) {
				// The bubble is anchored 1.2 world units above the hero's position.
				var worldPosition = new Vector2(transform.position.x, transform.position.y+1.2f);
				DialogueHelper.ShowTextBubble(worldPosition, thoughtsContent, dialogFirstPersonStyle);
				if (Event.current.type == EventType.Repaint) timer += Time.smoothDeltaTime;
			} else {
				isShowingThoughts = false;
			}
		}
	}

	private void setAnimationState(int newState) {
		// Update relies on this integer: 0 for idle, 1 for left, 2 for right.
		anim.SetInteger (state, newState);
		currentAnimationState = newState;

	}

	/// <summary>
	/// Only x comes from the click, mapped onto the hero's plane as the camera stands now. y and z stay
	/// the hero's own.
	/// </summary>
	public Vector3 setTargetPosition(Vector3 clickPosition) {
		// Depth from the camera to the hero's plane. For example, a hero at z 0 and a camera at z
		// -10 give 10, so the click maps onto z 0.
		float cameraDistance = transform.position.z - InteractionManager.ActiveCamera.transform.position.z;
		Vector3 newTargetPosition = InteractionManager.ActiveCamera.ScreenToWorldPoint (new Vector3 (clickPosition.x, clickPosition.y, cameraDistance));
		return new Vector3 (newTargetPosition.x, transform.position.y, transform.position.z);
	}

	private void Flip () {
		// Keeps the flag and the animator flip trigger in step with each other.
		facingRight = !facingRight;
		anim.SetTrigger (flip);
	}
	
	public void StepLeft(float scale) {
		// Sets the shared source to the footstep level, then plays a one-shot. Indoor steps use
		// 70% of the scale, so 0.7 becomes 0.49.
		protagonistAudio.volume = stepVolume;
		if (interactionManager.IsOutside) {
			protagonistAudio.PlayOneShot (stepLeftOutside, scale);
		} else {
			protagonistAudio.PlayOneShot (stepLeftInside, scale*0.7f);
		}
	}
	
	public void StepRight(float scale) {
		protagonistAudio.volume = stepVolume;
		if (interactionManager.IsOutside) {
			protagonistAudio.PlayOneShot (stepRightOutside, scale);
		} else {
			protagonistAudio.PlayOneShot (stepRightInside, scale*0.7f);
		}
	}

	public void PlaySound(AudioClip clip, float scale = 1) {
		// Resets the shared source volume to the general level, which the step methods lower
		// again.
		protagonistAudio.volume = generalVolume;
		protagonistAudio.PlayOneShot (clip, scale);
	}
}
