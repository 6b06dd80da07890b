using System.Collections.Generic;
using DialoguerCore.Advanced;

namespace DialoguerCore
{
	/// <summary>
	/// A step of a dialogue. Begin does its work when the dialogue reaches it, and it moves on through
	/// Dialoguer along one of its transitions.
	/// </summary>
	public abstract class AbstractDialoguePhase
	{
		public List<PhaseTransition> phaseTransitions;
		public PhaseState state;

		protected AbstractDialoguePhase(string phaseName, List<PhaseTransition> phaseTransitions)
		{
			PhaseName = phaseName;
			this.phaseTransitions = phaseTransitions;
		}

		public string PhaseName { get; private set; }

		internal abstract void Begin();
	}
}
