namespace DialoguerCore
{
	/// <summary>
	/// A global variable as AdvancedDialoguerVariables lists it: dialogues find it by Name, scripts by its
	/// index in the list.
	/// </summary>
	public class DialoguerBoolVariable
	{
		public string Name { get; set; }
		public bool Value { get; set; }
	}

	public class DialoguerFloatVariable
	{
		public string Name { get; set; }
		public float Value { get; set; }
	}

	public class DialoguerStringVariable
	{
		public string Name { get; set; }
		public string Value { get; set; }
	}
}
