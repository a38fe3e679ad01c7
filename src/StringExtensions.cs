public static class StringExtensions
{
	public static int NumOfChar(this string text, char c)
	{
		int num = 0;
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == c)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Counts non-overlapping matches: "aaaa" holds "aa" twice, not three times.
	/// </summary>
	public static int NumOfString(this string text, string str)
	{
		int num = 0;
		int i = 0;
		while (i < text.Length)
		{
			int num2 = text.IndexOf(str, i);
			if (num2 == -1)
			{
				break;
			}
			num++;
			// An empty str would leave i unchanged and loop forever, so str must be non-empty.
			i = num2 + str.Length;
		}
		return num;
	}
}
