/*
 * Shows a snow overlay only while it is snowing, and picks a new random sprite from
 * LocationDatabase each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocationSnowOverlay : MonoBehaviour
{
    [SerializeField] Image Image;

    void Reset()
    {
        Image = GetComponent<Image>();
    }

    void OnEnable()
    {
        Image.enabled = GameManager.State.IsSnowing;

        if (GameManager.State.IsSnowing)
        {
            Image.sprite = LocationDatabase.GetRandomSnowOverlay();
        }
    }
}
