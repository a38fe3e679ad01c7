/*
 * Builds and animates one picture panel of a story scene. CreateFrame makes a masked,
 * top-left-anchored container with a child Image sized to cover it. Show activates the frame,
 * gives it a new mask material and slides or fades it in, while Hide runs the matching exit and
 * then deactivates it. While active, Update drives a zoom or pan from elapsed time, and LateUpdate
 * passes the current position to the mask shader.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StorySceneFrame : MonoBehaviour
{
	[SerializeField]
	private Shader MaskShader;
	
	[SerializeField] 
	private RectTransform RectTransform;

	[SerializeField]
	private CanvasGroup CanvasGroup;

	[SerializeField]
	private Image Image;
	[SerializeField]
	private RectTransform ImageRectTransform;

	[SerializeField]
	private Vector2 Position;
	
	private float animationDuration;
	private float animationPosition;
	private float multiplier;
	private float FadeSpeed = 0.5f;
	private StoryFrameAnimationTypes imageAnimation;

	private const float ScreenWidth = 1920;
	private const float ScreenHeight = 1080;
	/// <summary>
	/// A move covering 3840 units takes one second, so slide duration is distance / 3840.
	/// </summary>
	private const float MoveSpeed = 3840; //Screen width pixels per 1 second

	/// <summary>
	/// Shader property IDs are shared by all frames and looked up once, when the first frame builds
	/// its material; -1 means not yet looked up.
	/// </summary>
	private static int MaskTexId = -1;
	private static int OriginalPositionId = -1;
	private static int CurrentPositionId = -1;

	private Material material;
	
	public static StorySceneFrame CreateFrame(Transform parent, Vector2 pos, Vector2 size, Sprite sprite)
	{
		var go = new GameObject();
		go.transform.SetParent(parent, false);
		var frame = go.AddComponent<StorySceneFrame>();
		frame.Initialize(pos, size, sprite);
		return frame;
	}

	private void Initialize(Vector2 pos, Vector2 size, Sprite sprite)
	{
		//Container
		Position = pos;
		RectTransform = gameObject.AddComponent<RectTransform>();
		RectTransform.anchorMin = new Vector2(0, 1);
		RectTransform.anchorMax = new Vector2(0, 1);
		RectTransform.anchoredPosition = pos;
		RectTransform.sizeDelta = size;
		
		//Image
		var go = new GameObject("Image");
		go.transform.SetParent(gameObject.transform, false);
		ImageRectTransform = go.AddComponent<RectTransform>();
		ImageRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
		ImageRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		ImageRectTransform.sizeDelta = Vector2.zero;
		
		Image = go.AddComponent<Image>();
		Image.sprite = sprite;

		if (sprite != null)
		{
			// Cover fit: the image matches the container on one axis and overflows on the other.
			// Example: a 2:1 sprite in a 400x400 container gets 800x400, a 1:2 sprite gets
			// 400x800.
			var spriteRatio = (float)sprite.texture.width / sprite.texture.height;
			var cotainerRatio = size.x / size.y;
			
			ImageRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			ImageRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			
			if (spriteRatio > cotainerRatio)
			{
				ImageRectTransform.sizeDelta = new Vector2(size.y * spriteRatio, size.y);
			}
			else
			{
				ImageRectTransform.sizeDelta = new Vector2(size.x, size.x / spriteRatio);
			}
		}
		else
		{
			ImageRectTransform.anchorMin = new Vector2(0, 0);
			ImageRectTransform.anchorMax = new Vector2(1,1);
			ImageRectTransform.sizeDelta = Vector2.zero;
			Image.color = Color.red;
		}
		
		gameObject.AddComponent<RectMask2D>();

		//Frame
		CanvasGroup = gameObject.AddComponent<CanvasGroup>();
		CanvasGroup.blocksRaycasts = false;
		CanvasGroup.interactable = false;
	}
	
	public void Show(bool firstVariation, float animationDuration, float animationPosition, StoryFrameEntryAnimations entryAnimation, StoryFrameAnimationTypes imageAnimation, Texture maskTexture, float multiplier, float fadeSpeed)
	{
		this.animationDuration = animationDuration;
		this.animationPosition = animationPosition;
		this.multiplier = multiplier;
		FadeSpeed = fadeSpeed;
		
		this.imageAnimation = imageAnimation;

		// Hide first moves the outgoing frame to index 0, so an incoming later variation at index
		// 1 draws just above it.
		if (firstVariation)
		{
			RectTransform.SetAsFirstSibling();
		}
		else
		{
			RectTransform.SetSiblingIndex(1);
		}
		
		gameObject.SetActive(true);

		InitializeMaterial(maskTexture);
		StartCoroutine(EnterCoroutine(entryAnimation));
	}

	public void Hide(bool hasNextVariation, StoryFrameEntryAnimations exitAnimation, float fadeSpeed)
	{
		FadeSpeed = fadeSpeed;
		RectTransform.SetAsFirstSibling();
		RectTransform.SetAsFirstSibling();
		
		StartCoroutine(ExitCoroutine(hasNextVariation, exitAnimation));
	}

	private IEnumerator EnterCoroutine(StoryFrameEntryAnimations entryAnimation)
	{
		Vector2 startPos = Position;
		Vector2 endPos = Position;
		float startAlpha = 1f;
		float endAlpha = 1f;

		switch (entryAnimation)
		{
			case StoryFrameEntryAnimations.Vertical:
				// Vertical entry starts a full screen height plus half the frame height below;
				// horizontal starts past the 1920-wide screen plus half the frame width.
				startPos.y = -ScreenHeight - RectTransform.rect.height * 0.5f;
				break;
			case StoryFrameEntryAnimations.Horizontal:
				startPos.x = ScreenWidth + RectTransform.rect.width * 0.5f;
				break;
			case StoryFrameEntryAnimations.Dissolve:
				startAlpha = 0f;
				break;
		}

		// Example: a frame at y = -540 and 400 tall starts at -1280 and travels 740 units in about
		// 0.19 seconds; Dissolve lasts FadeSpeed seconds. With no matching case the distance is 0,
		// and the end state is set directly.
		var duration = entryAnimation == StoryFrameEntryAnimations.Dissolve ? FadeSpeed : (Vector2.Distance(startPos, endPos) / MoveSpeed);
		var t = 0f;
		
		while (t < duration)
		{
			t += Time.deltaTime;
			// SmoothStep eases both ends, and Clamp01 keeps the final step from overshooting.
			float f = Mathf.SmoothStep(0, 1, Mathf.Clamp01(t / duration));
			RectTransform.anchoredPosition = Vector2.Lerp(startPos, endPos, f);
			CanvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, f);
			yield return null;
		}
		
		CanvasGroup.alpha = endAlpha;
		RectTransform.anchoredPosition = endPos;
	}

	private IEnumerator ExitCoroutine(bool hasNextVariation, StoryFrameEntryAnimations exitAnimation)
	{
		Vector2 startPos = Position;
		Vector2 endPos = Position;
		float startAlpha = 1f;
		float endAlpha = 1f;

		switch (exitAnimation)
		{
			case StoryFrameEntryAnimations.Vertical:
				// Exits slide until the frame sits just past the top or left edge; Dissolve fades
				// to zero only for the last variation, otherwise the frame stays opaque under the
				// next one.
				endPos.y = RectTransform.rect.height * 0.5f;
				break;
			case StoryFrameEntryAnimations.Horizontal:
				endPos.x = -RectTransform.rect.width * 0.5f;
				break;
			case StoryFrameEntryAnimations.Dissolve:
				endAlpha = hasNextVariation ? 1 : 0;
				break;
		}
		
		var duration = exitAnimation == StoryFrameEntryAnimations.Dissolve ? FadeSpeed : (Vector2.Distance(startPos, endPos) / MoveSpeed);
		var t = 0f;
		
		while (t < duration)
		{
			t += Time.deltaTime;
			float f = Mathf.SmoothStep(0, 1, Mathf.Clamp01(t / duration));
			RectTransform.anchoredPosition = Vector2.Lerp(startPos, endPos, f);
			CanvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, f);
			yield return null;
		}

		CanvasGroup.alpha = endAlpha;
		RectTransform.anchoredPosition = endPos;
		
		gameObject.SetActive(false);
	}

	private void InitializeMaterial(Texture maskTexture)
	{
		material = new Material(MaskShader);
		Image.material = material;

		if (OriginalPositionId == -1)
		{
			MaskTexId = Shader.PropertyToID("_MaskTex");
			OriginalPositionId = Shader.PropertyToID("_OriginalPosition");
			CurrentPositionId = Shader.PropertyToID("_CurrentPosition");
		}
		
		material.SetTexture(MaskTexId, maskTexture);
		// Both vectors start equal, and LateUpdate refreshes only the current one, so the shader
		// receives both the starting and the present placement.
		material.SetVector(OriginalPositionId, transform.root.worldToLocalMatrix * transform.position);
		material.SetVector(CurrentPositionId, transform.root.worldToLocalMatrix * transform.position);
	}

	private void Update()
	{
		animationPosition += Time.deltaTime;
		// t is the fraction of animationDuration elapsed since the offset given to Show and is not
		// clamped here.
		var t = animationPosition / animationDuration;
		
		SetImageAnimation(t);
	}

	private void LateUpdate()
	{
		material.SetVector(CurrentPositionId, transform.root.worldToLocalMatrix * transform.position);
	}

	private void SetImageAnimation(float t)
	{
		switch (imageAnimation)
		{
			case StoryFrameAnimationTypes.ZoomIn:
				UpdateZoomInAnimation(t);
				break;
			case StoryFrameAnimationTypes.ZoomOut:
				UpdateZoomInAnimation(1 - t);
				break;
			
			case StoryFrameAnimationTypes.PanLeft:
				UpdatePanAnimation(new Vector2(1, 0), t);
				break;
			case StoryFrameAnimationTypes.PanRight:
				UpdatePanAnimation(new Vector2(-1, 0), t);
				break;
			
			case StoryFrameAnimationTypes.PanUp:
				UpdatePanAnimation(new Vector2(0, -1), t);
				break;
			case StoryFrameAnimationTypes.PanDown:
				UpdatePanAnimation(new Vector2(0, 1), t);
				break;
			default:
				break;
		}
	}
	
	private void UpdateZoomInAnimation(float t)
	{
		// With multiplier 1 the image grows from scale 1 to 1.3; Mathf.SmoothStep clamps t, so the
		// scale holds at 1.3 after the duration.
		var scale = 1f + 0.3f * multiplier;
			
		scale = Mathf.SmoothStep(1f, scale, t);
			
		ImageRectTransform.localScale = new Vector3(scale, scale, scale);
	}
	
	private void UpdatePanAnimation(Vector2 direction, float t)
	{
		var scale = 1f + 0.2f * multiplier;
			
		var containerRect = RectTransform.rect;
		var imageRect = ImageRectTransform.rect;
		
		// Without overflow, the image is scaled up and moved by half the extra size along the pan
		// axis. Example: an 800-wide container with multiplier 1 (scale 1.2) pans from -80 to 80.
		var xOffset = Mathf.Abs(containerRect.width * direction.x)  * (scale - 1f) * 0.5f;
		var yOffset = Mathf.Abs(containerRect.height * direction.y)  * (scale - 1f) * 0.5f;
		var result = Mathf.Max(xOffset, yOffset);
			
		var from = -result;
		var to = result;
			
		//Only needed for vertical and horizontal panning
		if (direction.y != 0 && imageRect.height > containerRect.height * 1.05f)
		{
			// If the image already overflows by over 5% on the pan axis, it stays at scale 1 and
			// pans across the whole overflow. Example: a 900-tall image in a 600-tall frame pans
			// from -150 to 150.
			scale = 1;
			var padding = imageRect.height - containerRect.height;
			from = -padding * 0.5f;
			to = padding * 0.5f;
		}
				
		if (direction.x != 0 && imageRect.width > containerRect.width * 1.05f)
		{
			scale = 1;
			var padding = imageRect.width - containerRect.width;
			from = -padding * 0.5f;
			to = padding * 0.5f;
		}
			
		var offset = Mathfx.Hermite(from, to, t);
				
		ImageRectTransform.localPosition = direction * offset;
		ImageRectTransform.localScale = new Vector3(scale, scale, scale);
	}
}
