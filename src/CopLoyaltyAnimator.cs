/*
 * Two portrait images each get their own material built from the shader, and their brightness and
 * contrast are pushed every LateUpdate and on inspector edits, in edit mode too. This lets
 * animated serialized values, such as those from an animation clip, drive the effect.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CopLoyaltyAnimator : MonoBehaviour
{
	[SerializeField]
	private Shader shader;

	[SerializeField]
	private Image OldPortrait;

	[SerializeField]
	[Range(0f, 1f)]
	private float OldBrightness;

	[SerializeField]
	[Range(0f, 2f)]
	private float OldContrast = 1f;

	[SerializeField]
	private Image NewPortrait;

	[SerializeField]
	[Range(0f, 1f)]
	private float NewBrightness;

	[SerializeField]
	[Range(0f, 2f)]
	private float NewContrast = 1f;

	private Material oldMaterial;

	private Material newMaterial;

	private static int ContrastId;

	private static int BrightnessId;

	private void OnValidate()
	{
		UpdateMaterials();
	}

	private void LateUpdate()
	{
		UpdateMaterials();
	}

	private void UpdateMaterials()
	{
		// Missing references only abort in edit mode. In play mode they must be assigned.
		if (!Application.isPlaying && (OldPortrait == null || NewPortrait == null || shader == null))
		{
			return;
		}
		// A new material is created when none exists yet, or when the old portrait's material was
		// replaced by something else.
		if (oldMaterial == null || oldMaterial != OldPortrait.material)
		{
			InitializeMaterials();
		}
		oldMaterial.SetFloat(ContrastId, OldContrast);
		oldMaterial.SetFloat(BrightnessId, OldBrightness);
		newMaterial.SetFloat(ContrastId, NewContrast);
		newMaterial.SetFloat(BrightnessId, NewBrightness);
	}

	private void InitializeMaterials()
	{
		oldMaterial = new Material(shader);
		OldPortrait.material = oldMaterial;
		newMaterial = new Material(shader);
		NewPortrait.material = newMaterial;
		// The property IDs are static and are first set here, so they must be assigned before the
		// SetFloat calls above use them.
		ContrastId = Shader.PropertyToID("_Contrast");
		BrightnessId = Shader.PropertyToID("_Brightness");
	}
}
