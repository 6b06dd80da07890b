/*
 * Serializable container holding three typed lists of dialogue variables: booleans, floats and
 * strings.
 */
using System;
using System.Collections.Generic;

namespace DialoguerCore.Advanced
{
    [Serializable]
    public class AdvancedDialoguerVariables
    {
        /// <summary>
        /// Starts with empty lists so items can be added without null checks.
        /// </summary>
        public AdvancedDialoguerVariables()
        {
            Booleans = new List<DialoguerBoolVariable>();
            Floats = new List<DialoguerFloatVariable>();
            Strings = new List<DialoguerStringVariable>();
        }

        /// <summary>
        /// Stores the given list references directly; passing null leaves that property null.
        /// </summary>
        public AdvancedDialoguerVariables(List<DialoguerBoolVariable> booleans, List<DialoguerFloatVariable> floats, List<DialoguerStringVariable> strings)
        {
            Booleans = booleans;
            Floats = floats;
            Strings = strings;
        }

        public List<DialoguerBoolVariable> Booleans { get; set; }
        public List<DialoguerFloatVariable> Floats { get; set; }
        public List<DialoguerStringVariable> Strings { get; set; }
    }
}
