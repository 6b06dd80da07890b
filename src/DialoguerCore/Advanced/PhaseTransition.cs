/*
 * Identifies the next phase both by name and by numeric id.
 */
namespace DialoguerCore.Advanced
{
    public class PhaseTransition
    {
        public PhaseTransition()
        {
        }

        public string NextPhaseName { get; set; }
        public int NextPhaseId { get; set; }
    }
}
