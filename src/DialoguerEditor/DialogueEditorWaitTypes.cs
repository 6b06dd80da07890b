namespace DialoguerEditor {
	/// <summary>
	/// Dialogue editor wait types for unity editor.
	/// </summary>
	public enum DialogueEditorWaitTypes {
		/// <summary>
		/// Seconds is 0, the default when no wait type is set.
		/// </summary>
		Seconds,
		Frames,
		Continue
	}	
}
