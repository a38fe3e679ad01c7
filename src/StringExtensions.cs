/// <summary>
/// Counts occurrences of a character or a substring. NumOfString resumes the search after each
/// match, so matches never overlap; for example, "aaaa" contains "aa" twice.
/// </summary>
public static class StringExtensions
{
	public static int NumOfChar(this string text, char c)
	{
		int count = 0;
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == c)
			{
				count++;
			}
		}
		return count;
	}

	public static int NumOfString(this string text, string str)
	{
		int count = 0;
		int i = 0;
		while (i < text.Length)
		{
			int matchIndex = text.IndexOf(str, i);
			if (matchIndex == -1)
			{
				break;
			}
			count++;
			i = matchIndex + str.Length;
		}
		return count;
	}
}
