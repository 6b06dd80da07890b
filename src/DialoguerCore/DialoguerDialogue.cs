using System.Collections.Generic;
using DialoguerCore.Advanced;

namespace DialoguerCore
{
	/// <summary>
	/// One parsed dialogue file: its phases in file order, each one's index being its id.
	/// </summary>
	public class DialoguerDialogue
	{
		/// <param name="localVariables">The parser gives none; dialogues use the global variables.</param>
		public DialoguerDialogue(string name, int startPhaseId, AdvancedDialoguerVariables localVariables, List<AbstractDialoguePhase> phases)
		{
			Name = name;
			StartPhaseId = startPhaseId;
			Phases = phases;
		}

		public string Name { get; private set; }
		public int StartPhaseId { get; private set; }
		public List<AbstractDialoguePhase> Phases { get; private set; }
	}
}
