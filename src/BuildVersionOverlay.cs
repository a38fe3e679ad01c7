/*
 * Keeps this object's root hierarchy alive across scene loads when the beta overlay is enabled;
 * otherwise deactivates and destroys itself.
 */
using UnityEngine;

public class BuildVersionOverlay : MonoBehaviour
{
  private void Awake()
  {
    if (BuildInfo.Instance.ShowBetaOverlay)
    {
      GameObject gameObject = ((Component) this.transform.root).gameObject;
      UnityEngine.Object.DontDestroyOnLoad(gameObject);
    }
    else
    {
      this.gameObject.SetActive(false);
      UnityEngine.Object.Destroy(this.gameObject);
    }
  }
}
