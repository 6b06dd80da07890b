using System.Collections.Generic;
using System.Linq;
using DialoguerCore.Advanced;

namespace DialoguerCore
{
	/// <summary>
	/// A line, said by the protagonist ("PROTAGONIST") or else by the NPC, or a menu of the protagonist's
	/// choices. The display shows it and calls waitComplete when the line is over, or Choose.
	/// </summary>
	public class TextPhase : AbstractDialoguePhase, IDurationPhase
	{
		public readonly string text;
		public readonly string character;
		public readonly float duration;
		readonly List<DialogueChoice> choices;

		/// <param name="opensWindow">The parser always gives true: every line is shown.</param>
		public TextPhase(string text, string phaseName, bool opensWindow, string character, List<PhaseTransition> phaseTransitions, float duration, List<DialogueChoice> choices)
			: base(phaseName, phaseTransitions)
		{
			this.text = text;
			this.character = character;
			this.duration = duration;
			this.choices = choices;
		}

		/// <summary>
		/// For a menu, the choices whose condition holds, each leading along its own transition; null for a
		/// plain line.
		/// </summary>
		public List<Choice> AvailableChoices { get; private set; }

		public bool IsProtagonistSpeaking { get { return character == Constants.LiteralProtagonist; } }

		internal override void Begin()
		{
			state = PhaseState.Action;
			AvailableChoices = choices == null ? null : choices.Where(c => c.Condition == null || AdvancedDialoguerHelper.ProcessCondition(c.Condition))
				.Select(c => new Choice(c.ChoiceText, c.TransitionId)).ToList();
			if (AvailableChoices != null && AvailableChoices.Count == 0)
			{
				// A menu with nothing to offer ends the dialogue.
				Dialoguer.End(this);
			}
			else
			{
				Dialoguer.Wait(this, duration);
			}
		}

		public void waitComplete()
		{
			Dialoguer.Continue(this, 0);
		}

		public void Choose(Choice choice)
		{
			Dialoguer.Continue(this, choice.TransitionId);
		}
	}
}
