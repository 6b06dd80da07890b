namespace DialoguerEditor{
	// conditions for the variables
	// all conditions that could be applied to the variable for getting it from hashtable
	// example if variable1 equals 5, send message etc...
	// - no condition 
	// - equals    - ==
	// - not equals - !=
	// - greater than  >
	// - less than  <
	// - greater or equal >=
	// - less or equal <=
	public enum VariableEditorGetEquation {None, Equals, NotEquals, GreaterThan, LessThan, EqualOrGreaterThan, EqualOrLessThan}
}
