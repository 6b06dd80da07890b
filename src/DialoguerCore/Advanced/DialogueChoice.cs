/*
 * Plain data for one choice: its display and dialogue text, a gating Condition, a duration, and
 * the next phase by both id and name.
 */
namespace DialoguerCore.Advanced
{
    public class DialogueChoice
    {
        public DialogueChoice()
        {
        }

        public string ChoiceText { get; set; }
        public string DialogueText { get; set; }
        public int TransitionId { get; set; }
        public Condition Condition { get; set; }
        public string ChoiceName { get; set; }
        public float Duration { get; set; }
        public int NextPhaseId { get; set; }
        public string NextPhaseName { get; set; }
    }
}
