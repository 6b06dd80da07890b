/*
 * Enumerates the dialogue phase kinds, from Start through Text, Cond, Wait and others to End.
 */
using UnityEngine;
using DialoguerCore;

using DialoguerEditor;

namespace DialoguerCore.Advanced{
	/// <summary>
	/// Dialoguer phases.
	/// </summary>
	public enum DialoguerPhases{
		Start,
		Text,
		Cond,
		Wait,
		Assign,
		Message,
		Protagonist,
		End
	}
}
