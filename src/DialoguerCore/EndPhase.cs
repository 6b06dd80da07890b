namespace DialoguerCore
{
	/// <summary>
	/// Ends the dialogue.
	/// </summary>
	public class EndPhase : AbstractDialoguePhase
	{
		public EndPhase()
			: base(string.Empty, null)
		{
		}

		internal override void Begin()
		{
			Dialoguer.End(this);
		}
	}
}
