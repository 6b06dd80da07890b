namespace DialoguerEditor{
	// variable types
	// - no type
	// - boolean
	// - float
	// - string
	public enum VariableEditorTypes {None, Boolean, Float, String}
}
