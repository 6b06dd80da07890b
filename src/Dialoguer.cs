using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using DialoguerCore;
using DialoguerCore.Advanced;
using UnityEngine;

/// <summary>
/// The dialogue runtime: the global variables, read and written by index as Variables.cs numbers them,
/// and the one dialogue that runs at a time. Its lines, waits and menus go to the display that started it
/// with their duration, its messages to that display, and its end to the display's callback.
/// </summary>
public static class Dialoguer
{
	static AdvancedDialoguerVariables globalVariables = new AdvancedDialoguerVariables();
	static List<DialoguerDialogue> dialogues = new List<DialoguerDialogue>();
	static AbstractDialoguePhase currentPhase;
	static DialoguerDialogue currentDialogue;
	static Action<IDurationPhase, float> onWait;
	static Action<string, string> onMessage;
	static DialoguerCallback onEnded;

	/// <summary>
	/// Set by the display when a click only ended a line, so that ProtagonistController does not walk on
	/// that click.
	/// </summary>
	public static bool IsDialogueLineSkipped { get; set; }

	/// <summary>
	/// Loads the global variable declarations (Resources/GlobalVariables, the variables' serialised form)
	/// and every dialogue file.
	/// </summary>
	public static void Initialize()
	{
		globalVariables = JsonSerializer.Deserialize<AdvancedDialoguerVariables>(Resources.Load<TextAsset>("GlobalVariables").text);
		dialogues = AdvancedDialoguerDataManager.GetAdvancedDialoguerData(globalVariables);
		currentDialogue = null;
		currentPhase = null;
	}

	/// <summary>
	/// Takes the values from a saved state in the same serialised form as the declarations.
	/// </summary>
	public static void SetGlobalVariablesState(string state)
	{
		globalVariables = JsonSerializer.Deserialize<AdvancedDialoguerVariables>(state);
	}

	public static bool GetGlobalBoolean(int id) { return globalVariables.Booleans[id].Value; }

	public static void SetGlobalBoolean(int id, bool value) { globalVariables.Booleans[id].Value = value; }

	public static float GetGlobalFloat(int id) { return globalVariables.Floats[id].Value; }

	public static void SetGlobalFloat(int id, float value) { globalVariables.Floats[id].Value = value; }

	public static string GetGlobalString(int id) { return globalVariables.Strings[id].Value; }

	public static void SetGlobalString(int id, string value) { globalVariables.Strings[id].Value = value; }

	/// <summary>
	/// Starts the dialogue of that name (ignoring case) and returns true, or returns false when there is
	/// none. Either way the dialogue that ran before is over, without its callback.
	/// </summary>
	public static bool StartDialogue(string dialogueName, Action<IDurationPhase, float> onWait, Action<string, string> onMessage, DialoguerCallback onEnded)
	{
		currentPhase = null;
		currentDialogue = dialogues.FirstOrDefault(d => string.Equals(d.Name, dialogueName, StringComparison.OrdinalIgnoreCase));
		if (currentDialogue == null)
		{
			return false;
		}

		Dialoguer.onWait = onWait;
		Dialoguer.onMessage = onMessage;
		Dialoguer.onEnded = onEnded;
		EnterPhase(currentDialogue.StartPhaseId);
		return true;
	}

	static void EnterPhase(int phaseId)
	{
		currentPhase = currentDialogue.Phases[phaseId];
		currentPhase.state = PhaseState.Start;
		currentPhase.Begin();
	}

	/// <summary>
	/// Moves the dialogue on along one of the phase's transitions; a phase of a dialogue that no longer
	/// runs moves nothing.
	/// </summary>
	internal static void Continue(AbstractDialoguePhase phase, int transitionIndex)
	{
		phase.state = PhaseState.Complete;
		if (phase == currentPhase)
		{
			EnterPhase(phase.phaseTransitions[transitionIndex].NextPhaseId);
		}
	}

	internal static void Wait(IDurationPhase phase, float duration)
	{
		onWait(phase, duration);
	}

	internal static void SendMessage(string methodName, string value)
	{
		onMessage(methodName, value);
	}

	internal static void End(AbstractDialoguePhase phase)
	{
		phase.state = PhaseState.Complete;
		if (phase == currentPhase)
		{
			currentPhase = null;
			currentDialogue = null;
			onEnded();
		}
	}
}
