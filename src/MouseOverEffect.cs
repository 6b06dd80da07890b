/*
 * Gives a sprite a hover reaction. Entering it writes the text field into the UI Text tagged
 * GuiText, and named coroutines tint the sprite's red and blue channels up on hover and back down
 * on exit. If the pointer enters while interaction is blocked, OnMouseOver starts the tint once
 * interaction is allowed again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MouseOverEffect : MonoBehaviour {
	public string text = string.Empty;
	private Color color;
	private GUIStyle guiStyleFore;
	private GUIStyle guiStyleBack;
	private bool isOnMouseOver;
	private Text uiText;
	private string currentToolTipText = string.Empty;
	private InteractionManager interactionManager;
	private bool mouseEntered;

	void Start () {
		interactionManager = InteractionManager.FindInteractionManager();
		uiText = GameObject.FindGameObjectWithTag("GuiText").GetComponent<Text>();
		// The starting colour is copied once; both coroutines change this copy and write it back
		// to the renderer.
		color = GetComponent<SpriteRenderer>().color;
		guiStyleFore = new GUIStyle();
		guiStyleFore.normal.textColor = Color.white;
		guiStyleFore.alignment = TextAnchor.UpperCenter;
		guiStyleFore.wordWrap = true;
		// Scales the font by screen width from 22 at 1920 pixels. With integer math, 1280 gives
		// 28160 / 1920 = 14.
		guiStyleFore.fontSize = Screen.width * 22 / 1920;
		guiStyleBack = new GUIStyle();
		guiStyleBack.normal.textColor = Color.black;
		guiStyleBack.alignment = TextAnchor.UpperCenter;
		guiStyleBack.wordWrap = true;
		guiStyleBack.fontSize = Screen.width * 22 / 1920;
	}
	
	private void OnMouseEnter () {
		if (interactionManager.InteractionAllowed) {
			// Coroutines are started and stopped by name, so the opposite fade can be cancelled by
			// its string.
			StopCoroutine("mouseOUT");
			StartCoroutine("mouseIN");
			uiText.text = text;
		} else {
			// Remembers the entry so OnMouseOver can start the tint later, once InteractionAllowed
			// turns true.
			mouseEntered = true;
		}
	}
	
	private void OnMouseExit () {				
		StopCoroutine("mouseIN");
		StartCoroutine("mouseOUT");
		// Clears the label with a single space and drops any pending entry.
		uiText.text = " ";
		mouseEntered = false;
	}
	
	private void OnMouseOver() {
		if (interactionManager.InteractionAllowed) {
			uiText.text = text;
			if (mouseEntered) {
				StopCoroutine("mouseOUT");
				StartCoroutine("mouseIN");
				mouseEntered = false;
			}
		}
	}


	void OnGUI () {
		if (currentToolTipText != string.Empty) {
			float x = Event.current.mousePosition.x;
			float y = Event.current.mousePosition.y;
			GUI.Label (new Rect (x-149, y+40, 300, 60), currentToolTipText, guiStyleBack);
			GUI.Label (new Rect (x-150, y+40, 300, 60), currentToolTipText, guiStyleFore);
		}
	}

	/// <summary>
	/// Steps red up by 0.05 to just under 0.6, then blue up to just under 0.15, starting from the
	/// current values. The tiny wait yields about one frame per step.
	/// </summary>
	private IEnumerator mouseIN () {
		for (float i = color.r; i < 0.6; i += 0.05f) {
			color.r = i;
			GetComponent<SpriteRenderer> ().color = color;
			yield return new WaitForSeconds (0.0001f);
		}
		for (float i = color.b; i < 0.15; i += 0.05f) {
			color.b = i;
			GetComponent<SpriteRenderer> ().color = color;
			yield return new WaitForSeconds (0.0001f);
		}
	}
	
	/// <summary>
	/// Red falls in 0.05 steps each frame, while blue falls in 0.005 steps every 0.05 seconds, so
	/// blue fades far more slowly.
	/// </summary>
	private IEnumerator mouseOUT () {
		for (float i = color.r; i >= 0; i -= 0.05f) {
			color.r = i;
			GetComponent<SpriteRenderer> ().color = color;
			yield return new WaitForSeconds (0.0001f);
		}
		for (float i = color.b; i >= 0; i -= 0.005f) {
			color.b = i;
			GetComponent<SpriteRenderer> ().color = color;
			yield return new WaitForSeconds (0.05f);
		}
	}
}
