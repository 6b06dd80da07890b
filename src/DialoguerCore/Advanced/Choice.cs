/*
 * Pairs a choice's text, wrapped in a Unity GUIContent at construction, with the id of the
 * transition it leads to.
 */
using UnityEngine;

namespace DialoguerCore.Advanced
{
    public class Choice
    {
        public Choice(string text, int transitionId)
        {
            ChoiceText = new GUIContent(text);
            TransitionId = transitionId;
        }

        public GUIContent ChoiceText { get; set; }
        public int TransitionId { get; set; }
    }
}
