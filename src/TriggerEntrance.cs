/*
 * On a 2D trigger entry while IsInsideThePub is false, marks the player inside and not outside,
 * opens the phonograph filter, muffles the outside noise, swaps the covers and selects camera 1.
 * TriggerExit does the reverse on the same flag, so the two fire alternately.
 */
using UnityEngine;
/// <summary>
/// This block will be asigned to the trigger cube once a player has stepped into the pub
/// if the player steps back, y they will step into this block.
/// </summary>
public class TriggerEntrance : MonoBehaviour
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

    private float minFreq = 500f;
    private float maxFreq = 20000f;
    private float increment = 1.25f;
    private float incrementDuration = 0.02f;

    private InteractionManager interactionManager;

    private bool isNoiseReduced = false;
    private bool isMusicIncreased = false;

    private SpriteRenderer exteriorCover;
    private SpriteRenderer interiorCover;
    private BoxCollider2D exteriorCollider;
    private BoxCollider2D interiorCollider;

    // Use this for initialization
    void Start()
    {
        interactionManager = InteractionManager.FindInteractionManager();

        // GameObject.Find returns null when no active object has the name, and GetComponent on it
        // would then throw, so both cover objects must be in the scene at Start.
        var interiorCoverObject = GameObject.Find("InteriorCoverTLCOG");
        interiorCover = interiorCoverObject.GetComponent<SpriteRenderer>();
        interiorCollider = interiorCoverObject.GetComponent<BoxCollider2D>();

        var exteriorCoverObject = GameObject.Find("ExteriorCoverTLCOG");
        exteriorCover = exteriorCoverObject.GetComponent<SpriteRenderer>();
        exteriorCollider = exteriorCoverObject.GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// Any collider entering runs this; the IsInsideThePub check alone stops repeats.
    /// </summary>
    void OnTriggerEnter2D()
    {
        if (!interactionManager.IsInsideThePub)
        {
            // 20000 Hz leaves the music unfiltered; 500 Hz muffles the outside noise.
            phonograph.cutoffFrequency = maxFreq;
            outsideNoise.cutoffFrequency = minFreq;
			Debug.Log("Music frequency: " + phonograph.cutoffFrequency);

			timer = incrementDuration + 1;
            isAmbientChanging = true;
            interactionManager.IsInsideThePub = true;
            // Also clears IsOutside, the flag TriggerCover compares with isEntrance.
            interactionManager.IsOutside = false;
            isNoiseReduced = false;
            isMusicIncreased = false;
            
			interiorCover.enabled = false;
            interiorCollider.enabled = false;
            exteriorCover.enabled = true;
            exteriorCollider.enabled = true;
			InteractionManager.FindCameraManager().SelectCamera(1);

			if (entranceAudioSource != null)
            {
                entranceAudioSource.Play();
            }
        }
    }
}
