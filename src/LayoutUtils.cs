/*
 * Moves UI selection to a nearby interactable sibling, first forward and then backward from the
 * starting object.
 */
using UnityEngine.UI;
using UnityEngine;

public static class LayoutUtils
{
    public static void SelectNextObjectInSiblings(Transform transform)
    {
        SelectNextObjectInSiblings(transform, transform.GetSiblingIndex());
    }

    /// <summary>
    /// Example with four siblings and the transform at index 1: indices 2 and 3 are tried; past the
    /// end it searches backward from 1 and tries 0; once it passes 0 it stops without selecting
    /// anything.
    /// </summary>
    private static void SelectNextObjectInSiblings(Transform transform, int index, int direction = 1)
    {
        index += direction;
        if (index == transform.GetSiblingIndex())
        {
            SelectNextObjectInSiblings(transform, index, direction);
            return;
        }

        if (direction == 1)
        {
            if (index >= transform.parent.childCount)
            {
                SelectNextObjectInSiblings(transform, transform.GetSiblingIndex(), -1);
                return;
            }
        }
        else
        {
            if (index < 0)
                return;
        }

        var selectable = transform.parent.GetChild(index).GetComponent<Selectable>();
        if (selectable != null && selectable.interactable)
            selectable.Select();
        else
        {
            SelectNextObjectInSiblings(transform, index, direction);
        }
    }

    public static void SelectNextObjectInParentAfterRemoval(Transform root, int originalIndex)
    {
        if (root.childCount == 0)
        {
            return;
        }

        // Clamps the index to the remaining children, so removing the last of four children (index
        // 3) leaves three, and index 2 is chosen.
        int num = Mathf.Clamp(originalIndex, 0, root.childCount - 1);
        Transform child = root.GetChild(num);
        Selectable component = child.GetComponent<Selectable>();
        if (component != null && component.interactable)
        {
            component.Select();
        }
        else
        {
            // When that child cannot be selected, the search continues from its position among its
            // siblings.
            SelectNextObjectInSiblings(child, num);
        }
    }
}
