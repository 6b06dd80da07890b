namespace DialoguerEditor {
	// setting variable value enums
	// all options for programmer to set variable
	// equal = x
	// add = x + y
	// subtract=x - y
	// multiply=x * y
	// division=x / y
	// - special toggle - only for boolean variables (basically it is NOT on boolean)
	public enum VariableEditorSetEquation {None, Equals, Add, Subtract, Multiply, Divide, Toggle}
}
