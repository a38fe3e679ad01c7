/*
 * Gives the day-off chance for each laziness level: 10, 20 or 40, doubling from one level to the
 * next. Any other value throws.
 */
using System;

public static class LazinessExtensions
{
    public static float GetDayOffChance(this LazynessTypes laziness)
    {
        switch (laziness)
        {
            case LazynessTypes.Common:
                return 10.0f;
            case LazynessTypes.Medium:
                return 20.0f;
            case LazynessTypes.Lazy:
                return 40.0f;
            default:
                throw new Exception("Invalid laziness: " + laziness);
        }
    }
}
