/*
 * Steps through a frame's variations: each ShowNextVariation call hides the current one and shows
 * the next. The index starts at -1 and reaches Variations.Count once all have been shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StorySceneFrameWithVariations
{
	private float startTime;
	public List<StorySceneFrame> Variations = new List<StorySceneFrame>();
	private int currnetVariationIndex = -1;

	public bool HasActiveVariant
	{
		get
		{
			// Any index below Count, including -1 before the first show, counts as active; past
			// the end, it depends on the last variation still fading out.
			if (currnetVariationIndex < Variations.Count)
			{
				return true;
			}
			
			return Variations[Variations.Count - 1].gameObject.activeSelf;
		}
	}
	
	public void ShowNextVariation(float time, float duration, StoryFrameEntryAnimations entryAnimation, StoryFrameAnimationTypes imageAnimation, Texture maskTexture, float multiplier, float fadeSpeed)
	{
		if (currnetVariationIndex >= 0 && currnetVariationIndex < Variations.Count)
		{
			Variations[currnetVariationIndex].Hide(currnetVariationIndex < Variations.Count - 1, entryAnimation, fadeSpeed);
		}
		
		//Start time should be reset only when changing frames
		if (currnetVariationIndex == -1 || entryAnimation != StoryFrameEntryAnimations.Dissolve)
		{
			// Between variations, a Dissolve keeps the old start time, so the next variation's
			// animation continues from the elapsed localTime instead of restarting.
			startTime = time;
		}

		var localTime = time - startTime;
		
		currnetVariationIndex++;

		if (currnetVariationIndex < Variations.Count)
		{
			Variations[currnetVariationIndex].Show(currnetVariationIndex == 0, duration, localTime, entryAnimation, imageAnimation, maskTexture, multiplier, fadeSpeed);
		}
	}

	public void Hide(StoryFrameEntryAnimations animation, float fadeSpeed)
	{
		if (currnetVariationIndex >= 0 && currnetVariationIndex < Variations.Count)
		{
			Variations[currnetVariationIndex].Hide(false, animation, fadeSpeed);
		}
	}
}
