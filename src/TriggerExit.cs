/*
 * Mirror of TriggerEntrance: on a 2D trigger entry while IsInsideThePub is true, marks the player
 * outside, muffles the phonograph to 300 Hz, opens the outside noise to 20000 Hz, restores the
 * interior cover and its collider, hides the exterior ones and selects camera 0.
 */
using UnityEngine;
/// <summary>
/// This block will be asigned to the entranee trigger cube once a player has stepped out of the pub
/// if the player steps back in, they will step into the exit trigger cube.
/// </summary>
public class TriggerExit : MonoBehaviour
{
    public AudioLowPassFilter phonograph;

	public AudioLowPassFilter outsideNoise;

    public float minimum;
    public float maximum = 1.0f;
    public float duration = 5.0f;

    public AudioSource entranceAudioSource;

    private bool isAmbientChanging = false;

    private float startTime;
    private float timer;

    private float minFreq = 300f;
    private float maxFreq = 20000f;
    private float increment = 1.25f;
    private float incrementDuration = 0.02f;

    private InteractionManager interactionManager;

    private bool isNoiseIncreased = false;
    private bool isMusicReduced = false;

    private SpriteRenderer interiorCover;
    private SpriteRenderer exteriorCover;
    private BoxCollider2D exteriorCollider;
    private BoxCollider2D interiorCollider;

    // Use this for initialization
    void Start()
    {
        interactionManager = InteractionManager.FindInteractionManager();

        // Both cover objects are found by name and must exist when Start runs; a missing one makes
        // the GetComponent call throw.
        var interiorCoverObject = GameObject.Find("InteriorCoverTLCOG");
        interiorCover = interiorCoverObject.GetComponent<SpriteRenderer>();
        interiorCollider = interiorCoverObject.GetComponent<BoxCollider2D>();

        var exteriorCoverObject = GameObject.Find("ExteriorCoverTLCOG");
        exteriorCover = exteriorCoverObject.GetComponent<SpriteRenderer>();
        exteriorCollider = exteriorCoverObject.GetComponent<BoxCollider2D>();
    }

    void OnTriggerEnter2D()
    {
        // Only acts when inside, so re-entering the trigger while outside does nothing until
        // TriggerEntrance sets the flag again.
        if (interactionManager.IsInsideThePub)
        {
            phonograph.cutoffFrequency = minFreq;
            outsideNoise.cutoffFrequency = maxFreq;
			Debug.Log("Music frequency: " + phonograph.cutoffFrequency);

			timer = incrementDuration + 1;
            isAmbientChanging = true;
            // Sets IsOutside true as well, which TriggerCover compares with isEntrance.
            interactionManager.IsInsideThePub = false;
            interactionManager.IsOutside = true;
            isNoiseIncreased = false;
            isMusicReduced = false;
            
			// The interior cover and collider are re-enabled and the exterior ones disabled, the
			// opposite of TriggerEntrance.
			interiorCover.enabled = true;
            interiorCollider.enabled = true;
            exteriorCover.enabled = false;
            exteriorCollider.enabled = false;
			InteractionManager.FindCameraManager().SelectCamera(0);

			if (entranceAudioSource != null)
            {
                entranceAudioSource.Play();
            }
        }
    }
}
