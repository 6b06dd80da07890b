/*
 * Static helpers for on-screen text: drawing outlined labels, placing a text bubble over a world
 * position, and picking a refusal line. Refusal picks keep a counter and the time of the previous
 * call in static fields, so rapid repeated calls switch to a second pool of lines.
 */
using UnityEngine;
using System;

public static class DialogueHelper 
{	
	public const string NegativeActionLinesDialogue = "NegativeActionLines";

	static DateTime timeStamp;
	static readonly string[] NegativeActionLines = {
		"No.", 
		"It won't work.", 
		"This doesn't make any sense.", 
		"Nope.", 
		"Nothing happens.", 
		"Nope, it's crazy.", 
		"This is silly.",
		"It doesn't work.",
		"Maybe not."
	};	
	
	static readonly string[] NegativeActionEasterEggLines = {
		"NO NO NO NO NO NO AND NO!",
		"Nooooooooooooooooooooooo!",
		"There is always someone who is pushing to the limit.",
		"*sigh*",
		"Hey it worked... NOT!",
		"Does not compute.",
		"0000010101001.",
		"Error: Divided by zero!",
		"$@#!@#!%",
		".!.",
	};

	static int negativeLineCounter = 0;
	static readonly int negativeLineTrashhold = 5;
	static readonly float negativeLineResetTimer = 12.0f;

	/// <summary>
	/// Draws the text four times in black, shifted one pixel left, right, up and down, then once in
	/// its own colour at the original spot, which gives a one-pixel outline; the colour is restored
	/// afterwards because the style object is shared.
	/// </summary>
	public static void DrawLabelWithOutline(Rect position, GUIContent content, GUIStyle style)
	{
		Color normalTextColor = style.normal.textColor;
		style.normal.textColor = Color.black;
		position.x--;
		GUI.Label(position, content, style);
		position.x += 2;
		GUI.Label(position, content, style);
		position.x--;
		position.y--;
		GUI.Label(position, content, style);
		position.y += 2;
		GUI.Label(position, content, style);
		position.y--;

		style.normal.textColor = normalTextColor;
		GUI.Label(position, content, style);
	}
	
	public static void ShowTextBubble(Vector3 textPosition, GUIContent textContent, GUIStyle textStyle)
	{
		// get size of dialogue
		
		// set the screen position for the object in world.
		var pos = InteractionManager.ActiveCamera.WorldToScreenPoint(textPosition);	
		var size = textStyle.CalcSize(textContent);
		
		// center the text on the object
		var x = pos.x - (size.x / 2);		
		// WorldToScreenPoint measures y from the bottom while GUI rects measure it from the top,
		// so y is flipped; the rect's top edge sits at the point and the text is centred
		// horizontally.
		var y = Screen.height - pos.y;
		
		var rectTextBubble = new Rect(x, y, size.x, size.y);	

		DialogueHelper.DrawLabelWithOutline(rectTextBubble, textContent, textStyle);		
	}
	
	/// <summary>
	/// Each call made within 12 s of the previous one raises the counter, and a longer gap resets
	/// it to 0. After a first call, five more quick calls bring the counter to 5, so the seventh
	/// quick call returns a line from the second pool and resets the counter. The 12 s limit
	/// applies between calls, not over the whole run.
	/// </summary>
	public static string GetNegativeActionLine()
	{
		var line = string.Empty;
		
		var timeDiff = DateTime.Now - timeStamp;
		
		var random = new System.Random();
		
		if (negativeLineCounter >= negativeLineTrashhold && timeDiff.TotalSeconds <= negativeLineResetTimer)
		{
			// do a easter egg
			
			var randomIndex = random.Next(0, NegativeActionEasterEggLines.Length);
			line = NegativeActionEasterEggLines[randomIndex];

			negativeLineCounter = 0;
		}
		else
		{
			
			var randomIndex = random.Next(0, NegativeActionLines.Length);
			line = NegativeActionLines[randomIndex];
			
			if (timeDiff.TotalSeconds > negativeLineResetTimer)
			{
				negativeLineCounter = 0;
			}
			else
			{
				negativeLineCounter++;

			}
		}
		
		timeStamp = DateTime.Now;
		
		return line;
		
	}

	
}
