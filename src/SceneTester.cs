/*
 * On start, finds the scene object of the chosen kind and either plays it directly in test mode or
 * hides this object and opens the scene by its Id through the matching player.
 */
using UnityEngine;

public class SceneTester : MonoBehaviour
{
	[SerializeField]
	private bool VideoScene;
	
	[SerializeField]
	private bool TestMode = true;
	
	private void Start()
	{
		if (VideoScene)
		{
			var scene = FindObjectOfType<StorySceneVideoObject>();
			if (TestMode)
			{
				StorySceneVideoPlayer.ShowTestScene(scene, () => { });
			}
			else
			{
				gameObject.SetActive(false);
				StorySceneVideoPlayer.Show(scene.Id, () => { });
			}
		}
		else
		{
			var scene = FindObjectOfType<StorySceneObject>();
			if (TestMode)
			{
				scene.Play(true);
			}
			else
			{
				gameObject.SetActive(false);
				StorySceneObjectPlayer.Show(scene.Id, () => { });
			}
		}
	}
}
