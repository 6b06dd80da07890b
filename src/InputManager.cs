using UnityEngine;

/// <summary>
/// The inventory's keys, loaded from Resources/InputManager.
/// </summary>
public class InputManager : ScriptableObject
{
	public KeyCode SplitItem;
}
