/*
 * A checklist line whose checked and crossed-out states are mirrored to animator bools.
 */
using TMPro;
using UnityEngine;

public class AssaultChecklistItem : MonoBehaviour
{
	public bool IsChecked
	{
		get
		{
			return this.isChecked;
		}
		set
		{
			// An unchanged value skips the animator write.
			if (this.isChecked == value)
			{
				return;
			}
			this.isChecked = value;
			this.Animator.SetBool(AssaultChecklistItem.IsCheckedHash, value);
		}
	}

	public bool IsCrossedOut
	{
		get
		{
			return this.isCrossedOut;
		}
		set
		{
			this.isCrossedOut = value;
			// Setting this either way always clears the check mark first.
			this.IsChecked = false;
			this.Animator.SetBool(AssaultChecklistItem.IsCrossedHash, value);
		}
	}

	public string Text
	{
		get
		{
			return this.TextMesh.text;
		}
		set
		{
			this.TextMesh.text = value;
		}
	}

	private void OnEnable()
	{
		// Only the field is reset, not the animator bool, so a later set to true still passes the
		// equality check and fires.
		this.isChecked = false;
	}

	private static int IsCheckedHash = Animator.StringToHash("Checked");

	private static int IsCrossedHash = Animator.StringToHash("Crossed");

	[SerializeField]
	private Animator Animator;

	[SerializeField]
	private TextMeshProUGUI TextMesh;

	private bool isChecked;

	private bool isCrossedOut;
}
