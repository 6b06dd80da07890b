/*
 * Moves the car between the points in positions and carries conditionalObject along with it; index
 * 0 is the top, and higher indices lie lower. MoveUp and MoveDown only change the target index and
 * reset the guide. Update does the motion, but only while conditionalObject reports the same area
 * as the child Area. On arrival it dings, snaps both objects, and at index 2 hides the
 * press-machine floor, which MoveUp shows again when heading to index 1.
 */
using UnityEngine;

public class ElevatorScript : MonoBehaviour
{
    public Vector3[] positions;
    public float speed = 0.8f;
    public float smoothness = 1f;
    public float floorOffset = 0.18f;
    public int currentPositionIndex;
    public GameObject conditionalObject;
    public AudioClip dingAudio;
    public AudioClip slowingDownAudio;

    private Area area;
    /// <summary>
    /// Target index. It equals currentPositionIndex while idle, and currentPositionIndex only
    /// catches up on arrival.
    /// </summary>
    private int moveToPositionIndex;
    private ObjectInArea conditionalObjectInAreaScript;
    /// <summary>
    /// Advances toward the target at a constant rate; the car eases toward this point rather than
    /// toward the target itself.
    /// </summary>
    private Vector3 guidancePoint;
    private AudioSource elevatorAudio;
    private bool slowingDown;

    private void Start()
    {
        moveToPositionIndex = currentPositionIndex;
        conditionalObjectInAreaScript = conditionalObject.GetComponent<ObjectInArea>();
        area = GetComponentInChildren<Area>();
        guidancePoint = transform.position;
        elevatorAudio = GetComponentInChildren<AudioSource>();
    }

    private void Update()
    {
        if (conditionalObjectInAreaScript.getArea() != area.areaName || transform.position == positions[moveToPositionIndex])
        {
            return;
        }

        // With speed 0.8 and a 0.02 s frame, the guide moves 0.016 units and the car closes 1.6%
        // of its gap to the guide, giving a gentle start and stop.
        guidancePoint = Vector3.MoveTowards(guidancePoint, positions[moveToPositionIndex], speed * Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, guidancePoint, speed * smoothness * Time.deltaTime);
        Vector2 floatingTarget = new Vector2(conditionalObject.transform.position.x, guidancePoint.y - floorOffset);
        conditionalObject.transform.position = Vector2.Lerp(conditionalObject.transform.position, floatingTarget, speed * smoothness * Time.deltaTime);

        // Within 0.3 units of the target, the looping travel sound is swapped once per trip for
        // the slowing-down clip.
        if (Mathf.Abs(transform.position.y - positions[moveToPositionIndex].y) <= 0.3 && !slowingDown)
        {
            slowingDown = true;
            elevatorAudio.Stop();
            elevatorAudio.PlayOneShot(slowingDownAudio);
        }

        if (!(Mathf.Abs(transform.position.y - positions[moveToPositionIndex].y) <= 0.01))
        {
            return;
        }

        elevatorAudio.PlayOneShot(dingAudio);
        currentPositionIndex = moveToPositionIndex;
        // Snapping to the guide lets the position checks in Update and isMoving end the trip once
        // the guide has reached the target.
        transform.position = guidancePoint;
        conditionalObject.transform.position = new Vector2(conditionalObject.transform.position.x, guidancePoint.y - floorOffset);

        if (currentPositionIndex == 2)
        {
            InteractionManager.SetPressMachineFloorVisible(false);
        }
    }

    public bool isMoving()
    {
        return transform.position != positions[moveToPositionIndex];
    }

    public bool isMovingUp()
    {
        return transform.position.y < positions[moveToPositionIndex].y;
    }

    public bool isMovingDown()
    {
        return transform.position.y > positions[moveToPositionIndex].y;
    }

    public void setMoveToPosition(int newPosition)
    {
        int positionIndex = moveToPositionIndex + newPosition;
        if (positionIndex >= 0 && positionIndex < positions.Length)
        {
            moveToPositionIndex = positionIndex;
        }
    }

    /// <summary>
    /// Allows reversing an upward trip, but ignores a repeat while already heading down. Resetting
    /// the guide makes the new path start where the car is.
    /// </summary>
    public void MoveDown()
    {
        if (isMoving() && !isMovingUp())
        {
            return;
        }

        if (moveToPositionIndex >= positions.Length - 1)
        {
            return;
        }

        slowingDown = false;
        elevatorAudio.Play();
        moveToPositionIndex++;
        guidancePoint = transform.position;
    }

    public void MoveUp()
    {
        if (isMoving() && !isMovingDown())
        {
            return;
        }

        if (moveToPositionIndex <= 0)
        {
            return;
        }

        slowingDown = false;
        elevatorAudio.Play();
        moveToPositionIndex--;
        guidancePoint = transform.position;

        if (moveToPositionIndex == 1)
        {
            InteractionManager.SetPressMachineFloorVisible(true);
        }
    }
}
