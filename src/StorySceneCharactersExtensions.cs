/*
 * Returns the speaker's localized name with a trailing colon for dialogue labels.
 */
using UnityEngine;

public static class StorySceneCharactersExtensions
{
	public static string GetText(this StorySceneCharacters speaker)
	{
		return TextDatabase.Localize(speaker.ToString(), true) + ":";
	}
}
