/*
 * Builds the list of all InputMapCategories values on first call, then hands back that same cached
 * list each time.
 */
using System.Collections.Generic;

public static class InputMapCategoriesExtensions
{
    private static List<InputMapCategories> values;

    public static List<InputMapCategories> GetValues()
    {
        if (values != null)
            return values;

        values = new List<InputMapCategories>(); foreach (InputMapCategories value in System.Enum.GetValues(typeof(InputMapCategories)))
        {
            values.Add(value);
        }

        return values;
    }
}
