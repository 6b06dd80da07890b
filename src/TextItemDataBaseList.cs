/*
 * Stores dialogue text items as an asset and returns the first whose dialogueName matches,
 * ignoring case, or the default when none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TextItemDataBaseList : ScriptableObject
{
    [SerializeField] public List<TextItem> textItemList = new List<TextItem>();

    public TextItem getItemByName(string name)
    {
        return textItemList.FirstOrDefault(t => string.Equals(t.dialogueName, name, StringComparison.OrdinalIgnoreCase));
    }
}
