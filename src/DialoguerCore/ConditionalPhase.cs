using System.Collections.Generic;
using DialoguerCore.Advanced;

namespace DialoguerCore
{
	/// <summary>
	/// Takes the transition of the first condition that holds, else the last transition: the parser lays
	/// out #IF ... #THEN ... #ELSE and #SWITCH ... #CASE ... #ELSE that way.
	/// </summary>
	public class ConditionalPhase : AbstractDialoguePhase
	{
		readonly List<Condition> conditions;

		public ConditionalPhase(string phaseName, List<Condition> conditions, List<PhaseTransition> phaseTransitions)
			: base(phaseName, phaseTransitions)
		{
			this.conditions = conditions;
		}

		internal override void Begin()
		{
			var holds = conditions.FindIndex(AdvancedDialoguerHelper.ProcessCondition);
			Dialoguer.Continue(this, holds >= 0 ? holds : phaseTransitions.Count - 1);
		}
	}
}
