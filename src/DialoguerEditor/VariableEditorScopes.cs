namespace DialoguerEditor {
	// scope for the variables
	// - global hashtable in dialoguer singleton
	// - local hashtable
	public enum VariableEditorScopes {Global, Local}
}
