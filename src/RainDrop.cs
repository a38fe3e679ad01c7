/*
 * Animates one rain drop sprite with a trail. Initialize places, scales and aims it. Update then
 * turns its heading by a random angle about z at random intervals, ramping speed back up from half
 * after each turn. The drop stops one second before it is destroyed. Setting Opacity instantiates
 * the trail material, which OnDestroy destroys.
 */
using UnityEngine;

public class RainDrop : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer Head;

	[SerializeField]
	private Sprite RoundHeadSprite;

	[SerializeField]
	private Sprite TrailHeadSprite;

	[SerializeField]
	private TrailRenderer Trail;

	[SerializeField]
	private float RandomAngle = 15f;

	private Vector3 direction;

	private float life;

	private float speed;

	private float timeTillNextChange;

	private Vector3 currentDirection;

	private float opacity = 0.25f;

	private static int TintColorParam;

	private Material trailMaterial;

	public float Opacity
	{
		get
		{
			return opacity;
		}
		set
		{
			opacity = value;
			trailMaterial = Trail.material;
			// The trail gets half the head's alpha, e.g. opacity 0.25 gives 0.125.
			trailMaterial.SetColor(TintColorParam, new Color(1f, 1f, 1f, opacity * 0.5f));
			Head.color = new Color(1f, 1f, 1f, opacity);
		}
	}

	public void Initialize(Vector3 position, float size, Vector3 direction, float life)
	{
		base.transform.position = position;
		base.transform.rotation = Quaternion.LookRotation(direction);
		Trail.startWidth *= size;
		Trail.endWidth *= size;
		Head.transform.localScale *= size;
		this.direction = direction;
		this.life = life;
		TintColorParam = Shader.PropertyToID("_TintColor");
	}

	private void Update()
	{
		life -= Time.deltaTime;
		// Between zero and −1 of life the drop stops moving but stays on screen for one more
		// second.
		if (life <= 0f)
		{
			if (life <= -1f)
			{
				Object.Destroy(base.gameObject);
			}
			return;
		}
		speed += Time.deltaTime;
		speed = Mathf.Clamp01(speed);
		timeTillNextChange -= Time.deltaTime;
		// The timer starts at zero, so the first Update picks a heading. Speed is a 0–1 multiplier
		// on the direction vector, whose length carries the speed chosen by the manager.
		if (timeTillNextChange <= 0f)
		{
			speed = 0.5f;
			currentDirection = Quaternion.AngleAxis(Random.Range(0f - RandomAngle, RandomAngle), new Vector3(0f, 0f, 1f)) * direction;
			timeTillNextChange = Random.Range(0.25f, 2f);
		}
		base.transform.position += currentDirection * speed * Time.deltaTime;
		base.transform.rotation = Quaternion.LookRotation(currentDirection);
	}

	private void OnDestroy()
	{
		if (trailMaterial != null)
		{
			Object.Destroy(trailMaterial);
		}
	}
}
