/*
 * Plain data built by GetAssignment. It records which variable to change, how to change it
 * (SetEquation), and the value field matching VariableType; VariableId starts at -1.
 */
namespace DialoguerCore.Advanced
{
    public class Assignment
    {
        public Assignment()
        {
        }

        public DialoguerEditor.VariableEditorTypes VariableType { get; set; }
        public string VariableName { get; set; }
        public int VariableId { get; set; }
        public string SetStringValue { get; set; }
        public float SetFloatValue { get; set; }
        public bool SetBoolValue { get; set; }
        public DialoguerEditor.VariableEditorSetEquation SetEquation { get; set; }
    }
}
