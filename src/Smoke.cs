/*
 * Scrolls one or two smoke pieces endlessly in a chosen direction by tiling copies of them along
 * the movement axis. Start gathers the children into an ordered list, and FixedUpdate, on every
 * second fixed step, moves all children, then adds a copy at any end whose outer edge has come
 * inside the camera view and destroys end pieces that are wholly outside it. Copies enter at the
 * front on the left or bottom and at the back on the right or top, so the list stays ordered along
 * the axis. Each copy sits directly against the end piece, measured by renderer bounds, and is
 * parented under this object so the move step carries it along.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Endlos scrollender Rauch
/// </summary>
public class Smoke : MonoBehaviour
{
    //Hier die Speed einstellen
    public float speed = 0.5f;

    /// <summary>
    /// Left and Right share the horizontal tiling path and Up and Down the vertical one; None stops
    /// movement and matches no tiling case, so nothing is added or removed.
    /// </summary>
    public CustomGlobalEnums.DirectionsEnum direction;

    private Vector3 directionVector;

    private System.Collections.Queue children;

    /// <summary>
    /// Set once in Start and used as the z of every point passed to WorldToViewportPoint, so later
    /// z changes of the camera or this object are not picked up.
    /// </summary>
    private float mainChildToCameraDistance;
    /// <summary>
    /// Viewport coordinates of a piece edge, where 0 to 1 on an axis is inside the view.
    /// </summary>
    private Vector3 inViewportMainChildCriticalBorder1, inViewportMainChildCriticalBorder2;
    /// <summary>
    /// Scratch reference to the end piece under test; cloneChild reads its rotation, so it must
    /// hold the piece being copied before cloning.
    /// </summary>
    private GameObject mainChild;
    private LinkedList<GameObject> clones;
    /// <summary>
    /// Every copy is named this plus a fresh GUID, so names of copies of copies do not keep
    /// growing.
    /// </summary>
    private String originalName;
    /// <summary>
    /// Reset to 0 whenever it is even, so it only ever holds 0 or 1 between steps.
    /// </summary>
    private int frameCount;
    void Start()
    {
        clones = new LinkedList<GameObject>();
        // Only one or two children are tracked; with none or three or more the list stays empty
        // and no tiling happens, though moveAll still moves every child.
        if (transform.childCount > 0 && transform.childCount < 3)
        {
            foreach (Transform child in transform)
            {
                clones.AddLast(child.gameObject);
            }
        }

        mainChildToCameraDistance =
            Mathf.Abs(InteractionManager.ActiveCamera.transform.position.z - gameObject.transform.position.z);

        if (clones.Last != null) originalName = clones.Last.Value.name;
    }

    private void FixedUpdate()
    {
        frameCount++;
        // Inside FixedUpdate Time.deltaTime is the fixed timestep, so with speed 0.5 and 0.02 s
        // steps each move is 0.01 units, made 25 times a second, giving 0.25 units per second.
        if (frameCount % 2 == 0)
        {
            frameCount = 0;
            moveAll();
            // Tiling runs after the move so edge checks see the new positions.
            LeavingViewportStart();
            LeavingViewportEnd();
        }
    }

    private void LeavingViewportStart()
    {
        if (clones != null)
        {
            switch (direction)
            {
                case CustomGlobalEnums.DirectionsEnum.Left:
                case CustomGlobalEnums.DirectionsEnum.Right:
                    if (clones.First != null)
                    {
                        mainChild = clones.First.Value;
                        // Left edge of the first piece; x above 0 means a gap would show at the
                        // left border, so a copy goes to its left and becomes the new first entry,
                        // at most one per side per call.
                        inViewportMainChildCriticalBorder1 = InteractionManager.ActiveCamera.WorldToViewportPoint(new Vector3(mainChild.GetComponentInChildren<Renderer>().bounds.min.x, transform.position.y, mainChildToCameraDistance)); //Guckt nach der Border zur Hauptfigur
                    if (inViewportMainChildCriticalBorder1.x > 0)
                        {
                            Vector3 positionOfClone = GetNewPosition(mainChild, CustomGlobalEnums.DirectionsEnum.Left);
                            clones.AddFirst(cloneChild(positionOfClone, mainChild));
                        }
                    }

                    if (clones.Last != null)
                    {
                        mainChild = clones.Last.Value;
                        // Right edge of the last piece; x below 1 means a gap at the right border,
                        // so a copy is appended on the right.
                        inViewportMainChildCriticalBorder1 = InteractionManager.ActiveCamera.WorldToViewportPoint(new Vector3(mainChild.GetComponentInChildren<Renderer>().bounds.max.x, transform.position.y, mainChildToCameraDistance));
                        if (inViewportMainChildCriticalBorder1.x < 1)
                        {
                            Vector3 positionOfClone = GetNewPosition(mainChild, CustomGlobalEnums.DirectionsEnum.Right);
                            clones.AddLast(cloneChild(positionOfClone, mainChild));
                        }
                    }

                    break;
                case CustomGlobalEnums.DirectionsEnum.Up:
                case CustomGlobalEnums.DirectionsEnum.Down:
                    if (clones.First != null)
                    {
                        mainChild = clones.First.Value;
                        // Same test on the vertical axis: bottom edge of the first piece against
                        // the lower border, copy placed below.
                        inViewportMainChildCriticalBorder1 = InteractionManager.ActiveCamera.WorldToViewportPoint(new Vector3(transform.position.x, mainChild.GetComponentInChildren<Renderer>().bounds.min.y, mainChildToCameraDistance)); //Guckt nach der Border zur Hauptfigur
                        if (inViewportMainChildCriticalBorder1.y > 0)
                        {
                            Vector3 positionOfClone = GetNewPosition(mainChild, CustomGlobalEnums.DirectionsEnum.Down);
                            clones.AddFirst(cloneChild(positionOfClone, mainChild));
                        }
                    }

                    if (clones.Last != null)
                    {
                        mainChild = clones.Last.Value;
                        inViewportMainChildCriticalBorder1 = InteractionManager.ActiveCamera.WorldToViewportPoint(new Vector3(transform.position.x, mainChild.GetComponentInChildren<Renderer>().bounds.max.y, mainChildToCameraDistance));
                        if (inViewportMainChildCriticalBorder1.y < 1)
                        {
                            Vector3 positionOfClone = GetNewPosition(mainChild, CustomGlobalEnums.DirectionsEnum.Up);
                            clones.AddLast(cloneChild(positionOfClone, mainChild));
                        }
                    }

                    break;
            }
        }
    }
    private void LeavingViewportEnd()
    {
        // Requiring more than one entry means the first removal can never empty the list.
        if (clones != null && clones.Count > 1)
        {
            switch (direction)
            {
                case CustomGlobalEnums.DirectionsEnum.Left:
                case CustomGlobalEnums.DirectionsEnum.Right:
                    mainChild = clones.First.Value;
                    // The right edge of the first piece being left of the view (x below 0) means
                    // the whole piece is out of sight, so it is dropped from the list before being
                    // destroyed.
                    inViewportMainChildCriticalBorder2 = InteractionManager.ActiveCamera.WorldToViewportPoint(new Vector3(mainChild.GetComponentInChildren<Renderer>().bounds.max.x, transform.position.y, mainChildToCameraDistance));
                    if (inViewportMainChildCriticalBorder2.x < 0)
                    {
                        clones.RemoveFirst();
                        Destroy(mainChild);
                    }
                    mainChild = clones.Last.Value;
                    inViewportMainChildCriticalBorder2 = InteractionManager.ActiveCamera.WorldToViewportPoint(new Vector3(mainChild.GetComponentInChildren<Renderer>().bounds.min.x, transform.position.y, mainChildToCameraDistance));
                    // Mirror test for the last piece: its left edge past the right border means it
                    // is fully out of view.
                    if (inViewportMainChildCriticalBorder2.x > 1)
                    {
                        clones.RemoveLast();
                        Destroy(mainChild);
                    }

                    break;
                case CustomGlobalEnums.DirectionsEnum.Up:
                case CustomGlobalEnums.DirectionsEnum.Down:
                    mainChild = clones.First.Value;
                    inViewportMainChildCriticalBorder2 = InteractionManager.ActiveCamera.WorldToViewportPoint(new Vector3(transform.position.x, mainChild.GetComponentInChildren<Renderer>().bounds.max.y, mainChildToCameraDistance));

                    if (inViewportMainChildCriticalBorder2.y < 0)
                    {
                        clones.RemoveFirst();
                        Destroy(mainChild);
                    }
                    mainChild = clones.Last.Value;
                    inViewportMainChildCriticalBorder2 = InteractionManager.ActiveCamera.WorldToViewportPoint(new Vector3(transform.position.x, mainChild.GetComponentInChildren<Renderer>().bounds.min.y, mainChildToCameraDistance));
                    if (inViewportMainChildCriticalBorder2.y > 1)
                    {
                        clones.RemoveLast();
                        Destroy(mainChild);
                    }

                    break;
            }
        }
    }


    private GameObject cloneChild(Vector3 positionOfClone, GameObject original)
    {
        // Rotation comes from mainChild, which every caller has just set to the piece passed as
        // original.
        GameObject clone = Instantiate(original, positionOfClone, mainChild.transform.rotation) as GameObject;
        // Sharing the parent keeps the copy among the children that moveAll iterates.
        clone.transform.parent = original.transform.parent;
        clone.name = originalName + Guid.NewGuid();
        return clone;
    }

    /// <summary>
    /// Puts the new pivot one half-extent beyond the outer bound, keeping the piece's own y and z.
    /// Example: min.x 2, extents.x 3 gives x = -1, spanning -4 to 2 and touching the original if
    /// the pivot is the bounds centre; Right with max.x 8 gives 11, spanning 8 to 14. Any other
    /// side returns the zero vector.
    /// </summary>
    private Vector3 GetNewPosition(GameObject smoke, CustomGlobalEnums.DirectionsEnum side)
    {
        var positionOfClone = new Vector3();
        if (side == CustomGlobalEnums.DirectionsEnum.Left)
        {
            positionOfClone = new Vector3(smoke.GetComponentInChildren<Renderer>().bounds.min.x - smoke.GetComponentInChildren<Renderer>().bounds.extents.x, smoke.transform.position.y, smoke.transform.position.z);
        }
        else if (side == CustomGlobalEnums.DirectionsEnum.Right)
        {

            positionOfClone = new Vector3(smoke.GetComponentInChildren<Renderer>().bounds.max.x + smoke.GetComponentInChildren<Renderer>().bounds.extents.x, smoke.transform.position.y, smoke.transform.position.z);
        }
        else if (side == CustomGlobalEnums.DirectionsEnum.Down)
        {

            positionOfClone = new Vector3(smoke.transform.position.x, smoke.GetComponentInChildren<Renderer>().bounds.min.y - smoke.GetComponentInChildren<Renderer>().bounds.extents.y, smoke.transform.position.z);
        }
        else if (side == CustomGlobalEnums.DirectionsEnum.Up)
        {
            positionOfClone = new Vector3(smoke.transform.position.x, smoke.GetComponentInChildren<Renderer>().bounds.max.y + smoke.GetComponentInChildren<Renderer>().bounds.extents.y, smoke.transform.position.z);
        }

        return positionOfClone;
    }

    private void moveAll()
    {
        switch (direction)
        {
            case CustomGlobalEnums.DirectionsEnum.Left:

                directionVector = -Vector3.right;
                break;
            case CustomGlobalEnums.DirectionsEnum.Right:

                directionVector = Vector3.right;
                break;
            case CustomGlobalEnums.DirectionsEnum.Up:
                directionVector = Vector3.up;
                break;
            case CustomGlobalEnums.DirectionsEnum.Down:
                directionVector = -Vector3.up;
                break;
            case CustomGlobalEnums.DirectionsEnum.None:
                directionVector = new Vector3();
                break;
        }

        // Translate defaults to local space, so each child moves along its own rotated axes rather
        // than world axes.
        if (direction != CustomGlobalEnums.DirectionsEnum.None)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                //Move all children in the scene
                transform.GetChild(i).transform.Translate(directionVector * speed * Time.deltaTime);
            }
        }
    }
}
