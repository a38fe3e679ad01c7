/*
 * Makes this RectTransform copy ConnectedParent's world position, rotation and size each
 * LateUpdate without being its child. In edit mode this happens only when EnabledInEditor is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RectTransformDisconnectedChild : MonoBehaviour
{
	[SerializeField]
	private RectTransform Transform;

	[SerializeField]
	private RectTransform ConnectedParent;

	[SerializeField]
	private bool EnabledInEditor = true;

	public void SetTarget(RectTransform target)
	{
		ConnectedParent = target;
	}

	private void Reset()
	{
		Transform = GetComponent<RectTransform>();
	}

	private void LateUpdate()
	{
		if ((Application.isPlaying || EnabledInEditor) && !(ConnectedParent == null))
		{
			Transform.position = ConnectedParent.position;
			Transform.eulerAngles = ConnectedParent.eulerAngles;
			Transform.localScale = GetRelativeScale(ConnectedParent);
			Transform.sizeDelta = ConnectedParent.sizeDelta;
		}
	}

	/// <summary>
	/// Multiplies local scales up the target's ancestors, stopping at the root or at this object's
	/// transform, which count as scale 1.
	/// </summary>
	private Vector3 GetRelativeScale(Transform t)
	{
		if (t.parent == null || t.parent == base.transform)
		{
			return Vector3.one;
		}
		return Vector3.Scale(t.localScale, GetRelativeScale(t.parent));
	}
}
