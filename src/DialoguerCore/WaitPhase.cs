using System.Collections.Generic;
using DialoguerCore.Advanced;

namespace DialoguerCore
{
	/// <summary>
	/// A pause with nothing shown; the display calls waitComplete after the duration.
	/// </summary>
	public class WaitPhase : AbstractDialoguePhase, IDurationPhase
	{
		public readonly float duration;

		public WaitPhase(string phaseName, float duration, List<PhaseTransition> phaseTransitions)
			: base(phaseName, phaseTransitions)
		{
			this.duration = duration;
		}

		internal override void Begin()
		{
			state = PhaseState.Action;
			Dialoguer.Wait(this, duration);
		}

		public void waitComplete()
		{
			Dialoguer.Continue(this, 0);
		}
	}
}
