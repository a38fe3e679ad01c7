/*
 * Boot-scene loader. A coroutine loads the asset bundles one after another, waiting a frame
 * between them. It then starts the next scene in build order and destroys this object, while
 * Update spins the loading icon.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStartup : MonoBehaviour 
{
    [SerializeField]
    private Transform LoadingIcon;

    private float angle;

    private IEnumerator Start()
    {        
        yield return new WaitForSeconds(1f);

        yield return GameAssetBundleManager.LoadAssetBundleFromMemoryAsync(AssetCategory.UI);
        yield return null;
        yield return GameAssetBundleManager.LoadAssetBundleFromMemoryAsync(AssetCategory.Data);
        // The bug report's log starts here: its header reads the build info from the data bundle.
        MyLogHandler.Initialze();
        yield return null;
        yield return GameAssetBundleManager.LoadAssetBundleFromMemoryAsync(AssetCategory.Sounds);
        yield return null;
        yield return GameAssetBundleManager.LoadAssetBundle(AssetCategory.Fonts);
        yield return null;

        // Loads the scene at the next build index; this object is destroyed at once, which also
        // stops the icon.
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1);

        Destroy(gameObject);
    }

    private void Update()
    {         
        // Half a turn per second about the Y axis, turning in the negative direction.
        angle += Time.deltaTime * 180;
        LoadingIcon.localRotation = Quaternion.Euler(0, -angle, 0);
    }
}
