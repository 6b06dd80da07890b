/*
 * Switches the camera, zoom, interior sounds and exterior muffling when a 2D trigger is entered,
 * then flips the shared IsOutside flag and shows or hides cover sprites and colliders by
 * isEntrance.
 */
using UnityEngine;
/// <summary>
/// Triggers the transition between the interior and the exterior cover when the player walks through the trigger.
/// </summary>
public class TriggerCover : MonoBehaviour
{
    public GameObject interiorCoverObject;

	public GameObject exteriorCoverObject;

    public AudioSource[] interiorNoises;

    public AudioLowPassFilter exteriorNoise;

    public bool isEntrance;

    public AudioSource entranceAudioSource;

	//Zoom vector for outside of the pub
	public Vector3 zoomVector = new Vector3(0, 0, -4.5f);

    /// <summary>
    /// Low-pass cutoffs in Hz: 500 muffles the exterior noise in the IsOutside branch, 20000 leaves
    /// it open in the other.
    /// </summary>
    float minOutsideFreq = 500f;
    float minInsideFreq = 300f;
    float maxFreq = 20000f;

	private InteractionManager interactionManager;

	// Use this for initialization
	void Start () 
	{
		interactionManager = InteractionManager.FindInteractionManager();
	}

    /// <summary>
    /// No collider is checked, so anything entering the trigger runs it.
    /// </summary>
    void OnTriggerEnter2D()
    {
        Debug.Log(string.Format("Protagonost is Outside = {0}. Entrence is = {1}", interactionManager.IsOutside, isEntrance));

        // The trigger acts only when IsOutside equals isEntrance; since IsOutside is flipped
        // below, e.g. an entrance trigger with IsOutside true runs once and then ignores entries
        // until something sets IsOutside true again.
        if (interactionManager.IsOutside == isEntrance)
        {
            if (entranceAudioSource != null)
            {
                entranceAudioSource.Play();
            }

            if (interactionManager.IsOutside)
            {
                InteractionManager.FindCameraManager().SelectCamera(2);
                InteractionManager.ChangeCameraZoom(zoomVector);

				foreach (var noise in interiorNoises)
				{
					noise.Play();
				}

				if (exteriorNoise != null)
				{
					exteriorNoise.cutoffFrequency = minOutsideFreq;
				}
			}
            else
            {
                InteractionManager.FindCameraManager().SelectCamera(0);
                InteractionManager.ResetCameraZoom();

				foreach (var noise in interiorNoises)
				{
					noise.Stop();
				}

				if (exteriorNoise != null)
				{
					exteriorNoise.cutoffFrequency = maxFreq;
				}
            }

            // Flipped after the branch, so the branch above sees the value from before this
            // crossing.
            interactionManager.IsOutside = !interactionManager.IsOutside;
			
			if (interiorCoverObject != null)
			{
				// Cover visibility depends only on isEntrance: an entrance trigger hides the
				// interior cover and shows the exterior one, an exit trigger the reverse.
				foreach (var sr in interiorCoverObject.GetComponentsInChildren<SpriteRenderer>())
				{
					sr.enabled = !isEntrance;
				}
				
				foreach (var bc in interiorCoverObject.GetComponentsInChildren<BoxCollider2D>())
				{
					bc.enabled = !isEntrance;
				}
			}

			if (exteriorCoverObject != null)
			{
				foreach (var sr in exteriorCoverObject.GetComponentsInChildren<SpriteRenderer>())
				{
					sr.enabled = isEntrance;
				}

				foreach (var bc in exteriorCoverObject.GetComponentsInChildren<BoxCollider2D>())
				{
					bc.enabled = isEntrance;
				}
			}
        }
	}
}
