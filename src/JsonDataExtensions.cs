using System;
using System.Globalization;
using LitJson;

/// <summary>
/// Reads typed values from one sheet row (a JSON object). A column that is missing, null or an
/// empty cell ("") counts as no value: the Try methods then return false and give the type's
/// default (null for strings). Numbers may come as JSON numbers or as text.
/// </summary>
public static class JsonDataExtensions
{
    public static bool TryGetValue(this JsonData data, string key, out JsonData value)
    {
        value = null;
        if (data == null || !data.IsObject || !data.ContainsKey(key))
            return false;

        JsonData cell = data[key];
        if (cell == null || (cell.IsString && (string)cell == ""))
            return false;

        value = cell;
        return true;
    }

    /// <summary>
    /// Numbers and booleans are given as their invariant text, e.g. 2.5 gives "2.5".
    /// </summary>
    public static bool TryGetValue(this JsonData data, string key, out string value)
    {
        value = null;
        JsonData cell;
        if (!data.TryGetValue(key, out cell))
            return false;

        if (cell.IsString)
            value = (string)cell;
        else if (cell.IsInt)
            value = ((int)cell).ToString(CultureInfo.InvariantCulture);
        else if (cell.IsLong)
            value = ((long)cell).ToString(CultureInfo.InvariantCulture);
        else if (cell.IsDouble)
            value = ((double)cell).ToString(CultureInfo.InvariantCulture);
        else if (cell.IsBoolean)
            value = (bool)cell ? "true" : "false";
        else
            return false;

        return true;
    }

    /// <summary>
    /// Takes a whole number, as a JSON number or as text such as "12"; 2.5 or "abc" give false.
    /// </summary>
    public static bool TryGetValue(this JsonData data, string key, out int value)
    {
        value = 0;
        JsonData cell;
        if (!data.TryGetValue(key, out cell))
            return false;

        if (cell.IsInt)
        {
            value = (int)cell;
            return true;
        }

        if (cell.IsLong || cell.IsDouble)
        {
            double number = cell.IsLong ? (long)cell : (double)cell;
            if (number != Math.Floor(number) || number < int.MinValue || number > int.MaxValue)
                return false;
            value = (int)number;
            return true;
        }

        if (cell.IsString)
            return int.TryParse(((string)cell).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);

        return false;
    }

    public static bool TryGetValue(this JsonData data, string key, out float value)
    {
        value = 0;
        JsonData cell;
        if (!data.TryGetValue(key, out cell))
            return false;

        if (cell.IsInt)
            value = (int)cell;
        else if (cell.IsLong)
            value = (long)cell;
        else if (cell.IsDouble)
            value = (float)(double)cell;
        else if (cell.IsString)
            return float.TryParse(((string)cell).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        else
            return false;

        return true;
    }

    /// <summary>
    /// Takes a JSON boolean (a sheet checkbox), text such as "TRUE" or "false", or a number, where
    /// anything but 0 is true.
    /// </summary>
    public static bool TryGetValue(this JsonData data, string key, out bool value)
    {
        value = false;
        JsonData cell;
        if (!data.TryGetValue(key, out cell))
            return false;

        if (cell.IsBoolean)
        {
            value = (bool)cell;
            return true;
        }

        if (cell.IsString && bool.TryParse(((string)cell).Trim(), out value))
            return true;

        int number;
        if (!data.TryGetValue(key, out number))
            return false;

        value = number != 0;
        return true;
    }

    /// <summary>
    /// Takes the enum value's name, in any letter case (e.g. "AllDay"); flags may be listed with
    /// commas. An unknown name gives false and the enum's default.
    /// </summary>
    public static bool TryGetEnum<T>(this JsonData data, string key, out T value) where T : struct, Enum
    {
        value = default(T);
        string text;
        if (!data.TryGetValue(key, out text))
            return false;

        return Enum.TryParse(text.Trim(), true, out value);
    }

    /// <summary>
    /// Takes an amount as a number or as money text in the form GameUtilities.FormatMoney writes,
    /// e.g. "$1,500" or "1500" gives 1500.
    /// </summary>
    public static bool TryGetMoney(this JsonData data, string key, out int value)
    {
        value = 0;
        string text;
        if (!data.TryGetValue(key, out text))
            return false;

        decimal amount;
        text = text.Replace("$", "").Trim();
        if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out amount)
            || amount != decimal.Truncate(amount) || amount < int.MinValue || amount > int.MaxValue)
            return false;

        value = (int)amount;
        return true;
    }

    /// <summary>
    /// Parses an enum value's name, in any letter case; flags may be listed with commas, e.g.
    /// "SuspectArrested, CopsLive". An unknown name throws.
    /// </summary>
    public static T Parse<T>(this string text) where T : struct, Enum
    {
        return Enum.Parse<T>(text.Trim(), true);
    }
}
