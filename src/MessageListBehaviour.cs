/*
 * Message item kinds and two delegate types: one takes no arguments, and the other receives a
 * MessageListItem.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public enum MessageItemTypes
{
    None,
    Generic,
    Assault,
    Crime,
    Investigation,
    InvestigationArrest,
    SideQuest,
    PlatinumSideQuest,
    SilverSideQuest,
    Tactics
}

public delegate void MessageItemDelegate();

public delegate void MessageDelegate(MessageListItem newItem);
