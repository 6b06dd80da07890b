/*
 * Applies one assignment to a global variable, found by its index, then continues the dialogue
 * along its first transition. A boolean is toggled or set, a float is combined with the given
 * value by the equation, and a string is appended to on Add or else replaced.
 */
using System.Collections.Generic;
using DialoguerCore.Advanced;
using DialoguerEditor;

namespace DialoguerCore
{
	/// <summary>
	/// Applies its assignment to the global variable and moves on.
	/// </summary>
	public class SetVariablePhase : AbstractDialoguePhase
	{
		readonly Assignment assignment;

		public SetVariablePhase(string phaseName, Assignment assignment, List<PhaseTransition> phaseTransitions)
			: base(phaseName, phaseTransitions)
		{
			this.assignment = assignment;
		}

		internal override void Begin()
		{
			var id = assignment.VariableId;
			switch (assignment.VariableType)
			{
				case VariableEditorTypes.Boolean:
					Dialoguer.SetGlobalBoolean(id, assignment.SetEquation == VariableEditorSetEquation.Toggle ? !Dialoguer.GetGlobalBoolean(id) : assignment.SetBoolValue);
					break;
				case VariableEditorTypes.Float:
					Dialoguer.SetGlobalFloat(id, Apply(Dialoguer.GetGlobalFloat(id), assignment.SetFloatValue));
					break;
				case VariableEditorTypes.String:
					Dialoguer.SetGlobalString(id, assignment.SetEquation == VariableEditorSetEquation.Add ? Dialoguer.GetGlobalString(id) + assignment.SetStringValue : assignment.SetStringValue);
					break;
			}
			// Runs for every variable type, so a type matched by no case changes nothing but still
			// moves on.
			Dialoguer.Continue(this, 0);
		}

		float Apply(float current, float value)
		{
			switch (assignment.SetEquation)
			{
				case VariableEditorSetEquation.Add:
					return current + value;
				case VariableEditorSetEquation.Subtract:
					return current - value;
				case VariableEditorSetEquation.Multiply:
					return current * value;
				case VariableEditorSetEquation.Divide:
					return current / value;
				// Any other equation replaces the value outright; e.g. current 3 with Subtract 1
				// gives 2, but with a plain set it gives 1.
				default:
					return value;
			}
		}
	}
}
