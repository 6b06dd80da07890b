/*
 * Holds one GameObject reference, assigned in the Inspector.
 */
using UnityEngine;

public class Owner : MonoBehaviour {
	public GameObject possesion;
}
