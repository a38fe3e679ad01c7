/*
 * Drives a flicker from Perlin noise. Each frame advances a time counter by Frequency, samples the
 * noise along its diagonal, and maps the sample between ClampMin and ClampMax to set the target
 * graphic's alpha. The same sample also feeds the overlay material and the noise volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlickerEffect : MonoBehaviour
{
   [SerializeField] private Graphic Target;
   [SerializeField] private Graphic OverlayTarget;
   [SerializeField] private AudioSource NoiseSound;
   [SerializeField] private float Frequency = 1f;
   [SerializeField] private float ClampMin = .9f;
   [SerializeField] private float ClampMax = 1f;

   private float time;

   private void Update() {
      time += Time.deltaTime * Frequency;
      float perlin = Mathf.PerlinNoise(time, time);
      float value = Mathf.Lerp(ClampMin, ClampMax, perlin);
      Color c = Target.color;
      c.a = value;
      Target.color = c;
      if (OverlayTarget != null) {
         // The overlay amount rises as alpha falls: value 0.9 gives 0.6, and value 1 gives 0.5.
         OverlayTarget.material.SetFloat("_OverlayAmount",1.5f - value);   
      }
      if (NoiseSound != null) {
         // Volume follows the raw noise rather than the clamped alpha, so it spans the full noise
         // range.
         NoiseSound.volume = perlin;
      }
   }
}
