/*
 * Plain data built by GetCondition and read by ProcessCondition. Only the value field matching
 * VariableType matters, and VariableId must be set before evaluation.
 */
namespace DialoguerCore.Advanced
{
    public class Condition
    {
        public Condition()
        {
        }

        public DialoguerEditor.VariableEditorTypes VariableType { get; set; }
        public string VariableName { get; set; }
        public int VariableId { get; set; }
        public string ConditionalValue { get; set; }
        public float ConditionalFloatValue { get; set; }
        public bool IsCaseSensitive { get; set; }
        public DialoguerEditor.VariableEditorGetEquation Equation { get; set; }
    }
}
