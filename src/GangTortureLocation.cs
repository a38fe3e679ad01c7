/*
 * Holds a torture location prefab's background animator and button manager, which
 * GangTortureScreen reads after instantiating it.
 */
using UnityEngine;

public class GangTortureLocation : MonoBehaviour
{
	[SerializeField]
	private Animator backgroundAnimator;

	[SerializeField]
	private TortureButtonManager buttonManager;

	public Animator BackgroundAnimator
	{
		get
		{
			return backgroundAnimator;
		}
	}

	public TortureButtonManager ButtonManager
	{
		get
		{
			return buttonManager;
		}
	}
}
