/*
 * Polls TextDatabase every frame and invokes OnLanguageChange once for each change of the current
 * language, comparing against the value captured in Awake.
 */
using UnityEngine;
using UnityEngine.Events;

public class LanguageChangedEvent : MonoBehaviour
{
	[SerializeField] private UnityEvent OnLanguageChange;

	private SystemLanguage language;

	private void Awake()
   {
		language = TextDatabase.Instance.CurrentLanguage;
   }

   private void Update()
	{
		if (TextDatabase.Instance.CurrentLanguage != language)
		{
			OnLanguageChange.Invoke();
			language = TextDatabase.Instance.CurrentLanguage;
		}
	}
}
