/*
 * A focus group that has focus when IsActive is set and its optional parent group also has focus,
 * so focus cascades down nested groups.
 */
using UnityEngine;

public class SimpleFocusGroup : UIFocusGroup
{
	public bool IsActive { get; set; }

	public override bool HasFocus => IsActive && (ParentFocusGroup == null || ParentFocusGroup.HasFocus);

	[SerializeField]
	protected UIFocusGroup ParentFocusGroup;

	private void Reset()
	{
		ParentFocusGroup = base.transform.parent.GetComponentInParent<UIFocusGroup>();
	}
}
