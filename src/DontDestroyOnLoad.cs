/*
 * Moves this object to the scene root, as DontDestroyOnLoad requires, so it survives scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
	private void Awake()
	{
		transform.SetParent(null, false);
		DontDestroyOnLoad(gameObject);
	}
}
