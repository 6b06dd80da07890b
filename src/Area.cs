/*
 * Marks a scene area by enum name and, when its triggersZoom flag is set, asks the camera to zoom
 * by zoomVector.
 */
using UnityEngine;

public class Area : MonoBehaviour {

	public CustomGlobalEnums.SpecialAreasEnum areaName;
	public bool triggersZoom = false;
	public Vector3 zoomVector = new Vector3(0, 0, -4.5f);

	public void TriggerZoom()
	{
		if (triggersZoom)
		{			
			InteractionManager.ChangeCameraZoom(zoomVector);
		}
	}
}
