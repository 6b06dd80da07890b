/*
 * Declares Use and Describe for clickable objects, each taking an optional name defaulting to
 * null.
 */
using UnityEngine;

public interface IClickable {
    void Use(string name = null);

    void Describe(string name=null);
}
