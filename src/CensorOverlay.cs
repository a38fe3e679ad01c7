/*
 * On each enable, shows the overlay image only if BuildInfo asks for sexual content to be
 * censored.
 */
using UnityEngine;
using UnityEngine.UI;

public class CensorOverlay : MonoBehaviour
{
   [SerializeField] private Image Overlay;

   private void Reset() {
      Overlay = GetComponent<Image>();
   }

   private void OnEnable() {
      Overlay.enabled = BuildInfo.Instance.CensorSexualContent;
   }
}
