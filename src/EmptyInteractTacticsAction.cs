/*
 * Fills the interact slot on the cop when no other interact action is available. It is never
 * active and executing it does nothing.
 */
using System;
using UnityEngine;

public class EmptyInteractTacticsAction : TacticsAction
{
    public EmptyInteractTacticsAction(Cop cop, Battle battle) :
        base(cop, battle)
    {
    }

    public override TacticsActions ActionType
    {
        get { return TacticsActions.Interact; }
    }

    public override bool IsAvailable
    {
        get
        {
            // Any target other than a cop makes it unavailable.
            if (target is Cop)
            {
                return !(target as Cop).AnyInteractActionIsAvailable();
            }
            return false;
        }
    }

    public override bool IsActive
    {
        get { return false; }
    }

    protected override void OnExecute(Action callback)
    {
    }
}
