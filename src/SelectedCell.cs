/*
 * Drives the highlighted-cell marker: its sprite fades through the shader's _Alpha property, and a
 * second sprite's _Position property slides toward half the action points passed to
 * SetActionPoints.
 */
using UnityEngine;

public class SelectedCell : MonoBehaviour
{
    [SerializeField]
    private float FadeSpeed = 5;

    [SerializeField]
    private SpriteRenderer Sprite;

    [SerializeField]
    private SpriteRenderer ActionPointsSprite;

    private Color Color = new Color(1, 1, 1, 0);

    /// <summary>
    /// y is captured in Awake, and Show keeps the marker at that height whatever the y of the given
    /// position.
    /// </summary>
    private float targetActionPoints, actionPoints, y;

    private bool isVisible;

    private MaterialPropertyBlock spritePointsPropertyBlock;
    private static int AlphaId;

    private MaterialPropertyBlock actionPointsPropertyBlock;
    private static int PositionId;

    public void SetSize(float size)
    {
        transform.localScale = new Vector3(size, size, size);
    }

    public void SetActionPoints(int points)
    {
        // Maps points onto 0 to 1: 2 gives 1.0, 1 gives 0.5 and 0 gives 0.
        targetActionPoints = points / 2f;        
    }

    public void Show(Vector3 position)
    {
        isVisible = true;
        gameObject.SetActive(true);

        position.y = y;
        transform.position = position;
    }

    public void Hide()
    {
        isVisible = false;
    }

    private void Awake()
    {
        Sprite.color = Color;
        gameObject.SetActive(false);
        // The object starts inactive and fully transparent; Show activates it and the fade-in
        // starts from alpha 0.
        y = transform.position.y;
    }

    private void Update()
    {
        UpdateVisiblity();
        UpdateActionPoints();
    }

    private void UpdateVisiblity()
    {
        if (isVisible)
        {
            Color.a += Time.deltaTime * FadeSpeed;
            if (Color.a > 1)
            {
                Color.a = 1;
            }
        }
        else
        {
            Color.a -= Time.deltaTime * FadeSpeed;
            if (Color.a <= 0)
            {
                Color.a = 0;
                // Deactivating the object at zero alpha also stops Update until Show runs again.
                gameObject.SetActive(false);
            }
        }

        // The property block and the shader property ID are created on first use and reused
        // afterwards.
        if(spritePointsPropertyBlock == null)
        {
            spritePointsPropertyBlock = new MaterialPropertyBlock();
            AlphaId = Shader.PropertyToID("_Alpha");
        }

        spritePointsPropertyBlock.SetFloat(AlphaId, Color.a); 

        Sprite.SetPropertyBlock(spritePointsPropertyBlock);
    }

    private void UpdateActionPoints()
    {
        if(ActionPointsSprite == null)
        {
            return;
        }

        if (targetActionPoints == actionPoints)
        {
            return;
        }

        float actionPointsDistance = Mathf.Abs(targetActionPoints - actionPoints);
        float delta = Time.deltaTime * FadeSpeed;

        // When the remaining gap fits in one frame's step, the value snaps to the target, which
        // keeps it from overshooting back and forth.
        if(actionPointsDistance <= delta)
        {
            actionPoints = targetActionPoints;
        }
        else
        {
            float sign = Mathf.Sign(targetActionPoints - actionPoints);
            actionPoints = actionPoints + sign * delta;
            // Each step is clamped to 0 to 1; with FadeSpeed 5 the value moves 5 units per second
            // toward the target.
            actionPoints = Mathf.Clamp01(actionPoints);
        }

        if (actionPointsPropertyBlock == null)
        {
            actionPointsPropertyBlock = new MaterialPropertyBlock();
            PositionId = Shader.PropertyToID("_Position");
        }

        actionPointsPropertyBlock.SetFloat(PositionId, actionPoints);
        ActionPointsSprite.SetPropertyBlock(actionPointsPropertyBlock);
    }
}
