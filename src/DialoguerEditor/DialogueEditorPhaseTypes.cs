namespace DialoguerEditor {
	/// <summary>
	/// Enumeration of all the phase types per dialogue (not an enumeration for the dialoguer editor in unity).
	/// </summary>
	public enum DialogueEditorPhaseTypes {
		/// <summary>
		/// None (0) and EmptyPhase are separate values and must not be mixed up.
		/// </summary>
		None,
		TextPhase,
		BranchedTextPhase,
		WaitPhase,
		SetVariablePhase,
		ConditionalPhase,
		SendMessagePhase,
		EndPhase,
		EmptyPhase
	}
}
