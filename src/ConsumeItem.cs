using UnityEngine;

/// <summary>
/// Sits on every inventory item; duplication is a copy of the item shown elsewhere, when there is one.
/// </summary>
public class ConsumeItem : MonoBehaviour
{
	public GameObject duplication;
}
