/*
 * Turns command words from a dialogue script into Assignment and Condition objects, and checks
 * conditions against Dialoguer's global variables. GetAssignment and GetCondition follow the same
 * steps. They check the command literal and the variable name, map the upper-cased literal to an
 * equation and a variable type, then parse the argument words by that type. They return null when
 * any step fails. Both set VariableId to -1 and keep only the name, while ProcessCondition reads
 * globals by VariableId alone, so a condition's id has to be filled in between parsing and
 * evaluation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DialoguerCore;
using UnityEngine;
using UnityEngine.UI;

namespace DialoguerCore.Advanced
{
    /// <summary>
    /// Callers use the static methods directly; the instance holds no state they depend on.
    /// </summary>
    public class AdvancedDialoguerHelper
    {
        static Dictionary<string, int> dictGlobalBooleanId;
        static Dictionary<string, int> dictGlobalFloatId;

        public AdvancedDialoguerHelper()
        {
        }

        /// <summary>
        /// Builds an Assignment from a set command such as "#SETNUMADD", the target variable name
        /// and the remaining argument words. It returns null when the command is unknown, the name
        /// fails the identifier pattern, or a numeric argument does not parse.
        /// </summary>
        public static Assignment GetAssignment(string assignmentLiteral, string variableName, string[] assignmentValues)
        {
            Assignment assignment = null;
            DialoguerEditor.VariableEditorSetEquation equation = DialoguerEditor.VariableEditorSetEquation.None;
            DialoguerEditor.VariableEditorTypes variableType = DialoguerEditor.VariableEditorTypes.None;
            bool setBoolValue = false;
            // setFloatValue is also the TryParse output, so a failed parse leaves it at 0, but the
            // assignment is then discarded.
            float setFloatValue = 0;

            // An empty literal, or a name like "2coins", stops here with null. A null variableName
            // reaches Regex.IsMatch, which throws ArgumentNullException instead of returning null.
            if (string.IsNullOrEmpty(assignmentLiteral) || !Constants.RegexVariable.IsMatch(variableName))
                return assignment;

            // Upper-casing makes commands case-insensitive, so "#setnum" selects the CommandSetNum
            // case; the constants must therefore stay upper case. Whole-string matching keeps
            // "#SETNUM" and "#SETNUMADD" apart even though one is a prefix of the other.
            switch (assignmentLiteral.ToUpper())
            {
                case DialoguerCore.Advanced.Constants.CommandSetBoolFalse:
                    equation = DialoguerEditor.VariableEditorSetEquation.Equals;
                    variableType = DialoguerEditor.VariableEditorTypes.Boolean;
                    setBoolValue = false;
                    break;
                case DialoguerCore.Advanced.Constants.CommandSetBoolTrue:
                    equation = DialoguerEditor.VariableEditorSetEquation.Equals;
                    variableType = DialoguerEditor.VariableEditorTypes.Boolean;
                    setBoolValue = true;
                    break;
                // Toggle flips whatever is stored, so no target value is chosen here and
                // setBoolValue keeps its default false.
                case DialoguerCore.Advanced.Constants.CommandSetBoolToggle:
                    equation = DialoguerEditor.VariableEditorSetEquation.Toggle;
                    variableType = DialoguerEditor.VariableEditorTypes.Boolean;
                    break;
                case DialoguerCore.Advanced.Constants.CommandSetString:
                    equation = DialoguerEditor.VariableEditorSetEquation.Equals;
                    variableType = DialoguerEditor.VariableEditorTypes.String;
                    break;
                case DialoguerCore.Advanced.Constants.CommandSetStringAdd:
                    equation = DialoguerEditor.VariableEditorSetEquation.Add;
                    variableType = DialoguerEditor.VariableEditorTypes.String;
                    break;
                case DialoguerCore.Advanced.Constants.CommandSetNum:
                    equation = DialoguerEditor.VariableEditorSetEquation.Equals;
                    variableType = DialoguerEditor.VariableEditorTypes.Float;
                    break;
                case DialoguerCore.Advanced.Constants.CommandSetNumAdd:
                    equation = DialoguerEditor.VariableEditorSetEquation.Add;
                    variableType = DialoguerEditor.VariableEditorTypes.Float;
                    break;
                case DialoguerCore.Advanced.Constants.CommandSetNumSubtract:
                    equation = DialoguerEditor.VariableEditorSetEquation.Subtract;
                    variableType = DialoguerEditor.VariableEditorTypes.Float;
                    break;
                case DialoguerCore.Advanced.Constants.CommandSetNumMultiply:
                    equation = DialoguerEditor.VariableEditorSetEquation.Multiply;
                    variableType = DialoguerEditor.VariableEditorTypes.Float;
                    break;
                case DialoguerCore.Advanced.Constants.CommandSetNumDivide:
                    equation = DialoguerEditor.VariableEditorSetEquation.Divide;
                    variableType = DialoguerEditor.VariableEditorTypes.Float;
                    break;
            }

            // An unrecognised literal leaves both enums at None, so nothing is built and null is
            // returned.
            if (equation != DialoguerEditor.VariableEditorSetEquation.None && variableType != DialoguerEditor.VariableEditorTypes.None)
            {
                string setStringValue = string.Empty;
                bool badAssignment = false;
                if (variableType == DialoguerEditor.VariableEditorTypes.Float)
                {
                    // Only the first word is parsed, using the invariant culture. With ["2.5",
                    // "x"], the value is 2.5 and "x" is ignored. The value "2,5", a null array or
                    // an empty array marks the assignment as bad.
                    badAssignment = assignmentValues == null || assignmentValues.Length == 0 || !float.TryParse(assignmentValues[0], NumberStyles.Float, CultureInfo.InvariantCulture, out setFloatValue);
                }
                else if (variableType == DialoguerEditor.VariableEditorTypes.String && assignmentValues != null)
                {
                    // String values rejoin the split words with single spaces, so ["Hello",
                    // "there"] becomes "Hello there". A null array leaves the empty string.
                    // Boolean commands ignore the argument words entirely.
                    setStringValue = string.Join(" ", assignmentValues);
                }

                if (!badAssignment)
                {
                    // Only the name is known here, so VariableId is -1. Value fields that do not
                    // match VariableType keep their defaults: 0, false or empty.
                    assignment = new Assignment()
                    {
                        SetEquation = equation,
                        VariableType = variableType,
                        SetStringValue = setStringValue,
                        SetFloatValue = setFloatValue,
                        SetBoolValue = setBoolValue,
                        VariableName = variableName,
                        VariableId = -1,
                    };
                }
            }

            // A null result means the command was rejected; a non-null one always carries a known
            // equation and type.
            return assignment;
        }

        /// <summary>
        /// Mirrors GetAssignment for if commands. It maps the literal to a comparison and a type,
        /// then parses the compared value. It returns null for an unknown command, a bad name or an
        /// unparsable number.
        /// </summary>
        public static Condition GetCondition(string conditionLiteral, string variableName, string[] conditionalValues)
        {
            Condition condition = null;
            DialoguerEditor.VariableEditorGetEquation equation = DialoguerEditor.VariableEditorGetEquation.None;
            DialoguerEditor.VariableEditorTypes variableType = DialoguerEditor.VariableEditorTypes.None;
            float conditionalFloatValue = 0;
            bool isCaseSensitive = false;

            // Return null unless we pass our sanity check
            if (string.IsNullOrEmpty(conditionLiteral) || !Constants.RegexVariable.IsMatch(variableName))
                return condition;

            switch (conditionLiteral.ToUpper())
            {
                // Boolean tests carry no value. IFBOOLFALSE becomes NotEquals, which
                // ProcessCondition reads as "the global is false".
                case DialoguerCore.Advanced.Constants.CommandIfBoolFalse:
                    equation = DialoguerEditor.VariableEditorGetEquation.NotEquals;
                    variableType = DialoguerEditor.VariableEditorTypes.Boolean;
                    break;
                case DialoguerCore.Advanced.Constants.CommandIfBoolTrue:
                    equation = DialoguerEditor.VariableEditorGetEquation.Equals;
                    variableType = DialoguerEditor.VariableEditorTypes.Boolean;
                    break;
                case DialoguerCore.Advanced.Constants.CommandIfNumEqual:
                    equation = DialoguerEditor.VariableEditorGetEquation.Equals;
                    variableType = DialoguerEditor.VariableEditorTypes.Float;
                    break;
                case DialoguerCore.Advanced.Constants.CommandIfNumNotEqual:
                    equation = DialoguerEditor.VariableEditorGetEquation.NotEquals;
                    variableType = DialoguerEditor.VariableEditorTypes.Float;
                    break;
                case DialoguerCore.Advanced.Constants.CommandIfNumLess:
                    equation = DialoguerEditor.VariableEditorGetEquation.LessThan;
                    variableType = DialoguerEditor.VariableEditorTypes.Float;
                    break;
                case DialoguerCore.Advanced.Constants.CommandIfNumLessEqual:
                    equation = DialoguerEditor.VariableEditorGetEquation.EqualOrLessThan;
                    variableType = DialoguerEditor.VariableEditorTypes.Float;
                    break;
                case DialoguerCore.Advanced.Constants.CommandIfNumGreater:
                    equation = DialoguerEditor.VariableEditorGetEquation.GreaterThan;
                    variableType = DialoguerEditor.VariableEditorTypes.Float;
                    break;
                case DialoguerCore.Advanced.Constants.CommandIfNumGreaterEqual:
                    equation = DialoguerEditor.VariableEditorGetEquation.EqualOrGreaterThan;
                    variableType = DialoguerEditor.VariableEditorTypes.Float;
                    break;
                // The empty tests reuse the equality cases. With no argument words,
                // conditionalValue stays empty, so IFSTRINGEMPTY compares the global against ""
                // and IFSTRINGNOTEMPTY checks that it differs from "".
                case DialoguerCore.Advanced.Constants.CommandIfStringEmpty:
                case DialoguerCore.Advanced.Constants.CommandIfStringEqual:
                    equation = DialoguerEditor.VariableEditorGetEquation.Equals;
                    variableType = DialoguerEditor.VariableEditorTypes.String;
                    break;
                case DialoguerCore.Advanced.Constants.CommandIfStringNotEmpty:
                case DialoguerCore.Advanced.Constants.CommandIfStringNotEqual:
                    equation = DialoguerEditor.VariableEditorGetEquation.NotEquals;
                    variableType = DialoguerEditor.VariableEditorTypes.String;
                    break;
                // Only the two CASE variants set isCaseSensitive; every other string test ignores
                // case.
                case DialoguerCore.Advanced.Constants.CommandIfStringEqualCase:
                    equation = DialoguerEditor.VariableEditorGetEquation.Equals;
                    variableType = DialoguerEditor.VariableEditorTypes.String;
                    isCaseSensitive = true;
                    break;
                case DialoguerCore.Advanced.Constants.CommandIfStringNotEqualCase:
                    equation = DialoguerEditor.VariableEditorGetEquation.NotEquals;
                    variableType = DialoguerEditor.VariableEditorTypes.String;
                    isCaseSensitive = true;
                    break;
            }

            if (equation != DialoguerEditor.VariableEditorGetEquation.None && variableType != DialoguerEditor.VariableEditorTypes.None)
            {
                string conditionalValue = string.Empty;
                bool badCondition = false;
                if (variableType == DialoguerEditor.VariableEditorTypes.Float)
                {
                    // As with assignments, only the first word is parsed as an invariant-culture
                    // float; a missing or unparsable value yields null.
                    badCondition = conditionalValues == null || conditionalValues.Length == 0 || !float.TryParse(conditionalValues[0], NumberStyles.Float, CultureInfo.InvariantCulture, out conditionalFloatValue);
                }
                else if (variableType == DialoguerEditor.VariableEditorTypes.String && conditionalValues != null)
                {
                    // Words ["Jo", "Ann"] are compared as the single value "Jo Ann".
                    conditionalValue = string.Join(" ", conditionalValues);
                }

                if (!badCondition)
                {
                    condition = new Condition()
                    {
                        Equation = equation,
                        VariableType = variableType,
                        ConditionalValue = conditionalValue,
                        ConditionalFloatValue = conditionalFloatValue,
                        VariableName = variableName,
                        VariableId = -1,
                        IsCaseSensitive = isCaseSensitive
                    };
                }
            }

            // Null again means the command was rejected.
            return condition;
        }

        /// <summary>
        /// Reads the global selected by condition.VariableId and compares it with the condition's
        /// value. Any type and equation pair not handled below yields false. A null condition
        /// throws NullReferenceException.
        /// </summary>
        public static bool ProcessCondition(Condition condition)
        {
            bool validCondition = false;

            if (condition.VariableType == DialoguerEditor.VariableEditorTypes.Float)
            {
                // Float tests compare exactly, with no tolerance, so a global of 2.9999 does not
                // equal 3.
                float globalFloatValue = Dialoguer.GetGlobalFloat(condition.VariableId);
                switch (condition.Equation)
                {
                    case DialoguerEditor.VariableEditorGetEquation.Equals:
                        if (globalFloatValue == condition.ConditionalFloatValue)
                            validCondition = true;
                        break;
                    case DialoguerEditor.VariableEditorGetEquation.NotEquals:
                        if (globalFloatValue != condition.ConditionalFloatValue)
                            validCondition = true;
                        break;
                    case DialoguerEditor.VariableEditorGetEquation.EqualOrGreaterThan:
                        if (globalFloatValue >= condition.ConditionalFloatValue)
                            validCondition = true;
                        break;
                    case DialoguerEditor.VariableEditorGetEquation.EqualOrLessThan:
                        if (globalFloatValue <= condition.ConditionalFloatValue)
                            validCondition = true;
                        break;
                    case DialoguerEditor.VariableEditorGetEquation.GreaterThan:
                        if (globalFloatValue > condition.ConditionalFloatValue)
                            validCondition = true;
                        break;
                    case DialoguerEditor.VariableEditorGetEquation.LessThan:
                        if (globalFloatValue < condition.ConditionalFloatValue)
                            validCondition = true;
                        break;
                }
            }
            else if (condition.VariableType == DialoguerEditor.VariableEditorTypes.String)
            {
                string globalStringValue = Dialoguer.GetGlobalString(condition.VariableId);
                switch (condition.Equation)
                {
                    case DialoguerEditor.VariableEditorGetEquation.Equals:
                        // Case-sensitive tests use InvariantCulture and the others
                        // OrdinalIgnoreCase, so "abc" equals "ABC" unless a CASE command built the
                        // condition.
                        if (string.Equals(globalStringValue, condition.ConditionalValue, condition.IsCaseSensitive ? StringComparison.InvariantCulture : StringComparison.OrdinalIgnoreCase))
                            validCondition = true;
                        break;
                    case DialoguerEditor.VariableEditorGetEquation.NotEquals:
                        if (!string.Equals(globalStringValue, condition.ConditionalValue, condition.IsCaseSensitive ? StringComparison.InvariantCulture : StringComparison.OrdinalIgnoreCase))
                            validCondition = true;
                        break;
                }
            }
            else if (condition.VariableType == DialoguerEditor.VariableEditorTypes.Boolean)
            {
                // Boolean tests ignore the condition's values: Equals passes when the global is
                // true, and NotEquals when it is false.
                bool globalBooleanValue = Dialoguer.GetGlobalBoolean(condition.VariableId);
                switch (condition.Equation)
                {
                    case DialoguerEditor.VariableEditorGetEquation.Equals:
                        if (globalBooleanValue)
                            validCondition = true;
                        break;
                    case DialoguerEditor.VariableEditorGetEquation.NotEquals:
                        if (!globalBooleanValue)
                            validCondition = true;
                        break;
                }
            }

            return validCondition;
        }
    }
}
