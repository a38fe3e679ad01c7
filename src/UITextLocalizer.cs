/*
 * Fills a TextMeshPro text from TextDatabase using TextId. It localizes again on enable and
 * whenever the id changes, and CopyFromOther takes another localizer's id together with a new
 * target text.
 */
using UnityEngine;
using TMPro;

public class UITextLocalizer : MonoBehaviour
{
	#region Fields

	[SerializeField] private TextMeshProUGUI Text = null;
	[SerializeField, InspectorButton("Create Sheet Entry", "CreateSheetEntry", false, 50f)] private string TextId = null;
	#endregion

	#region Unity Events
	private void Reset()
	{
		Text = GetComponent<TextMeshProUGUI>();
	}

	private void OnEnable()
	{
		Localize();
	}

	#endregion

	#region Methods

	public void Localize()
	{
		// Without a target or an id, the text is left unchanged.
		if (Text == null || TextId == null)
			return;

		Text.text = TextDatabase.Localize(TextId, true);
	}

	public void CopyFromOther(UITextLocalizer otherLocalizer, TextMeshProUGUI newText)
	{
		TextId = otherLocalizer.TextId;
		Text = newText;
		Localize();
	}

	public void SetId(string id)
	{
		if (TextId == id)
			return;
		
		TextId = id;
		Localize();
	}

	public string GetID()
	{
		return TextId;
	}
	#endregion
}
