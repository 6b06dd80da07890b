/*
 * Makes whichever camera in cameras is active smoothly follow a target object. Each LateUpdate, a
 * reference offset eases toward the zoom/pan vector, then the camera eases toward the target
 * position plus that offset plus cameraVerticalOffset, taking z from the offset alone. StartZoom
 * and ResetZoom only change the vector being eased toward. SelectCamera enables one camera and its
 * AudioListener and disables the rest.
 */
using UnityEngine;

public class CameraFollowObject : MonoBehaviour
{
	public GameObject objectToFollow;
	public GameObject[] cameras;

	public int activeCameraIndex;	
	public float smooth = 1.5f;  
	public float smoothZ = 1.5f; 
    Vector3 objectInWorldPosition;
	public float cameraVerticalOffset;
		
	ObjectInArea whereIsProtagonist;

	Vector3 referenceVector;
	Vector3 zoomPanVector;	
	
	const float nearZ = -4.5f;
	/// <summary>
	/// Camera z is absolute rather than relative to the target, so ResetZoom returns the camera to
	/// this depth.
	/// </summary>
	const float defaultZ = -5.5f;
	const float defaultPanY = 0f;
	const float defaultPanX = 0f;

	Camera activeCamera;
		
	void Start()
    {
		SelectCamera (activeCameraIndex);
        
        objectInWorldPosition = objectToFollow.transform.position;

		whereIsProtagonist = objectToFollow.GetComponent<ObjectInArea>();

		ResetZoom();
	
		// Start places the camera directly on its target instead of letting it glide in from its
		// scene position.
		activeCamera.transform.position = new Vector3(objectInWorldPosition.x + zoomPanVector.x, objectInWorldPosition.y 
                                                      + cameraVerticalOffset + zoomPanVector.y, zoomPanVector.z);

		referenceVector = new Vector3(defaultPanX,0f, activeCamera.transform.position.z);
	}

    // LateUpdate after all Update functions have been called.
    void LateUpdate()
    {		
		objectInWorldPosition = objectToFollow.transform.position;

		// Two smoothing stages: with smoothZ 1.5 at 60 fps, each frame closes about 2.5% of the
		// remaining gap to zoomPanVector, and the camera then closes about 2.5% of its own gap to
		// the resulting target.
		referenceVector = Vector3.Lerp(referenceVector, zoomPanVector, smoothZ * Time.deltaTime);

        
		Vector3 targetPosition = new Vector3(objectInWorldPosition.x + referenceVector.x, objectInWorldPosition.y + cameraVerticalOffset
                                         + referenceVector.y, referenceVector.z); 
		
		activeCamera.transform.position = Vector3.Lerp(activeCamera.transform.position, targetPosition, smooth * Time.deltaTime);

	}

	public void StartZoom(Vector3 zoomVector)
	{
		zoomPanVector = zoomVector;
	}

	public void ResetZoom()
	{
		zoomPanVector = new Vector3(defaultPanX, defaultPanY, defaultZ);		
	}

	public void SelectCamera(int cameraIndex)
	{		
		for (int i = 0; i < cameras.Length; i++)
		{
			
			if (i == cameraIndex)
			{
				var newActiveCamera = cameras[i].GetComponent<Camera>();

				if (activeCamera != null)
				{
					// The new camera takes the old camera's position, so switching cameras does
					// not jump the view.
					newActiveCamera.transform.position = activeCamera.transform.position;
				}

				activeCamera = newActiveCamera;
				activeCamera.enabled = true;
				// Only the selected camera keeps its Camera and AudioListener enabled; an index
				// outside the array disables them all.
				cameras[i].GetComponent<AudioListener>().enabled = true;
			}
			else
			{
				cameras[i].GetComponent<Camera>().enabled = false;
				cameras[i].GetComponent<AudioListener>().enabled = false;
			}
		}
	}

	public Camera GetActiveCamera()
	{
		// Resolves the camera lazily when this is called before Start has selected one.
		if (activeCamera == null)
		{
			activeCamera = cameras[activeCameraIndex].GetComponent<Camera>();
		}
		return activeCamera;
	}
}
