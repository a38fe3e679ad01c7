/*
 * Returns the EmployeeDatabase icon for the resting, curing-alcoholism and training occupations.
 */
using System;
using UnityEngine;

public static class EmployeeOccupationsExtensions
{
    /// <summary>
    /// Any other occupation throws, so only these three may be passed in.
    /// </summary>
    public static Sprite GetIcon(this EmployeeOccupations occupation)
    {
        switch (occupation)
        {
            case EmployeeOccupations.Resting:
                return EmployeeDatabase.Instance.RestingIcon;
            case EmployeeOccupations.CuringAlcoholism:
                return EmployeeDatabase.Instance.CuringAlcoholismIcon;
            case EmployeeOccupations.Training:
                return EmployeeDatabase.Instance.TrainingIcon;
            default:
                throw new Exception("Invalid occupation: " + occupation);
        }
    }
}
