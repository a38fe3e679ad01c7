/*
 * Shows an animated day-counter page for the current game date and calls back when its animation
 * finishes. Show localizes the fonts, fills the month, day and yesterday labels from
 * GameManager.State.Date and fires one of three animator triggers. OnAnimationEnded invokes the
 * callback stored by Show, so Show must run first. While it exists, and in edit mode too,
 * LateUpdate and OnValidate push the blur setting into the font material and keep the day element
 * as wide as its layout.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DayCounter : MonoBehaviour
{
	[SerializeField]
	private Animator Animator;

	[SerializeField]
	private TextMeshProUGUI MonthText;

	[SerializeField]
	private TextMeshProUGUI DayText;

	[SerializeField]
	private TextMeshProUGUI YesterdayText;

	[SerializeField]
	private TextMeshProUGUI NextMonth;

	[SerializeField]
	private TextMeshProUGUI NextMonthDay;

	[SerializeField]
	private LayoutElement DayElement;

	[SerializeField]
	private RectTransform DayLayout;

	[SerializeField]
	private Material FontMaterial;

	/// <summary>
	/// Blur drives both face dilation (negated) and outline softness; for example 0.4 gives
	/// _FaceDilate -0.4 and _OutlineSoftness 0.4.
	/// </summary>
	[SerializeField]
	[Range(0.0f, 1.0f)]
	private float FontBlur;

	private Action endCallback;

	/// <summary>
	/// Font and material are loaded once and then reused for the life of this component.
	/// </summary>
	private TMP_FontAsset font;

	private Material material;

	public void Show(System.Action callback)
	{
		SetFonts();

		endCallback = callback;

		gameObject.SetActive(true);

		DateTime currentDate = GameManager.State.Date;
		DateTime yesterdayDate = currentDate.Subtract(new TimeSpan(1, 0, 0, 0));

		MonthText.text = TextDatabase.Localize("Month" + currentDate.Month);
		DayText.text = currentDate.Day.ToString();
		YesterdayText.text = yesterdayDate.Day.ToString();

		// On the first day of a month after day 0, the labels start on yesterday and the NextMonth
		// labels hold today. For example, with a current date of March 1, Month shows February,
		// Day shows 28 or 29, NextMonth shows March and NextMonthDay shows 1.
		if ((yesterdayDate.Month != currentDate.Month) && (GameManager.State.Day >= 1))
		{
			NextMonth.text = TextDatabase.Localize("Month" + currentDate.Month);
			NextMonthDay.text = currentDate.Day.ToString();
			YesterdayText.text = yesterdayDate.Day.ToString();
			DayText.text = yesterdayDate.Day.ToString();
			MonthText.text = TextDatabase.Localize("Month" + yesterdayDate.Month);
		}
		else
		{
			MonthText.text = TextDatabase.Localize("Month" + currentDate.Month);
			DayText.text = currentDate.Day.ToString();
			YesterdayText.text = yesterdayDate.Day.ToString();
		}

		// Day 0 takes priority, so a month change on the first day still plays PlayFirstDay with
		// the ordinary labels.
		if (GameManager.State.Day == 0)
		{
			Animator.SetTrigger("PlayFirstDay");
		}
		else if (yesterdayDate.Month != currentDate.Month)
		{
			Animator.SetTrigger("PlayNextMonth");
		}
		else
		{
			Animator.SetTrigger("PlayUsualDay");
		}
	}

	public void OnAnimationEnded()
	{
		endCallback();
	}

	private void OnValidate()
	{
		UpdateVisuals();
	}

	private void LateUpdate()
	{
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		// FontMaterial is reassigned by SetFont to the loaded localized material, so after a CJK
		// font loads these values land on that material.
		FontMaterial.SetFloat("_FaceDilate", -FontBlur);
		FontMaterial.SetFloat("_OutlineSoftness", FontBlur);
		DayElement.preferredWidth = DayLayout.rect.width;
	}

	public void SetFonts()
	{
		SetFont(MonthText);
		SetFont(DayText);
		SetFont(YesterdayText);
		SetFont(NextMonth);
		SetFont(NextMonthDay);
	}

	private void SetFont(TextMeshProUGUI text)
	{
		// For languages other than Chinese, Japanese and Korean both loaders return null, so the
		// early return leaves the inspector-assigned fonts and material unchanged.
		if (font == null)
		{
			font = GetFont();
		}

		if (material == null)
		{
			material = GetFontMaterial();
		}

		if ((font == null) || (material == null))
		{
			return;
		}

		text.font = font;
		text.fontMaterial = material;
		FontMaterial = material;
	}

	private static TMP_FontAsset GetFont()
	{
		switch (GameSettings.Current.Language)
		{
			case SystemLanguage.Chinese:
				return GameAssetBundleManager.Load<TMP_FontAsset>(AssetCategory.Fonts, "NotoSansCJKsc-Black SDF");
			case SystemLanguage.Japanese:
				return GameAssetBundleManager.Load<TMP_FontAsset>(AssetCategory.Fonts, "NotoSansCJKjp-Black SDF");
			case SystemLanguage.Korean:
				return GameAssetBundleManager.Load<TMP_FontAsset>(AssetCategory.Fonts, "NotoSansCJKkr-Black SDF");
		}

		return null;
	}

	private static Material GetFontMaterial()
	{
		switch (GameSettings.Current.Language)
		{
			case SystemLanguage.Chinese:
				return GameAssetBundleManager.Load<Material>(AssetCategory.Fonts, "NotoSansCJKsc-Black SDF DayCounter");
			case SystemLanguage.Japanese:
				return GameAssetBundleManager.Load<Material>(AssetCategory.Fonts, "NotoSansCJKjp-Black SDF DayCounter");
			case SystemLanguage.Korean:
				return GameAssetBundleManager.Load<Material>(AssetCategory.Fonts, "NotoSansCJKkr-Black SDF DayCounter");
		}

		return null;
	}
}
