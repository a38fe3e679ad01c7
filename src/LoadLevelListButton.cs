/*
 * A list entry that passes its configured level name to GameLevelManager when clicked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadLevelListButton : ListUIItem
{
	[SerializeField]
	private string LevelName;

	protected override void OnClick()
	{
		GameLevelManager.LoadLevel(LevelName);
	}
}
