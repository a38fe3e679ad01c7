/*
 * Static helpers for money and date text, and for converting between clock hours, game hours and
 * real seconds. The hour-to-second conversions pick the short-day or full-day scale from the
 * current day, so the same input gives different results before FullDayStartingDay and from that
 * day on.
 */
using System;
using System.Globalization;

public static class GameUtilities
{
    public static string FormatMoney(int amount)
    {
        // Invariant culture keeps the grouping comma whatever the player's locale: 1234567 becomes
        // "$1,234,567".
        return string.Format(CultureInfo.InvariantCulture, "${0:N0}", amount);
    }

    /// <summary>
    /// Converts from a 24 hour clock to game time, where the day start hour is 0.
    /// </summary>
    public static float DataTimeToGameTime(float time)
    {
        // With DayStartHour 8, 14.0 becomes 6.0.
        return time - GameManager.State.DayStartHour;
    }

    /// <summary>
    /// Converts from game time, where the day start hour is 0, to a 24 hour clock.
    /// </summary>
    public static float GameTimeToDataTime(float time)
    {
        return time + GameManager.State.DayStartHour;
    }

    public static float GameHoursToSeconds(float hours)
    {
        // Real seconds per game hour is the day's actual length divided by its length in game
        // hours: with a short day of 8 hours lasting 240 seconds, 2 hours becomes 60 seconds.
        if (GameManager.State.Day < GameParametersDatabase.Instance.FullDayStartingDay)
        {
            float shortHours = GameParametersDatabase.Instance.ShortDayLengthInHours;
            float shortSeconds = GameParametersDatabase.Instance.ShortDayActualLengthInSeconds;
            return shortSeconds / shortHours * hours;
        }
        else
        {
            float fullHours = GameParametersDatabase.Instance.FullDayLengthInHours;
            float fullSeconds = GameParametersDatabase.Instance.FullDayActualLengthInSeconds;
            return fullSeconds / fullHours * hours;
        }
    }

    public static float SecondsToGameHours(float seconds)
    {
        // Inverse of GameHoursToSeconds on the same scale: with 8 hours over 240 seconds, 60
        // seconds is 2 hours.
        if (GameManager.State.Day < GameParametersDatabase.Instance.FullDayStartingDay)
        {
            float shortHours = GameParametersDatabase.Instance.ShortDayLengthInHours;
            float shortSeconds = GameParametersDatabase.Instance.ShortDayActualLengthInSeconds;
            return shortHours / shortSeconds * seconds;
        }
        else
        {
            float fullHours = GameParametersDatabase.Instance.FullDayLengthInHours;
            float fullSeconds = GameParametersDatabase.Instance.FullDayActualLengthInSeconds;
            return fullHours / fullSeconds * seconds;
        }
    }

    public static string DateToStringLong(DateTime date)
    {
        // "m" gives the culture's month-and-day pattern and "dddd" the full weekday name, both in
        // the player's current culture.
        return date.ToString("m", CultureInfo.CurrentCulture) + ", " + date.ToString("dddd", CultureInfo.CurrentCulture);
    }

    public static string DateToStringShort(DateTime date)
    {
        return date.ToString("m", CultureInfo.CurrentCulture);
    }
}
