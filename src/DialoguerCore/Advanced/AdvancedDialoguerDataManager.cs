/*
 * Parses every *.dlg script in a fixed folder into DialoguerDialogue objects, one for each file
 * that reads without a format error. GetAdvancedDialoguerData walks each file through AdvanceLine
 * and sends each phase header to a block that consumes that phase's command lines. Each block
 * appends phases whose ids equal their list index. A transition starts either as a fall-through id
 * of phaseId + 1 or as a target name with id -1, and ConsolidateTransitions later turns those
 * names into indexes. CheckGlobalVariables binds the variable names used in conditions and
 * assignments to indexes in the supplied global lists. Problems are reported through Unity's Debug
 * log rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using UnityEngine;

namespace DialoguerCore.Advanced
{
    /// <summary>
    /// Every member is static, and all per-file parser state lives in locals of
    /// GetAdvancedDialoguerData, so nothing is carried over between files or between calls.
    /// </summary>
    public static class AdvancedDialoguerDataManager
    {
        /// <summary>
        /// Marks a transition whose target is still a name, which ConsolidateTransitions replaces
        /// later. As the start value of endPhaseId, it also means no ##END phase has been read yet.
        /// </summary>
        private const int DefaultPhaseId = -1;
        /// <summary>
        /// Duration given to text, wait and choice phases when no #DUR token appears, when #DUR is
        /// the last token with no value after it, or when its value fails to parse.
        /// </summary>
        private const float DefaultDuration = 7f;
        /// <summary>
        /// Token separators for every Split in this class. With RemoveEmptyEntries, a run of spaces
        /// and tabs counts as one gap, so "##TEXT  intro\t#DUR 2" splits into "##TEXT", "intro",
        /// "#DUR" and "2".
        /// </summary>
        private static readonly string[] delimiters = new string[2] { " ", "\t" };

        /// <summary>
        /// Returns the dialogues parsed from the script folder and uses globalVariables to bind
        /// variable names to ids. Files with format errors are left out, so the list may be empty.
        /// A file starts with a "### Name" header, followed by phase blocks that each end at a
        /// blank line, a transition line or the end of the file.
        /// </summary>
        public static List<DialoguerDialogue> GetAdvancedDialoguerData(AdvancedDialoguerVariables globalVariables)
        {
            var dialogues = new List<DialoguerDialogue>();

            try
            {
                // The path is relative to the process's working directory, and only the folder's
                // top level is searched. A missing folder throws, and the catch below turns that
                // into a logged exception and an empty result.
                var files = Directory.GetFiles("Assets/DialoguerOutput/Resources/", "*.dlg");

                foreach (var file in files)
                {
                    // Encoding.Default is the platform's default encoding. This StreamReader
                    // overload also looks for a byte order mark, and a mark at the start of the
                    // file decides the encoding instead.
                    using (var streamReader = new StreamReader(file, Encoding.Default))
                    {
                        // Holds the id of the latest ##END phase read. It becomes the target for
                        // #END transitions and for names that cannot be resolved.
                        var endPhaseId = DefaultPhaseId;
                        // Set just before every break out of the phase loop. When it is true, the
                        // file's phases are discarded and only a warning is logged.
                        var formatError = false;
                        // Counts physical lines read, including skipped // comment lines. After
                        // each AdvanceLine call it holds the 1-based number of the returned line,
                        // which is the number shown in log messages.
                        var lineNumber = 0;
                        // Reads the header. A file with no lines, or only // comment lines,
                        // returns null here and is reported as empty. A blank first line returns
                        // an empty string, so it fails the header check instead.
                        var line = AdvanceLine(streamReader, ref lineNumber);
                        if (line != null)
                        {
                            var phases = new List<AbstractDialoguePhase>();
                            var dialogueName = string.Empty;
                            // The header needs at least two tokens, and the first must begin with
                            // ###. "### Intro" names the dialogue Intro, while "###Intro" is a
                            // single token and fails. Tokens after the name are not read.
                            var dialogueHeader = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                            if (dialogueHeader.Length > 1 && dialogueHeader[0].StartsWith("###", StringComparison.OrdinalIgnoreCase))
                            {
                                dialogueName = dialogueHeader[1];
                            }
                            else
                            {
                                // A bad header is only logged. formatError stays false, so the
                                // file is still parsed and its dialogue gets an empty name.
                                LogWrongDialogueFormat(file, lineNumber, line);
                            }

                            // Id of the next phase to be appended. Every phases.Add inside the
                            // loop is followed by phaseId++, so this value equals phases.Count
                            // there. That is why phaseId + 1 can stand for the phase after the
                            // current one.
                            var phaseId = 0;

                            // When nothing follows the header, this returns null. The phase loop
                            // is then skipped, and the file produces neither a dialogue nor a log
                            // message.
                            line = AdvanceLine(streamReader, ref lineNumber);
                            if (line != null)
                            {
                                // Each pass starts with line holding the first line not yet
                                // consumed. A phase block leaves line on the last line it used,
                                // usually its blank or transition line, and the shared advance at
                                // the end of the pass moves past it.
                                do
                                {
                                    if (!string.IsNullOrEmpty(line))
                                    {
                                        string[] command;
                                        // Per-phase values are reset on each pass. A phase whose
                                        // name stays empty can be reached only through numeric
                                        // ids, because ConsolidateTransitions matches non-empty
                                        // names only.
                                        var phaseName = string.Empty;
                                        var transition = string.Empty;
                                        // Stays DefaultPhaseId only when a named target is given;
                                        // every block below otherwise sets it to phaseId + 1.
                                        var nextPhaseId = DefaultPhaseId;

                                        //TEXT phase
                                        if (line.StartsWith("##TEXT", StringComparison.OrdinalIgnoreCase))
                                        {
                                            command = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                            // The prefix test above ignores case, but the first
                                            // token must then be exactly ##TEXT in any case.
                                            // "##TEXTS intro" therefore fails the whole file.
                                            if (string.Equals(command[0], "##TEXT", StringComparison.OrdinalIgnoreCase))
                                            {
                                                var duration = DefaultDuration;
                                                var text = string.Empty;
                                                // Stays empty unless a #P token marks the
                                                // protagonist as the speaker.
                                                var character = string.Empty;
                                                if (command.Length > 1)
                                                {
                                                    // Walks the header tokens after ##TEXT. #DUR takes
                                                    // the next token as the duration, a token starting
                                                    // with #P makes the speaker PROTAGONIST, the first
                                                    // other token becomes the phase name, and later
                                                    // tokens are reported. For example, "##TEXT intro #P
                                                    // #DUR 3" gives name intro, speaker PROTAGONIST and
                                                    // duration 3.
                                                    var c = 1;
                                                    do
                                                    {
                                                        var token = command[c];
                                                        if (token.Equals("#DUR", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            // Steps onto the value, and the c++ at the end of
                                                            // the pass then moves past it. A trailing #DUR with
                                                            // no value leaves the duration at its default.
                                                            c++;
                                                            if (c < command.Length)
                                                            {
                                                                var durationString = command[c];
                                                                // The value is read with the invariant culture, so
                                                                // "#DUR 3.5" is 3.5 on every machine. A value that
                                                                // fails to parse is logged, and the default is used.
                                                                if (!float.TryParse(durationString, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
                                                                {
                                                                    LogUnknownCommandOrLiteral(lineNumber, durationString, file, line);
                                                                    duration = DefaultDuration;
                                                                }
                                                            }

                                                        }
                                                        else if (token.StartsWith("#P", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            character = "PROTAGONIST";
                                                        }
                                                        else if (string.IsNullOrEmpty(phaseName))
                                                        {
                                                            phaseName = token;
                                                        }
                                                        else
                                                        {
                                                            // A second name-like token is reported, and the
                                                            // first name is kept.
                                                            LogUnknownCommandOrLiteral(lineNumber, token, file, line);
                                                        }
                                                        c++;
                                                    } while (c < command.Length);

                                                    // Runs only when the header has tokens after ##TEXT.
                                                    // A name that repeats an earlier phase's name,
                                                    // ignoring case, or that equals "#END" is dropped,
                                                    // so the phase is left unnamed.
                                                    phaseName = CheckPhaseName(file, lineNumber, phases, phaseName);
                                                }

                                                // Body lines follow the header directly. The body
                                                // ends at a blank line, at the end of the file, or
                                                // at a line beginning with #GOTO.
                                                line = AdvanceLine(streamReader, ref lineNumber);

                                                if (!string.IsNullOrEmpty(line) && !line.StartsWith("#GOTO"))
                                                {
                                                    do
                                                    {
                                                        // A line starting with # inside the body is kept as
                                                        // text but triggers a warning. A following phase
                                                        // header with no blank line before it therefore
                                                        // becomes part of this text.
                                                        if (line.StartsWith("#"))
                                                        {
                                                            LogUnknownCommandOrLiteral(lineNumber, string.Empty, file, line);
                                                        }
                                                        // Joins lines with Environment.NewLine and no
                                                        // leading separator, so "Hi" followed by "there"
                                                        // gives "Hi" + NewLine + "there".
                                                        text += string.IsNullOrEmpty(text) ? line : Environment.NewLine + line;
                                                        line = AdvanceLine(streamReader, ref lineNumber);

                                                    } while (!string.IsNullOrEmpty(line) && !line.StartsWith("#GOTO"));
                                                }

                                                // Empty text is only a warning, and the phase is
                                                // still added.
                                                if (string.IsNullOrEmpty(text))
                                                {
                                                    Debug.LogWarningFormat("Text phase with id {0} ending in line {1} in file {2} does not have any text.", phaseId, lineNumber, file);
                                                }

                                                // line is now the terminator. "#GOTO outro" yields
                                                // the name "outro" and a DefaultPhaseId id to be
                                                // resolved by name. A blank line or the end of the
                                                // file yields no name and a fall-through to phaseId
                                                // + 1.
                                                transition = ProcessTransitionCommand("#GOTO", file, lineNumber, line);
                                                nextPhaseId = string.IsNullOrEmpty(transition) ? phaseId + 1 : DefaultPhaseId;

                                                var transitionsList = new List<PhaseTransition>();
                                                transitionsList.Add(new PhaseTransition() { NextPhaseName = transition, NextPhaseId = nextPhaseId });

                                                var textPhase = new TextPhase(text, phaseName, true, character, transitionsList, duration, null);
                                                phases.Add(textPhase);
                                                phaseId++;
                                            }
                                            else
                                            {
                                                LogWrongDialogueFormat(file, lineNumber, line);
                                                formatError = true;
                                                break;
                                            }
                                        }
                                        //COND phase
                                        else if (line.StartsWith("##COND", StringComparison.OrdinalIgnoreCase))
                                        {
                                            // Set only once a ConditionalPhase is appended. Any
                                            // path that falls short leaves it false, and the check
                                            // after this block then fails the whole file.
                                            var phaseHasBeenAdded = false;

                                            command = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                            // As with ##TEXT, the first token must be exactly
                                            // ##COND in any case.
                                            if (string.Equals(command[0], "##COND", StringComparison.OrdinalIgnoreCase))
                                            {
                                                // The name comes only from the second header token,
                                                // and a third token is reported.
                                                phaseName = ProcessPhaseName(command, file, lineNumber, line, phases);
                                                var switchVariableName = string.Empty;
                                                // Shared by both forms: #IF adds one condition, and
                                                // #SWITCH adds one condition for each #CASE.
                                                var conditions = new List<Condition>();

                                                line = AdvanceLine(streamReader, ref lineNumber);
                                                string[] conditionParts;
                                                // The line right after the header selects the form.
                                                // Any line starting with #IF, in any case, takes
                                                // this branch.
                                                if (!string.IsNullOrEmpty(line) && line.StartsWith("#IF", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    conditionParts = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                                    if (conditionParts.Length >= 2)
                                                    {
                                                        // The tokens are the #IF command, the variable name
                                                        // and any operands. The operands are passed as an
                                                        // array, or as null when there are none. If
                                                        // GetCondition returns null, no phase is added.
                                                        Condition condition = AdvancedDialoguerHelper.GetCondition(conditionParts[0], conditionParts[1],
                                                            conditionParts.Length == 2 ? null : conditionParts.Skip(2).ToArray());

                                                        if (condition != null)
                                                        {
                                                            // Binds the variable name to its index in the global
                                                            // list of matching type. For an unknown name it logs
                                                            // an error and keeps the id GetCondition set.
                                                            CheckGlobalVariables(globalVariables, file, line, condition);

                                                            // Surplus-token check: a Boolean condition allows no
                                                            // token after the variable name, and a Float
                                                            // condition allows one. The last token on the line
                                                            // is reported, but the condition is kept.
                                                            if ((condition.VariableType == DialoguerEditor.VariableEditorTypes.Boolean && conditionParts.Length > 2) || 
                                                                (condition.VariableType == DialoguerEditor.VariableEditorTypes.Float && conditionParts.Length > 3))
                                                            {
                                                                LogUnknownCommandOrLiteral(lineNumber, conditionParts[conditionParts.Length - 1], file, line);
                                                            }

                                                            line = AdvanceLine(streamReader, ref lineNumber);
                                                            var transitionsList = new List<PhaseTransition>();

                                                            // A #THEN line must follow directly, and its prefix
                                                            // test is case-sensitive. Without it no phase is
                                                            // added, and the file fails.
                                                            if (!string.IsNullOrEmpty(line) && line.StartsWith("#THEN"))
                                                            {
                                                                // The #THEN target becomes transition 0 and the
                                                                // #ELSE target becomes transition 1. A branch
                                                                // without a name falls through to phaseId + 1.
                                                                transition = ProcessTransitionCommand("#THEN", file, lineNumber, line);
                                                                nextPhaseId = string.IsNullOrEmpty(transition) ? phaseId + 1 : DefaultPhaseId;
                                                                transitionsList.Add(new PhaseTransition() { NextPhaseId = nextPhaseId, NextPhaseName = transition });

                                                                line = AdvanceLine(streamReader, ref lineNumber);
                                                                // Reset so that a missing #ELSE line gives an empty
                                                                // name instead of reusing the #THEN target.
                                                                transition = string.Empty;
                                                                if (!string.IsNullOrEmpty(line))
                                                                {
                                                                    // Only a blank line or the end of the file may stand
                                                                    // in for #ELSE. Any other line is logged but does
                                                                    // not fail the file, and the else branch then falls
                                                                    // through.
                                                                    if (line.StartsWith("#ELSE"))
                                                                    {
                                                                        transition = ProcessTransitionCommand("#ELSE", file, lineNumber, line);
                                                                    }
                                                                    else
                                                                    {
                                                                        LogWrongDialogueFormat(file, lineNumber, line);
                                                                    }
                                                                }

                                                                // Example with phaseId 4: "#THEN yes" and no #ELSE
                                                                // give the transitions (name yes, id -1) and (no
                                                                // name, id 5).
                                                                nextPhaseId = string.IsNullOrEmpty(transition) ? phaseId + 1 : DefaultPhaseId;
                                                                transitionsList.Add(new PhaseTransition() { NextPhaseId = nextPhaseId, NextPhaseName = transition });

                                                                conditions.Add(condition);

                                                                var conditionalPhase = new ConditionalPhase(phaseName, conditions, transitionsList);
                                                                phases.Add(conditionalPhase);
                                                                phaseHasBeenAdded = true;
                                                                phaseId++;
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (!string.IsNullOrEmpty(line) && line.StartsWith("#SWITCH", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    var variableType = DialoguerEditor.VariableEditorTypes.None;
                                                    conditionParts = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

                                                    if (conditionParts.Length >= 2)
                                                    {
                                                        // Only #SWITCHNUM, giving a Float variable, and
                                                        // #SWITCHSTRING, giving a String variable, are
                                                        // accepted. Any other command starting with #SWITCH
                                                        // leaves variableType at None and the phase unadded.
                                                        if (string.Equals(conditionParts[0], "#SWITCHNUM", StringComparison.OrdinalIgnoreCase) ||
                                                            string.Equals(conditionParts[0], "#SWITCHSTRING", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            switchVariableName = conditionParts[1];
                                                            // The switch variable name must match
                                                            // Constants.RegexVariable before any case is read.
                                                            // Otherwise no phase is added and the file fails.
                                                            if (Constants.RegexVariable.IsMatch(switchVariableName))
                                                            {
                                                                if (string.Equals(conditionParts[0], "#SWITCHNUM", StringComparison.OrdinalIgnoreCase))
                                                                {
                                                                    variableType = DialoguerEditor.VariableEditorTypes.Float;
                                                                }
                                                                else
                                                                {
                                                                    variableType = DialoguerEditor.VariableEditorTypes.String;
                                                                }

                                                                if (conditionParts.Length > 2)
                                                                {
                                                                    // Only the command and the variable are read, and a
                                                                    // third token is reported.
                                                                    LogUnknownCommandOrLiteral(lineNumber, conditionParts[2], file, line);
                                                                }

                                                                line = AdvanceLine(streamReader, ref lineNumber);
                                                                var transitionsList = new List<PhaseTransition>();

                                                                // Set when a case line is malformed or a numeric
                                                                // case value does not parse. It stops the case loop
                                                                // and leaves the phase unadded.
                                                                var wrongFormat = false;
                                                                // At least one #CASE line must follow the #SWITCH
                                                                // line, and this first prefix test is
                                                                // case-sensitive.
                                                                if (!string.IsNullOrEmpty(line) && line.StartsWith("#CASE"))
                                                                {
                                                                    do
                                                                    {
                                                                        var floatValue = 0f;
                                                                        var stringValue = string.Empty;
                                                                        var lineData = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                                                        // The first token must be exactly "#CASE" in upper
                                                                        // case and must have a value after it. "#case 1" or
                                                                        // a bare "#CASE" ends the loop as a format error.
                                                                        if (string.Equals(lineData[0], "#CASE") && lineData.Length >= 2)
                                                                        {
                                                                            if (variableType == DialoguerEditor.VariableEditorTypes.Float)
                                                                            {
                                                                                // Numeric cases use the invariant culture, so "#CASE
                                                                                // 2.5" is 2.5 on every machine. A value that does
                                                                                // not parse fails the phase.
                                                                                if (!float.TryParse(lineData[1], NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
                                                                                {
                                                                                    wrongFormat = true;
                                                                                    break;
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // String cases join every token after #CASE with
                                                                                // single spaces, so "#CASE  good\tmorning" is
                                                                                // compared against "good morning".
                                                                                stringValue = string.Join(" ", lineData.Skip(1).ToArray());
                                                                            }

                                                                            // Each case becomes an Equals condition on the
                                                                            // switch variable, with IsCaseSensitive false. The
                                                                            // id starts at -1 until CheckGlobalVariables finds
                                                                            // the variable. Of the two value fields, the one not
                                                                            // used by the type stays at 0 or empty.
                                                                            var switchCondition = new Condition
                                                                            {
                                                                                ConditionalFloatValue = floatValue,
                                                                                ConditionalValue = stringValue,
                                                                                Equation = DialoguerEditor.VariableEditorGetEquation.Equals,
                                                                                IsCaseSensitive = false,
                                                                                VariableId = -1,
                                                                                VariableName = switchVariableName,
                                                                                VariableType = variableType
                                                                            };

                                                                            CheckGlobalVariables(globalVariables, file, line, switchCondition);

                                                                            conditions.Add(switchCondition);

                                                                            line = AdvanceLine(streamReader, ref lineNumber);
                                                                            transition = string.Empty;
                                                                            // An optional #GOTO line after each case names its
                                                                            // target. Without one, the case falls through to
                                                                            // phaseId + 1, and line already holds the next case
                                                                            // or the terminator.
                                                                            if (!string.IsNullOrEmpty(line) && line.StartsWith("#GOTO"))
                                                                            {
                                                                                transition = ProcessTransitionCommand("#GOTO", file, lineNumber, line);
                                                                                line = AdvanceLine(streamReader, ref lineNumber);
                                                                            }
                                                                            nextPhaseId = string.IsNullOrEmpty(transition) ? phaseId + 1 : DefaultPhaseId;
                                                                            // Transitions are added in case order, so transition
                                                                            // i belongs to condition i.
                                                                            transitionsList.Add(new PhaseTransition() { NextPhaseId = nextPhaseId, NextPhaseName = transition });
                                                                        }
                                                                        else
                                                                        {
                                                                            wrongFormat = true;
                                                                            break;
                                                                        }
                                                                    } while (!string.IsNullOrEmpty(line) && line.StartsWith("#CASE", StringComparison.OrdinalIgnoreCase));

                                                                    // When wrongFormat is set, nothing is added, and the
                                                                    // check after this block fails the file.
                                                                    if (!wrongFormat)
                                                                    {
                                                                        // After the last case, only a blank line, the end of
                                                                        // the file or an #ELSE line is accepted. Any other
                                                                        // line leaves the phase unadded.
                                                                        if (string.IsNullOrEmpty(line) || line.StartsWith("#ELSE", StringComparison.OrdinalIgnoreCase))
                                                                        {
                                                                            transition = string.Empty;
                                                                            if (!string.IsNullOrEmpty(line))
                                                                            {
                                                                                transition = ProcessTransitionCommand("#ELSE", file, lineNumber, line);
                                                                            }
                                                                            // The default transition goes last, so there is
                                                                            // always one more transition than conditions. For
                                                                            // example, two cases and "#ELSE other" give
                                                                            // conditions c0 and c1 and transitions t0, t1 and
                                                                            // then other.
                                                                            nextPhaseId = string.IsNullOrEmpty(transition) ? phaseId + 1 : DefaultPhaseId;
                                                                            transitionsList.Add(new PhaseTransition() { NextPhaseId = nextPhaseId, NextPhaseName = transition });

                                                                            var conditionalPhase = new ConditionalPhase(phaseName, conditions, transitionsList);
                                                                            phases.Add(conditionalPhase);
                                                                            phaseHasBeenAdded = true;
                                                                            phaseId++;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            if (!phaseHasBeenAdded)
                                            {
                                                LogWrongDialogueFormat(file, lineNumber, line);
                                                formatError = true;
                                                // This break leaves the whole phase loop, not just
                                                // this block, so no further lines of the file are
                                                // read.
                                                break;
                                            }
                                        }
                                        //WAIT phase
                                        else if (line.StartsWith("##WAIT"))
                                        {
                                            // The prefix test above is case-sensitive, unlike
                                            // those for ##TEXT, ##COND and ##END. A line such as
                                            // "##wait" reaches the final branch and fails the
                                            // file.
                                            command = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                            if (string.Equals(command[0], "##WAIT", StringComparison.OrdinalIgnoreCase))
                                            {
                                                var duration = DefaultDuration;
                                                if (command.Length > 1)
                                                {
                                                    // Same token walk as ##TEXT but without the #P
                                                    // speaker option: #DUR with its value, then one
                                                    // name, with any extra tokens reported.
                                                    var c = 1;
                                                    do
                                                    {
                                                        var token = command[c];
                                                        if (token.Equals("#DUR", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            c++;
                                                            if (c < command.Length)
                                                            {
                                                                var durationString = command[c];
                                                                if (!float.TryParse(durationString, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
                                                                {
                                                                    LogUnknownCommandOrLiteral(lineNumber, durationString, file, line);
                                                                    duration = DefaultDuration;
                                                                }
                                                            }
                                                        }
                                                        else if (string.IsNullOrEmpty(phaseName))
                                                        {
                                                            phaseName = token;
                                                        }
                                                        else
                                                        {
                                                            LogUnknownCommandOrLiteral(lineNumber, token, file, line);
                                                        }
                                                        c++;
                                                    } while (c < command.Length);

                                                    phaseName = CheckPhaseName(file, lineNumber, phases, phaseName);
                                                }

                                                // The single line after the header is read as the
                                                // transition line, which may be "#GOTO name", blank,
                                                // or the end of the file. Anything else is logged,
                                                // and the phase falls through.
                                                line = AdvanceLine(streamReader, ref lineNumber);

                                                var transitionsList = new List<PhaseTransition>();

                                                transition = ProcessTransitionCommand("#GOTO", file, lineNumber, line);
                                                nextPhaseId = string.IsNullOrEmpty(transition) ? phaseId + 1 : DefaultPhaseId;
                                                transitionsList.Add(new PhaseTransition() { NextPhaseId = nextPhaseId, NextPhaseName = transition });

                                                var waitPhase = new WaitPhase(phaseName, duration, transitionsList);
                                                phases.Add(waitPhase);
                                                phaseId++;
                                            }
                                            else
                                            {
                                                LogWrongDialogueFormat(file, lineNumber, line);
                                                formatError = true;
                                                break;
                                            }
                                        }
                                        //PROTAGONIST phase
                                        else if (line.StartsWith("##PROTAGONIST"))
                                        {
                                            // The prefix test above is case-sensitive. wrongFormat
                                            // is set by a malformed choice block and fails the
                                            // whole file after the choice loop.
                                            var wrongFormat = false;

                                            command = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                            if (string.Equals(command[0], "##PROTAGONIST", StringComparison.OrdinalIgnoreCase))
                                            {
                                                // The name comes from the header and belongs to the
                                                // menu phase in the choice form, or to the single
                                                // text phase in the #TEXT form.
                                                phaseName = ProcessPhaseName(command, file, lineNumber, line, phases);
                                                // A choice's index in this list becomes its
                                                // TransitionId and decides which menu transition
                                                // leads to it.
                                                var choicesList = new List<DialogueChoice>();

                                                line = AdvanceLine(streamReader, ref lineNumber);
                                                // The next line selects between a choice menu
                                                // (#CHOICE) and a single protagonist line (#TEXT).
                                                // Any other line fails the file.
                                                if (!string.IsNullOrEmpty(line) && line.StartsWith("#CHOICE"))
                                                {
                                                    // Each pass reads one choice block in this order:
                                                    // the #CHOICE header, the choice text lines, an
                                                    // optional #IF, an optional #TEXT with the spoken
                                                    // text, and an optional #GOTO. A #CHOICE line after
                                                    // that starts the next pass.
                                                    do
                                                    {
                                                        var lineData = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                                        // Exact, case-sensitive match. A line such as
                                                        // "#CHOICES" fails the file.
                                                        if (string.Equals(lineData[0], "#CHOICE"))
                                                        {
                                                            var duration = DefaultDuration;
                                                            var choiceText = string.Empty;
                                                            var choiceName = string.Empty;
                                                            var dialogueText = string.Empty;
                                                            Condition condition = null;
                                                            if (lineData.Length > 1)
                                                            {
                                                                // The first token other than #DUR becomes the choice
                                                                // name, #DUR takes the next token as the duration,
                                                                // and any further tokens are reported.
                                                                var c = 1;
                                                                do
                                                                {
                                                                    var token = lineData[c];
                                                                    if (token.Equals("#DUR", StringComparison.OrdinalIgnoreCase))
                                                                    {
                                                                        c++;
                                                                        if (c < lineData.Length)
                                                                        {
                                                                            var durationString = lineData[c];
                                                                            if (!float.TryParse(durationString, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
                                                                            {
                                                                                LogUnknownCommandOrLiteral(lineNumber, durationString, file, line);
                                                                                duration = DefaultDuration;
                                                                            }
                                                                        }
                                                                    }
                                                                    else if (string.IsNullOrEmpty(choiceName))
                                                                    {
                                                                        choiceName = token;
                                                                    }
                                                                    else
                                                                    {
                                                                        LogUnknownCommandOrLiteral(lineNumber, token, file, line);
                                                                    }
                                                                    c++;
                                                                } while (c < lineData.Length);
                                                            }

                                                            line = AdvanceLine(streamReader, ref lineNumber);

                                                            // The choice text ends at a blank line, at the end
                                                            // of the file, or at a line starting with #GOTO,
                                                            // #IF, #TEXT or #CHOICE.
                                                            if (!string.IsNullOrEmpty(line) && !line.StartsWith("#GOTO") &&
                                                                !line.StartsWith("#IF", StringComparison.OrdinalIgnoreCase) &&
                                                                !line.StartsWith("#TEXT", StringComparison.OrdinalIgnoreCase) &&
                                                                !line.StartsWith("#CHOICE", StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                do
                                                                {
                                                                    // As in text phases, a line starting with # is kept
                                                                    // as text and triggers a warning.
                                                                    if (line.StartsWith("#"))
                                                                    {
                                                                        LogUnknownCommandOrLiteral(lineNumber, string.Empty, file, line);
                                                                    }
                                                                    choiceText += string.IsNullOrEmpty(choiceText) ? line : Environment.NewLine + line;
                                                                    line = AdvanceLine(streamReader, ref lineNumber);

                                                                } while (!string.IsNullOrEmpty(line) && !line.StartsWith("#GOTO") &&
                                                                    !line.StartsWith("#IF", StringComparison.OrdinalIgnoreCase) &&
                                                                    !line.StartsWith("#TEXT", StringComparison.OrdinalIgnoreCase) &&
                                                                    !line.StartsWith("#CHOICE", StringComparison.OrdinalIgnoreCase));
                                                            }

                                                            // A choice with no text is a format error for the
                                                            // whole file.
                                                            if (!string.IsNullOrEmpty(choiceText))
                                                            {
                                                                // #IF is recognized only right after the choice
                                                                // text. A condition that cannot be built is logged,
                                                                // but the choice is still added without a condition.
                                                                if (!string.IsNullOrEmpty(line) && line.StartsWith("#IF", StringComparison.OrdinalIgnoreCase))
                                                                {
                                                                    var conditionData = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                                                    if (conditionData.Length >= 2)
                                                                    {
                                                                        condition = AdvancedDialoguerHelper.GetCondition(conditionData[0], conditionData[1],
                                                                            conditionData.Length == 2 ? null : conditionData.Skip(2).ToArray());

                                                                        if (condition != null)
                                                                        {
                                                                            CheckGlobalVariables(globalVariables, file, line, condition);

                                                                            // Same surplus-token rule as for ##COND: a Boolean
                                                                            // condition takes nothing after the variable, and a
                                                                            // Float condition takes one token.
                                                                            if ((condition.VariableType == DialoguerEditor.VariableEditorTypes.Boolean && conditionData.Length > 2) || 
                                                                                (condition.VariableType == DialoguerEditor.VariableEditorTypes.Float && conditionData.Length > 3))
                                                                            {
                                                                                LogUnknownCommandOrLiteral(lineNumber, conditionData[conditionData.Length - 1], file, line);
                                                                            }
                                                                        }
                                                                    }

                                                                    if (condition == null)
                                                                    {
                                                                        LogWrongDialogueFormat(file, lineNumber, line);
                                                                    }

                                                                    // Consumes the #IF line whether or not the condition
                                                                    // was built.
                                                                    line = AdvanceLine(streamReader, ref lineNumber);
                                                                }

                                                                // #TEXT gives the line the protagonist speaks after
                                                                // picking this choice. Text on the #TEXT line itself
                                                                // counts, so "#TEXT Fine, thanks" gives "Fine,
                                                                // thanks".
                                                                if (!string.IsNullOrEmpty(line) && line.StartsWith("#TEXT", StringComparison.OrdinalIgnoreCase))
                                                                {
                                                                    if (!string.Equals(line, "#TEXT"))
                                                                    {
                                                                        dialogueText += line.Substring("#TEXT".Length).Trim();
                                                                        // Inline text that still starts with # after
                                                                        // trimming is kept but reported.
                                                                        if (dialogueText.StartsWith("#"))
                                                                        {
                                                                            LogUnknownCommandOrLiteral(lineNumber, dialogueText, file, line);
                                                                        }
                                                                    }

                                                                    line = AdvanceLine(streamReader, ref lineNumber);
                                                                    // Continuation lines of the spoken text end at a
                                                                    // blank line, at the end of the file, or at a #GOTO
                                                                    // or #CHOICE line.
                                                                    if (!string.IsNullOrEmpty(line) && !line.StartsWith("#GOTO") &&
                                                                        !line.StartsWith("#CHOICE", StringComparison.OrdinalIgnoreCase))
                                                                    {
                                                                        do
                                                                        {
                                                                            if (line.StartsWith("#"))
                                                                            {
                                                                                LogUnknownCommandOrLiteral(lineNumber, string.Empty, file, line);
                                                                            }
                                                                            dialogueText += string.IsNullOrEmpty(dialogueText) ? line : Environment.NewLine + line;
                                                                            line = AdvanceLine(streamReader, ref lineNumber);

                                                                        } while (!string.IsNullOrEmpty(line) && !line.StartsWith("#GOTO") &&
                                                                            !line.StartsWith("#CHOICE", StringComparison.OrdinalIgnoreCase));
                                                                    }
                                                                }

                                                                var gotoPhase = string.Empty;
                                                                // An optional #GOTO names the phase that follows
                                                                // this choice. Without one, the choice phase rejoins
                                                                // after the menu group.
                                                                if (!string.IsNullOrEmpty(line) && line.StartsWith("#GOTO"))
                                                                {
                                                                    gotoPhase = ProcessTransitionCommand("#GOTO", file, lineNumber, line);
                                                                    line = AdvanceLine(streamReader, ref lineNumber);
                                                                }

                                                                // After a choice, only another #CHOICE, a blank line
                                                                // or the end of the file is expected. Anything else
                                                                // is logged and ends the menu.
                                                                if (!string.IsNullOrEmpty(line) && !line.StartsWith("#CHOICE"))
                                                                {
                                                                    LogWrongDialogueFormat(file, lineNumber, line);
                                                                }

                                                                // DialogueText falls back to the choice text, so
                                                                // without #TEXT the protagonist repeats the option
                                                                // as it was shown. TransitionId is the choice's
                                                                // position, which matches the menu transition built
                                                                // for it below.
                                                                var newChoice = new DialogueChoice()
                                                                    {
                                                                        ChoiceName = choiceName,
                                                                        Duration = duration,
                                                                        ChoiceText = choiceText,
                                                                        DialogueText = string.IsNullOrEmpty(dialogueText) ? choiceText : dialogueText,
                                                                        Condition = condition,
                                                                        TransitionId = choicesList.Count,
                                                                        NextPhaseName = gotoPhase
                                                                    };
                                                                choicesList.Add(newChoice);
                                                            }
                                                            else
                                                            {
                                                                wrongFormat = true;
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            wrongFormat = true;
                                                            break;
                                                        }
                                                    } while (!string.IsNullOrEmpty(line) && line.StartsWith("#CHOICE"));

                                                    if (wrongFormat)
                                                    {
                                                        LogWrongDialogueFormat(file, lineNumber, line);
                                                        formatError = true;
                                                        break;
                                                    }

                                                    // Menu transition f-1 points to phaseId + f, which
                                                    // is the choice phase appended for choice f-1 right
                                                    // after the menu. For example, a menu at id 4 with
                                                    // three choices gets transitions 5, 6 and 7.
                                                    var choiceTransitions = new List<PhaseTransition>();
                                                    for (var f = 1; f <= choicesList.Count; f++)
                                                    {
                                                        choiceTransitions.Add(new PhaseTransition { NextPhaseId = phaseId + f });
                                                    }

                                                    // The menu phase carries the choice list, empty
                                                    // text, no speaker and a duration of 0. Its choice
                                                    // transitions come from the loop above.
                                                    var textPhase = new TextPhase(string.Empty, phaseName, true, string.Empty, choiceTransitions, 0f, choicesList);
                                                    phases.Add(textPhase);
                                                    phaseId++;

                                                    // Id of the first phase after the menu and its
                                                    // choice phases. With the menu at 4 and three
                                                    // choices, phaseId is now 5, so this is 8.
                                                    var newPhaseId = phaseId + choicesList.Count;
                                                    foreach (DialogueChoice choice in choicesList)
                                                    {
                                                        var transitionList = new List<PhaseTransition>();
                                                        // A choice without #GOTO continues at newPhaseId, so
                                                        // every unnamed branch rejoins after the group. A
                                                        // named target waits for ConsolidateTransitions.
                                                        nextPhaseId = string.IsNullOrEmpty(choice.NextPhaseName) ? newPhaseId : DefaultPhaseId;
                                                        transitionList.Add(new PhaseTransition() { NextPhaseName = choice.NextPhaseName, NextPhaseId = nextPhaseId });

                                                        // Each choice becomes a PROTAGONIST text phase named
                                                        // by its choice name, so a #GOTO elsewhere can
                                                        // target it by that name.
                                                        var choicePhase = new TextPhase(choice.DialogueText, choice.ChoiceName, true, "PROTAGONIST", transitionList, choice.Duration, null);
                                                        phases.Add(choicePhase);
                                                        phaseId++;
                                                    }
                                                }
                                                //PROTAGONIST TEXT phase
                                                else if (!string.IsNullOrEmpty(line) && line.StartsWith("#TEXT"))
                                                {
                                                    var lineData = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                                    // Exact, case-sensitive match for the #TEXT form of
                                                    // a protagonist phase.
                                                    if (string.Equals(lineData[0], "#TEXT"))
                                                    {
                                                        var duration = DefaultDuration;
                                                        var text = string.Empty;
                                                        // Only #DUR and its value are read from this line.
                                                        // Every other token, including one meant as a name,
                                                        // is reported, because this phase's name comes from
                                                        // the ##PROTAGONIST header.
                                                        if (lineData.Length > 1)
                                                        {
                                                            var c = 1;
                                                            do
                                                            {
                                                                var token = lineData[c];
                                                                if (token.Equals("#DUR", StringComparison.OrdinalIgnoreCase))
                                                                {
                                                                    c++;
                                                                    if (c < lineData.Length)
                                                                    {
                                                                        var durationString = lineData[c];
                                                                        if (!float.TryParse(durationString, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
                                                                        {
                                                                            LogUnknownCommandOrLiteral(lineNumber, durationString, file, line);
                                                                            duration = DefaultDuration;
                                                                        }
                                                                        // This increment sits inside the value check because
                                                                        // the #DUR branch must step over both tokens. A
                                                                        // trailing #DUR just ends the walk.
                                                                        c++;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    LogUnknownCommandOrLiteral(lineNumber, token, file, line);
                                                                    c++;
                                                                }
                                                            } while (c < lineData.Length);
                                                        }

                                                        line = AdvanceLine(streamReader, ref lineNumber);

                                                        // Body lines end at a blank line, at the end of the
                                                        // file, or at a #GOTO line, the same as for ##TEXT.
                                                        if (!string.IsNullOrEmpty(line) && !line.StartsWith("#GOTO"))
                                                        {
                                                            do
                                                            {
                                                                if (line.StartsWith("#"))
                                                                {
                                                                    LogUnknownCommandOrLiteral(lineNumber, string.Empty, file, line);
                                                                }
                                                                text += string.IsNullOrEmpty(text) ? line : (Environment.NewLine + line);
                                                                line = AdvanceLine(streamReader, ref lineNumber);

                                                            } while (!string.IsNullOrEmpty(line) && !line.StartsWith("#GOTO"));
                                                        }

                                                        if (string.IsNullOrEmpty(text))
                                                        {
                                                            Debug.LogWarningFormat("Protagonist text phase with id {0} ending in line {1} in file {2} does not have any text.", phaseId, lineNumber, file);
                                                        }

                                                        // line is the terminator. A #GOTO gives a named
                                                        // target, and a blank line or the end of the file
                                                        // falls through to phaseId + 1.
                                                        transition = ProcessTransitionCommand("#GOTO", file, lineNumber, line);
                                                        nextPhaseId = string.IsNullOrEmpty(transition) ? phaseId + 1 : DefaultPhaseId;

                                                        var transitionsList = new List<PhaseTransition>();
                                                        transitionsList.Add(new PhaseTransition() { NextPhaseName = transition, NextPhaseId = nextPhaseId });

                                                        // The speaker is fixed to PROTAGONIST for this form.
                                                        var textPhase = new TextPhase(text, phaseName, true, "PROTAGONIST", transitionsList, duration, null);
                                                        phases.Add(textPhase);
                                                        phaseId++;
                                                    }
                                                }
                                                else
                                                {
                                                    // ##PROTAGONIST followed by neither #CHOICE nor
                                                    // #TEXT fails the file.
                                                    LogWrongDialogueFormat(file, lineNumber, line);
                                                    formatError = true;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                LogWrongDialogueFormat(file, lineNumber, line);
                                                formatError = true;
                                                break;
                                            }
                                        }
                                        //ASSIGN phase
                                        else if (line.StartsWith("##ASSIGN"))
                                        {
                                            var phaseHasBeenAdded = false;

                                            // The prefix test above is case-sensitive, and the
                                            // first token must then be ##ASSIGN in any case.
                                            command = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                            if (string.Equals(command[0], "##ASSIGN", StringComparison.OrdinalIgnoreCase))
                                            {
                                                // Filled from a #SET found either on the header line
                                                // or on the next line. The header form is used when
                                                // it parses.
                                                Assignment assignment = null;

                                                if (command.Length > 1)
                                                {
                                                    // Tokens before #SET supply the phase name (the
                                                    // first one) or are reported. A token starting with
                                                    // #SET hands itself and the rest of the line to
                                                    // GetAssignment. For example, "##ASSIGN give #SET
                                                    // gold 5" names the phase give and passes "#SET",
                                                    // "gold" and ["5"].
                                                    var c = 1;
                                                    do
                                                    {
                                                        if (command[c].StartsWith("#SET", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            if (c + 1 < command.Length)
                                                            {
                                                                assignment = AdvancedDialoguerHelper.GetAssignment(command[c], command[c + 1],
                                                                    c + 2 >= command.Length ? null : command.Skip(c + 2).ToArray());
                                                                if (assignment != null)
                                                                {
                                                                    // A Boolean assignment allows no token after the
                                                                    // variable name, and a Float assignment allows one.
                                                                    // The last token on the line is reported, but the
                                                                    // assignment is kept.
                                                                    if ((assignment.VariableType == DialoguerEditor.VariableEditorTypes.Boolean && command.Length > c + 2) || 
                                                                        (assignment.VariableType == DialoguerEditor.VariableEditorTypes.Float && command.Length > c + 3))
                                                                    {
                                                                        LogUnknownCommandOrLiteral(lineNumber, command[command.Length - 1], file, line);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    LogWrongDialogueFormat(file, lineNumber, line);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A #SET with no variable token after it is logged.
                                                                // The next line is then tried as a #SET line.
                                                                LogWrongDialogueFormat(file, lineNumber, line);
                                                            }
                                                            // Scanning stops at the first #SET whatever the
                                                            // outcome, so tokens after it are never read as a
                                                            // name.
                                                            break;
                                                        }

                                                        if (string.IsNullOrEmpty(phaseName))
                                                        {
                                                            phaseName = command[c];
                                                        }
                                                        else
                                                        {
                                                            LogUnknownCommandOrLiteral(lineNumber, command[c], file, line);
                                                        }
                                                        c++;
                                                    } while (c < command.Length);

                                                    // Drops a name that repeats an earlier phase's name,
                                                    // ignoring case, or that equals "#END".
                                                    phaseName = CheckPhaseName(file, lineNumber, phases, phaseName);
                                                }

                                                // When the header held no usable #SET, the next line
                                                // may hold one. A line that is not a #SET leaves
                                                // assignment null, and the file fails.
                                                if (assignment == null)
                                                {
                                                    line = AdvanceLine(streamReader, ref lineNumber);
                                                    if (!string.IsNullOrEmpty(line) && line.StartsWith("#SET", StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        var assignmentData = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                                        // Needs at least the command and the variable name.
                                                        // Any remaining tokens go to GetAssignment, or null
                                                        // when there are none.
                                                        if (assignmentData.Length >= 2)
                                                        {
                                                            assignment = AdvancedDialoguerHelper.GetAssignment(assignmentData[0], assignmentData[1],
                                                                assignmentData.Length == 2 ? null : assignmentData.Skip(2).ToArray());
                                                            if (assignment != null)
                                                            {
                                                                if ((assignment.VariableType == DialoguerEditor.VariableEditorTypes.Boolean && assignmentData.Length > 2) || 
                                                                    (assignment.VariableType == DialoguerEditor.VariableEditorTypes.Float && assignmentData.Length > 3))
                                                                {
                                                                    LogUnknownCommandOrLiteral(lineNumber, assignmentData[assignmentData.Length - 1], file, line);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                if (assignment != null)
                                                {
                                                    // In both forms line now sits on the line holding
                                                    // the #SET, so one more line is read as the
                                                    // transition line. That new line is also the text
                                                    // CheckGlobalVariables puts in its error message.
                                                    line = AdvanceLine(streamReader, ref lineNumber);
                                                    CheckGlobalVariables(globalVariables, file, line, assignment);

                                                    var transitionsList = new List<PhaseTransition>();
                                                    transition = ProcessTransitionCommand("#GOTO", file, lineNumber, line);
                                                    nextPhaseId = string.IsNullOrEmpty(transition) ? phaseId + 1 : DefaultPhaseId;
                                                    transitionsList.Add(new PhaseTransition() { NextPhaseId = nextPhaseId, NextPhaseName = transition });

                                                    var setVariablePhase = new SetVariablePhase(phaseName, assignment, transitionsList);
                                                    phases.Add(setVariablePhase);
                                                    phaseId++;
                                                    phaseHasBeenAdded = true;
                                                }
                                            }

                                            // Reached with the flag false when no assignment could
                                            // be built from either form.
                                            if (!phaseHasBeenAdded)
                                            {
                                                LogWrongDialogueFormat(file, lineNumber, line);
                                                formatError = true;
                                                break;
                                            }
                                        }
                                        //MESSAGE phase
                                        else if (line.StartsWith("##MESSAGE"))
                                        {
                                            var phaseHasBeenAdded = false;

                                            // The prefix test above is case-sensitive, and the
                                            // first token must then be ##MESSAGE in any case.
                                            command = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                            if (string.Equals(command[0], "##MESSAGE", StringComparison.OrdinalIgnoreCase))
                                            {
                                                // The name comes only from the second header token,
                                                // and a third token is reported.
                                                phaseName = ProcessPhaseName(command, file, lineNumber, line, phases);
                                                var methodName = string.Empty;
                                                var messageValue = string.Empty;

                                                line = AdvanceLine(streamReader, ref lineNumber);
                                                // #SEND must be on the next line. "#SEND Open door"
                                                // gives the method name Open and the value "door".
                                                // The value is a single token, and a fourth token is
                                                // reported.
                                                if (!string.IsNullOrEmpty(line) && line.StartsWith("#SEND", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    var messageData = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                                    if (string.Equals(messageData[0], "#SEND", StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        // A bare #SEND still adds the phase, with an empty
                                                        // method name and an empty value.
                                                        if (messageData.Length >= 2)
                                                        {
                                                            methodName = messageData[1];
                                                            if (messageData.Length > 2)
                                                            {
                                                                messageValue = messageData[2];
                                                                if (messageData.Length > 3)
                                                                {
                                                                    LogUnknownCommandOrLiteral(lineNumber, messageData[3], file, line);
                                                                }
                                                            }
                                                        }

                                                        // The line after #SEND is read as the transition
                                                        // line: a #GOTO, a blank line, or the end of the
                                                        // file.
                                                        line = AdvanceLine(streamReader, ref lineNumber);

                                                        var transitionsList = new List<PhaseTransition>();

                                                        transition = ProcessTransitionCommand("#GOTO", file, lineNumber, line);
                                                        nextPhaseId = string.IsNullOrEmpty(transition) ? phaseId + 1 : DefaultPhaseId;
                                                        transitionsList.Add(new PhaseTransition() { NextPhaseId = nextPhaseId, NextPhaseName = transition });

                                                        var messagePhase = new SendMessagePhase(phaseName, methodName, messageValue, transitionsList);
                                                        phases.Add(messagePhase);
                                                        phaseId++;
                                                        phaseHasBeenAdded = true;
                                                    }
                                                }
                                            }

                                            if (!phaseHasBeenAdded)
                                            {
                                                LogWrongDialogueFormat(file, lineNumber, line);
                                                formatError = true;
                                                break;
                                            }
                                        }
                                        //END phase
                                        else if (line.StartsWith("##END", StringComparison.OrdinalIgnoreCase))
                                        {
                                            command = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                                            // The prefix test above ignores case, and the first
                                            // token must be exactly ##END in any case. A token
                                            // after it is reported and ignored.
                                            if (string.Equals(command[0], "##END", StringComparison.OrdinalIgnoreCase))
                                            {
                                                if (command.Length > 1)
                                                {

                                                    LogUnknownCommandOrLiteral(lineNumber, command[1], file, line);
                                                }

                                                var endPhase = new EndPhase();
                                                phases.Add(endPhase);
                                                // A later ##END replaces the earlier id, so #END
                                                // transitions target the last one, unless the step
                                                // after the loop appends another end phase.
                                                endPhaseId = phaseId;
                                                phaseId++;
                                            }
                                            else
                                            {
                                                LogWrongDialogueFormat(file, lineNumber, line);
                                                formatError = true;
                                                break;
                                            }
                                        }
                                        else if (!string.IsNullOrEmpty(line))
                                        {
                                            // Any other non-empty line, such as text with no phase
                                            // header or an unknown ## command, fails the file.
                                            LogWrongDialogueFormat(file, lineNumber, line);
                                            formatError = true;
                                            break;
                                        }

                                        // A phase block may have reached the end of the file. In
                                        // that case the read is skipped and the loop ends.
                                        if (line != null)
                                        {
                                            line = AdvanceLine(streamReader, ref lineNumber);
                                        }
                                    }
                                    else
                                    {
                                        // Blank lines between phases are skipped.
                                        line = AdvanceLine(streamReader, ref lineNumber);
                                    }
                                } while (line != null);

                                if (!formatError)
                                {
                                    // If the file had no ##END, or its last phase is not one, an
                                    // end phase is appended. The last phase's fall-through id,
                                    // phaseId + 1, is then the index of this appended phase. For
                                    // example, five phases with ids 0..4 fall through to 5, which is
                                    // the EndPhase added here.
                                    if (endPhaseId < 0 || !(phases[phases.Count - 1] is EndPhase))
                                    {
                                        phases.Add(new EndPhase());
                                        endPhaseId = phases.Count - 1;
                                    }

                                    // Runs only after every phase exists, because a #GOTO may name
                                    // a phase further down the file.
                                    ConsolidateTransitions(endPhaseId, phases, dialogueName, file);

                                    var dialogue = new DialoguerDialogue(dialogueName, 0, null, phases);
                                    dialogues.Add(dialogue);

                                    Debug.LogFormat("Dialogue {0} from the file {1} is successfully parsed and added to COLUMNAE. It has {2} phases.", dialogueName, file, phases.Count);
                                }
                                else
                                {
                                    Debug.LogWarningFormat("Format errors were found in dialogue file {0}. Dialogue will be skipped. Please check the log and fix the file.", file);
                                }
                            }
                        }
                        else
                        {
                            Debug.LogWarningFormat("Dialogue file {0} is empty and useless. Please check if you have a valid file.", file);
                        }

                        streamReader.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a missing folder or an unreadable file, ends the whole
                // scan. Dialogues added before it are still returned.
                Debug.LogException(e);
            }

            return dialogues;
        }

        /// <summary>
        /// Replaces name-based transitions with phase indexes in place. #END, in any case, maps to
        /// endPhaseId. Other names match phase names ignoring case, and the earliest matching phase
        /// wins. An unknown name is logged and sent to endPhaseId, while transitions without a name
        /// keep their numeric id.
        /// </summary>
        private static void ConsolidateTransitions(int endPhaseId, List<AbstractDialoguePhase> phases, string dialogueName, string file)
        {
            // Cache keyed by the lower-cased target name, so each name is searched only once.
            // Unknown names are cached too, with endPhaseId as their value.
            var phaseIdsByName = new Dictionary<string, int>();

            foreach (var phase in phases)
            {
                // Phases with no transition list are skipped.
                if (phase.phaseTransitions != null)
                {
                    foreach (var transition in phase.phaseTransitions)
                    {
                        if (!string.IsNullOrEmpty(transition.NextPhaseName))
                        {
                            if (string.Equals(transition.NextPhaseName, "#END", StringComparison.OrdinalIgnoreCase))
                            {
                                // Clearing the name leaves a numeric transition pointing at the
                                // end phase.
                                transition.NextPhaseName = string.Empty;
                                transition.NextPhaseId = endPhaseId;
                            }
                            else
                            {

                                var nextPhaseId = 0;
                                // ToLower uses the current culture for the cache key, while the
                                // search below compares ordinally and ignores case.
                                var nextPhaseName = transition.NextPhaseName.ToLower();
                                if (phaseIdsByName.ContainsKey(nextPhaseName))
                                {
                                    nextPhaseId = phaseIdsByName[nextPhaseName];
                                }
                                else
                                {
                                    // A cache miss triggers a linear search over all phases. When
                                    // several phases share a name, the first one in the list is
                                    // taken.
                                    var targetPhase = phases.FirstOrDefault(candidate => string.Equals(candidate.PhaseName, nextPhaseName, StringComparison.OrdinalIgnoreCase));
                                    if (targetPhase != null)
                                    {
                                        // The phase's position in the list is its id.
                                        nextPhaseId = phases.IndexOf(targetPhase);
                                        phaseIdsByName.Add(nextPhaseName, nextPhaseId);
                                    }
                                    else
                                    {
                                        Debug.LogErrorFormat("Phase with a name '{0}' does not exist in dialog {1} in file {2}. Current phase will be redirected to the END of dialogue instead.",
                                            transition.NextPhaseName, dialogueName, file);
                                        nextPhaseId = endPhaseId;
                                        // A later transition to the same unknown name takes the
                                        // cached end id from the branch above, with no further log
                                        // entry, and keeps its name.
                                        phaseIdsByName.Add(nextPhaseName, nextPhaseId);
                                        transition.NextPhaseName = string.Empty;
                                    }
                                }

                                // Example: "#GOTO outro" with outro at index 6 ends with
                                // NextPhaseId 6, and the name is kept.
                                transition.NextPhaseId = nextPhaseId;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the condition's variable by exact, case-sensitive name in the global list for
        /// its type and stores the found entry's index as VariableId. An unknown name is logged and
        /// leaves VariableId unchanged. Types other than Boolean, Float and String are not looked
        /// up.
        /// </summary>
        private static void CheckGlobalVariables(AdvancedDialoguerVariables globalVariables, string file, string line, Condition condition)
        {
            if (condition.VariableType == DialoguerEditor.VariableEditorTypes.Boolean)
            {
                // FirstOrDefault takes the first entry with that name.
                var variable = globalVariables.Booleans.FirstOrDefault(boo => boo.Name == condition.VariableName);
                if (variable == null)
                {
                    LogUnknownVariable(file, line, condition.VariableName, "Boolean");
                }
                else
                {
                    condition.VariableId = globalVariables.Booleans.IndexOf(variable);
                }
            }
            else if (condition.VariableType == DialoguerEditor.VariableEditorTypes.Float)
            {
                var variable = globalVariables.Floats.FirstOrDefault(flo => flo.Name == condition.VariableName);
                if (variable == null)
                {
                    LogUnknownVariable(file, line, condition.VariableName, "Float");
                }
                else
                {
                    condition.VariableId = globalVariables.Floats.IndexOf(variable);
                }
            }
            else if (condition.VariableType == DialoguerEditor.VariableEditorTypes.String)
            {
                var variable = globalVariables.Strings.FirstOrDefault(str => str.Name == condition.VariableName);
                if (variable == null)
                {
                    LogUnknownVariable(file, line, condition.VariableName, "String");
                }
                else
                {
                    condition.VariableId = globalVariables.Strings.IndexOf(variable);
                }
            }
        }

        /// <summary>
        /// Same lookup as the Condition overload, applied to an assignment's variable name and
        /// type. An unknown name is logged and leaves VariableId as GetAssignment set it.
        /// </summary>
        private static void CheckGlobalVariables(AdvancedDialoguerVariables globalVariables, string file, string line, Assignment assignment)
        {
            if (assignment.VariableType == DialoguerEditor.VariableEditorTypes.Boolean)
            {
                var variable = globalVariables.Booleans.FirstOrDefault(boo => boo.Name == assignment.VariableName);
                if (variable == null)
                {
                    LogUnknownVariable(file, line, assignment.VariableName, "Boolean");
                }
                else
                {
                    assignment.VariableId = globalVariables.Booleans.IndexOf(variable);
                }
            }
            else if (assignment.VariableType == DialoguerEditor.VariableEditorTypes.Float)
            {
                var variable = globalVariables.Floats.FirstOrDefault(flo => flo.Name == assignment.VariableName);
                if (variable == null)
                {
                    LogUnknownVariable(file, line, assignment.VariableName, "Float");
                }
                else
                {
                    assignment.VariableId = globalVariables.Floats.IndexOf(variable);
                }
            }
            else if (assignment.VariableType == DialoguerEditor.VariableEditorTypes.String)
            {
                var variable = globalVariables.Strings.FirstOrDefault(str => str.Name == assignment.VariableName);
                if (variable == null)
                {
                    LogUnknownVariable(file, line, assignment.VariableName, "String");
                }
                else
                {
                    assignment.VariableId = globalVariables.Strings.IndexOf(variable);
                }
            }
        }

        private static void LogUnknownVariable(string file, string line, string variableName, string variableType)
        {
            // Slot {3} is used twice, so the type both leads the message and names the global
            // list. The caller's line text fills slot {2}.
            Debug.LogErrorFormat("{3} variable {0} does not exist in GLOBAL {3} variables. File {1} in line {2}).", variableName, file, line, variableType);
        }


        /// <summary>
        /// Returns the name unchanged unless it repeats an earlier phase's name, ignoring case, or
        /// equals "#END". In those cases it logs a warning and returns an empty name. Only phases
        /// already appended are compared, so the first of two equal names keeps its name. Keeping
        /// "#END" out of phase names means a #GOTO #END always reaches the end phase.
        /// </summary>
        private static string CheckPhaseName(string file, int lineNumber, List<AbstractDialoguePhase> phases, string phaseName)
        {
            if (!string.IsNullOrEmpty(phaseName) && phases.Any(ph => string.Equals(ph.PhaseName, phaseName, StringComparison.OrdinalIgnoreCase)))
            {
                Debug.LogWarningFormat("Phase with name {0} found in line {1} in file {2} already exists. Phase name will be ignored.", phaseName, lineNumber, file);
                phaseName = string.Empty;
            }
            else if (string.Equals(phaseName, "#END", StringComparison.OrdinalIgnoreCase))
            {
                Debug.LogWarningFormat("Phase name {0} found in line {1} in file {2} is reserved for the ##END phase and will be ignored.", phaseName, lineNumber, file);
                phaseName = string.Empty;
            }
            return phaseName;
        }

        /// <summary>
        /// Takes the name from the second token of a header whose first token is the command,
        /// reports a third token and checks the name. A header with only the command gives an empty
        /// name, and no check is made.
        /// </summary>
        private static string ProcessPhaseName(string[] phaseHeader, string file, int lineNumber, string line, List<AbstractDialoguePhase> phases)
        {
            var phaseName = string.Empty;
            if (phaseHeader.Length > 1)
            {
                phaseName = phaseHeader[1];
                if (phaseHeader.Length > 2)
                {
                    LogUnknownCommandOrLiteral(lineNumber, phaseHeader[2], file, line);
                }
                phaseName = CheckPhaseName(file, lineNumber, phases, phaseName);
            }
            return phaseName;
        }

        /// <summary>
        /// Extracts the target name from a transition line: "#GOTO outro extra" returns "outro" and
        /// reports "extra". A null or empty line, a bare command, or a line whose first token
        /// differs from command, compared ignoring case, returns an empty string, and the last case
        /// is also logged. Callers treat the empty string as a fall-through.
        /// </summary>
        private static string ProcessTransitionCommand(string command, string file, int lineNumber, string line)
        {
            var transitionName = string.Empty;
            if (!string.IsNullOrEmpty(line))
            {
                var transition = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                if (string.Equals(transition[0], command, StringComparison.OrdinalIgnoreCase))
                {
                    if (transition.Length > 1)
                    {
                        transitionName = transition[1];
                        if (transition.Length > 2)
                        {
                            LogUnknownCommandOrLiteral(lineNumber, transition[2], file, line);
                        }
                    }
                }
                else
                {
                    LogWrongDialogueFormat(file, lineNumber, line);
                }
            }
            return transitionName;
        }

        /// <summary>
        /// Returns the next line trimmed, skipping lines that start with // after trimming. Blank
        /// lines come back as empty strings because callers use them as phase separators, and the
        /// end of the file returns null. lineNumber rises by one for each physical line read,
        /// skipped lines included.
        /// </summary>
        private static string AdvanceLine(StreamReader streamReader, ref int lineNumber)
        {
            string line;

            do
            {
                line = streamReader.ReadLine();
                lineNumber++;
                // Trimming first means an indented // comment is skipped too, and whitespace-only
                // lines count as blank.
                if (line != null) line = line.Trim();
            } while (line != null && line.StartsWith("//"));

            return line;
        }

        /// <summary>
        /// Reads lines until a blank one or the end of the file and returns an empty string or
        /// null. Unlike AdvanceLine, it does not skip // lines, and it never returns content.
        /// </summary>
        private static string FindFirstEmptyLine(StreamReader streamReader, ref int lineNumber)
        {
            string line;

            do
            {
                line = streamReader.ReadLine();
                lineNumber++;
                if (line != null) line = line.Trim();
            } while (!string.IsNullOrEmpty(line));

            return line;
        }

        /// <summary>
        /// Labels the value a command when it starts with # and a literal otherwise, including the
        /// empty value passed for whole-line warnings. value must not be null.
        /// </summary>
        private static void LogUnknownCommandOrLiteral(int lineNumber, string value, string file, string line)
        {
            Debug.LogWarningFormat("Uknown or invalid {0} >>{1}<< detected in file {2} in line {3}: {4}.",
                value.StartsWith("#", StringComparison.OrdinalIgnoreCase) ? "command" : "literal", value, file, lineNumber, line);
        }

        /// <summary>
        /// Only logs. Each caller decides whether the file fails, by also setting formatError and
        /// breaking out of the phase loop.
        /// </summary>
        private static void LogWrongDialogueFormat(string file, int lineNumber, string line)
        {
            Debug.LogErrorFormat("Dialogue file {0} has a wrong format in line {1}: {2}.", file, lineNumber, line);
        }
    }
}
