/*
 * Invisible Graphic that builds no mesh but is made a raycast target on enable, so it catches UI
 * pointer input.
 */
using UnityEngine.UI;

public class UIRaycastCollider : Graphic
{
	protected override void OnEnable()
	{
		base.OnEnable();
		raycastTarget = true;
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		vh.Clear();
	}
}
