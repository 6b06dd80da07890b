using System.Collections.Generic;
using DialoguerCore.Advanced;

namespace DialoguerCore
{
	/// <summary>
	/// Hands its method name and value (empty when the script gives none) to the display, which sends
	/// them to the conversation's object, and moves on.
	/// </summary>
	public class SendMessagePhase : AbstractDialoguePhase
	{
		readonly string methodName;
		readonly string value;

		public SendMessagePhase(string phaseName, string methodName, string value, List<PhaseTransition> phaseTransitions)
			: base(phaseName, phaseTransitions)
		{
			this.methodName = methodName;
			this.value = value;
		}

		internal override void Begin()
		{
			Dialoguer.SendMessage(methodName, value);
			Dialoguer.Continue(this, 0);
		}
	}
}
