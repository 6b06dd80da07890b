/*
 * Declares ApplyItem, through which an object receives an ItemOnObject and reacts to it.
 */
using UnityEngine;

public interface IReceivable {
    void ApplyItem(ItemOnObject item);
}
