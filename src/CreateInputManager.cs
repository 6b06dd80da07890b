/*
 * Exposes one static InputManager reference, shared by every caller through the class.
 */
using UnityEngine;

public class CreateInputManager {

	public static InputManager asset;

}
