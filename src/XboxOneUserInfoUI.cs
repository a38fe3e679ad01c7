/*
 * Deactivates its GameObject on Awake; ShowUserPicker returns without doing anything.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class XboxOneUserInfoUI : MonoBehaviour
{
	public void ShowUserPicker()
	{
	}

	private void Awake()
	{
		gameObject.SetActive(false);
	}

	[SerializeField]
	private RawImage Picture;

	[SerializeField]
	private TextMeshProUGUI Text;
}
