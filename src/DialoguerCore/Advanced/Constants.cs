/*
 * Defines the keywords of the dialogue script format and the pattern that variable names must
 * match. Phase markers start with "##", and the phase start marker with "###". Commands inside a
 * phase start with a single "#". AdvancedDialoguerHelper compares upper-cased command words
 * against the if and set constants, so those constants are written in upper case to be matchable.
 */
using System.Text.RegularExpressions;

namespace DialoguerCore.Advanced
{
    public static class Constants
    {
        public const string PhaseStart = "###";
        public const string PhaseEnd = "##END";
        public const string PhaseText = "##TEXT";
        public const string PhaseCond = "##COND";
        public const string PhaseWait = "##WAIT";
        public const string PhaseProtagonist = "##PROTAGONIST";
        public const string PhaseAssign = "##ASSIGN";
        public const string PhaseMessage = "##MESSAGE";

        public const string CommandGoto = "#GOTO";
        public const string CommandDuration = "#DUR";

        /// <summary>
        /// Several commands are prefixes of others, such as #IFSTRINGEQUAL and #IFSTRINGEQUALCASE
        /// or #IFNUMLESS and #IFNUMLESSEQUAL. Matching whole words keeps them distinct.
        /// </summary>
        public const string CommandIfNumEqual = "#IFNUMEQUAL";
        public const string CommandIfNumNotEqual = "#IFNUMNOTEQUAL";
        public const string CommandIfNumLess = "#IFNUMLESS";
        public const string CommandIfNumGreater = "#IFNUMGREATER";
        public const string CommandIfNumLessEqual = "#IFNUMLESSEQUAL";
        public const string CommandIfNumGreaterEqual = "#IFNUMGREATEREQUAL";
        public const string CommandIfBoolTrue = "#IFBOOLTRUE";
        public const string CommandIfBoolFalse = "#IFBOOLFALSE";
        public const string CommandIfStringEqual = "#IFSTRINGEQUAL";
        public const string CommandIfStringNotEqual = "#IFSTRINGNOTEQUAL";
        public const string CommandIfStringEqualCase = "#IFSTRINGEQUALCASE";
        public const string CommandIfStringNotEqualCase = "#IFSTRINGNOTEQUALCASE";
        public const string CommandIfStringEmpty = "#IFSTRINGEMPTY";
        public const string CommandIfStringNotEmpty = "#IFSTRINGNOTEMPTY";

        /// <summary>
        /// The helper maps each of these set commands to an equation and a variable type; bool
        /// commands need no argument words.
        /// </summary>
        public const string CommandSetNum = "#SETNUM";
        public const string CommandSetNumAdd = "#SETNUMADD";
        public const string CommandSetNumSubtract = "#SETNUMSUBTRACT";
        public const string CommandSetNumMultiply = "#SETNUMMULTIPLY";
        public const string CommandSetNumDivide = "#SETNUMDIVIDE";
        public const string CommandSetBoolTrue = "#SETBOOLTRUE";
        public const string CommandSetBoolFalse = "#SETBOOLFALSE";
        public const string CommandSetBoolToggle = "#SETBOOLTOGGLE";
        public const string CommandSetString = "#SETSTRING";
        public const string CommandSetStringAdd = "#SETSTRINGADD";

        public const string CommandThen = "#THEN";
        public const string CommandElse = "#ELSE";

        public const string CommandSwitchNum = "#SWITCHNUM";
        public const string CommandSwitchString = "#SWITCHSTRING";
        public const string CommandCase = "#CASE";
        public const string CommandChoice = "#CHOICE";
        public const string CommandText = "#TEXT";

        public const string CommandSend = "#SEND";
        public const string CommandEnd = "#END";

        public const string LiteralProtagonist = "PROTAGONIST";
        public const string LiteralComment = "//";

        /// <summary>
        /// Anchored at both ends: one underscore or ASCII letter, then any number of letters,
        /// digits or underscores. So "_gold2" matches, while "2gold" and "gold-bar" do not.
        /// </summary>
        public const string LiteralVariableRegex = @"^[_a-zA-Z][_a-zA-Z0-9]*$";
        /// <summary>
        /// Built once and shared by every name check in the helper.
        /// </summary>
        public static readonly Regex RegexVariable = new Regex(LiteralVariableRegex);
    }
}
