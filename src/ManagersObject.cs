/*
 * Keeps a single persistent managers object. The first instance to wake moves to the scene root,
 * survives scene loads and activates all its children. Any later copy deactivates itself before
 * being destroyed, so its children stop running at once.
 */
using UnityEngine;

public class ManagersObject : MonoBehaviour
{
	private static ManagersObject instance;

	private void Awake()
	{
		CheckGameState();

		if (instance != null && instance != this)
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
			return;
		}

		instance = this;
		transform.SetParent(null, false);
		DontDestroyOnLoad(gameObject);
		for (int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).gameObject.SetActive(true);
		}
	}

	private void CheckGameState()
	{
	}
}
