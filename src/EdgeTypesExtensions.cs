/*
 * Ranks each edge type and sorts it into a cover class, throwing for any value the switches do not
 * list. GetPriority orders edges from None (0) to Wall (12). The grid ray caster compares these
 * ranks when two edges meet at a grid corner and only one of them is reported. GetCover groups the
 * same types into None, Half or Full cover, so any new EdgeTypes value has to be added to both
 * switches.
 */
using UnityEngine;

public static class EdgeTypesExtensions 
{
    /// <summary>
    /// Higher numbers are the more solid edges; for example a closed door (10) outranks an open
    /// window (4). Every rank is unique, so two different types never tie.
    /// </summary>
    public static int GetPriority(this EdgeTypes edge)
    {
        switch (edge)
        {
            case EdgeTypes.None:
                return 0;
            case EdgeTypes.DoorOpen:
                return 1;
            case EdgeTypes.LowFence:
                return 2;
            case EdgeTypes.LowWall:
                return 3;
            case EdgeTypes.WindowOpen:
                return 4;
            case EdgeTypes.WindowClosed:
                return 5;
            case EdgeTypes.WindowFence:
                return 6;
            case EdgeTypes.HighFence:
                return 7;
            case EdgeTypes.LowBlockage:
                return 8;
            case EdgeTypes.MidFence:
                return 9;
            case EdgeTypes.DoorClosed:
                return 10;
            case EdgeTypes.HighBlockage:
                return 11;
            case EdgeTypes.Wall:
                return 12;
            default:
                throw new System.Exception("Invalid edge type: "+edge);
        }
    }


    /// <summary>
    /// Rank and cover do not follow each other: HighFence ranks 7 yet gives no cover, while LowWall
    /// ranks 3 and gives half cover.
    /// </summary>
    public static CoverTypes GetCover(this EdgeTypes edge)
    {
        switch (edge)
        {
            case EdgeTypes.None:
            case EdgeTypes.DoorOpen:
            case EdgeTypes.LowFence:
            case EdgeTypes.HighFence:
            case EdgeTypes.WindowFence:
                return CoverTypes.None;
            case EdgeTypes.Wall:
            case EdgeTypes.MidFence:
            case EdgeTypes.HighBlockage:
            case EdgeTypes.DoorClosed:
                return CoverTypes.Full;
            case EdgeTypes.LowBlockage:
            case EdgeTypes.WindowOpen:
            case EdgeTypes.LowWall:
            case EdgeTypes.WindowClosed:
                return CoverTypes.Half;
            default:
                throw new System.Exception("Invalid edge type: " + edge);
        }
    }
}
