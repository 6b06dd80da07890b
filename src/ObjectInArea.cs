/*
 * Each frame, checks which collider on the Areas layer lies under the object's position. Entering
 * a different area records it and triggers that area's zoom; leaving all areas sets None and
 * resets the camera zoom. setArea ignores values outside the enum and only logs them.
 */
using UnityEngine;

public class ObjectInArea : MonoBehaviour {

	private CustomGlobalEnums.SpecialAreasEnum area;

	void Start(){
	}

	void Update(){
		Collider2D areaCollider = Physics2D.OverlapPoint (new Vector2 (transform.position.x, transform.position.y), LayerMask.GetMask("Areas"));
		if (areaCollider) {
			Area area = areaCollider.GetComponent<Area>();
			if(this.area != area.areaName) {
				setArea(area.areaName);
				area.TriggerZoom();
			}
		} else if (area != CustomGlobalEnums.SpecialAreasEnum.None) {
			setArea(CustomGlobalEnums.SpecialAreasEnum.None);
			InteractionManager.ResetCameraZoom();
		}
	}

	public void setArea (CustomGlobalEnums.SpecialAreasEnum areaName){
		if (System.Enum.IsDefined(typeof(CustomGlobalEnums.SpecialAreasEnum), areaName)) {
			this.area = areaName;
		}
		else {
			Debug.Log("'"+areaName+"' does not exist in enum specialAreasEnum");
		}
	}

	public CustomGlobalEnums.SpecialAreasEnum getArea(){
		return this.area;
	}

	public void setParent (Transform parentObjectTransform){
		this.gameObject.transform.parent = parentObjectTransform;
	}

}
