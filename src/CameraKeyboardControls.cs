/*
 * Moves the camera along the Horizontal, Vertical and Deep input axes, scaled by a speed
 * coefficient. The o and p keys lower and raise that coefficient by 0.5, and the k and l keys
 * narrow and widen the field of view by 0.2.
 */
using UnityEngine;

public class CameraKeyboardControls : MonoBehaviour
{
    public float cameraSpeedCoeficient;

    void Start()
    {
        // Start overwrites any Inspector value with 20.
        cameraSpeedCoeficient = 20f;
    }

    void Update()
    {
		if (Input.GetKeyDown("o") && cameraSpeedCoeficient > 0)
        {
            cameraSpeedCoeficient -= 0.5f;
        }

		if (Input.GetKeyDown("p"))
		{
			cameraSpeedCoeficient += 0.5f;
		}

		if (Input.GetKeyDown("k") && GetComponent<Camera>().fieldOfView > 0)
        {
            GetComponent<Camera>().fieldOfView -= 0.2f;
        }

		if (Input.GetKeyDown("l"))
        {
            GetComponent<Camera>().fieldOfView += 0.2f;
        }

		// At coefficient 20, a full axis moves the camera 0.02 units per frame, in local space
		// because Translate defaults to Space.Self.
		float moveHorizontalCamera = Input.GetAxis("Horizontal") * cameraSpeedCoeficient / 1000;
		transform.Translate(moveHorizontalCamera, 0, 0);

       
		float moveVerticalCamera = Input.GetAxis("Vertical") * cameraSpeedCoeficient / 1000;
		transform.Translate(0, moveVerticalCamera, 0);

        
        float moveDeepCamera = Input.GetAxis("Deep") * cameraSpeedCoeficient / 1000;
        transform.Translate(0, 0, moveDeepCamera);
    }
}
