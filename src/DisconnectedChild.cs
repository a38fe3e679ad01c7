/*
 * Each LateUpdate, edit mode included, copies position and rotation from ConnectedParent onto this
 * transform. With no parent set, it falls back to the stored Position and Rotation, which Reset
 * captures from the current pose.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DisconnectedChild : MonoBehaviour
{
	[SerializeField] private Transform ConnectedParent;
	[SerializeField] private Vector3 Position;
	[SerializeField] private Vector3 Rotation;
	[SerializeField] private bool EnabledInEditor = true;

	public void SetTarget(Transform target)
	{
		ConnectedParent = target;
	}

	private void Reset()
	{
		Position = transform.position;
		Rotation = transform.eulerAngles;
	}

	private void LateUpdate()
	{
		// Outside play mode, setting EnabledInEditor to false leaves the transform free to be
		// moved by hand.
		if (!Application.isPlaying && !EnabledInEditor)
		{
			return;
		}

		if (ConnectedParent != null)
      {
         transform.position = ConnectedParent.position;
         transform.eulerAngles = ConnectedParent.eulerAngles;
      }
      else
      {
         transform.position = Position;
         transform.eulerAngles = Rotation;
      }
   }
}
