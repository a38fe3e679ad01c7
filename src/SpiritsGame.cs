/*
 * Runs a story-scene minigame. After a banner and an announcement sound, enemies spawn on random
 * left or right arcs at shrinking intervals and growing speeds. Each enemy is updated every frame
 * against the cursor position, and the loop ends when any enemy reports HitPlayer, followed by a
 * fade to black. The loop also stalls while the scene lacks focus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpiritsGame : GenericStoryScene<SpiritsGame>
{
	[SerializeField]
	private SpiritEnemy SpiritEnemyTemplate;

	[SerializeField]
	private float MinTimeBetweenEnemies = 3;

	[SerializeField]
	private float MaxTimeBetweenEnemies = 5;
	
	[SerializeField]
	private SpiritsCursor Cursor;
	
	[SerializeField]
	private float MinSpeed = 100;

	[SerializeField]
	private float MaxSpeed = 150;
	
	[SerializeField]
	private Image FadeImage;

	[SerializeField]
	private float GameAcceleration = 1.1f;
	
	[SerializeField]
	private AudioSource AnnouceSound;

	[SerializeField]
	private AudioSource GameOverSound;
	
	[SerializeField]
	private Animator Banner;

	private float timeTillNextEnemy;

	private const float SpawnDistanceX = 1200;
	private const float SpawnDistanceY = 700;

	private List<SpiritEnemy> enemies = new List<SpiritEnemy>();
	private bool gameStarted;
	/// <summary>
	/// Starts at 1 and grows by GameAcceleration per second of play; it multiplies enemy speed and
	/// divides spawn intervals.
	/// </summary>
	private float gameSpeed = 1;

	public static void Show(Action callback)
	{
		Show(AssetCategory.SpiritsGame, callback);
	}

	protected override void OnSceneOpened()
	{
		Cursor.gameObject.SetActive(false);
	}

	public override void Pause()
	{
		Cursor.gameObject.SetActive(false);
		UnityEngine.Cursor.lockState = CursorLockMode.None;
	}

	public override void Resume()
	{
		// gameStarted is set only after the intro wait, so resuming during the banner does not
		// reveal the cursor early.
		if (gameStarted)
		{
			Cursor.gameObject.SetActive(true);
		}
		
		UnityEngine.Cursor.lockState = CursorLockMode.Confined;
		CustomCursor.FadeOut();
	}

	protected override IEnumerator ShowCoroutine()
	{
		CustomCursor.FadeOut();
		UnityEngine.Cursor.lockState = CursorLockMode.Confined;
		var gameOver = false;
		gameSpeed = 1;
		
		Banner.SetTrigger("Show");
		AnnouceSound.Play();
		
		yield return new WaitForSeconds(5.5f);
		
		Cursor.gameObject.SetActive(true);
		gameStarted = true;

		while (!gameOver)
		{
			gameSpeed += Time.deltaTime * GameAcceleration;
			
			timeTillNextEnemy -= Time.deltaTime;
			if (timeTillNextEnemy <= 0)
			{
				SpawnNewEnemy();
			}

			// Cleared every frame and set again by any suffering enemy, so the cursor sound pauses
			// once none is suffering.
			Cursor.HittingSpirits = false;
			for (var i = 0; i < enemies.Count; i++)
			{
				// Destroyed enemies compare equal to null under Unity's equality; they are removed
				// in place and i steps back so the next entry is not skipped.
				if (enemies[i] == null)
				{
					enemies.RemoveAt(i);
					i--;
				}
				else
				{
					enemies[i].UpdateGameplay(Time.deltaTime, Cursor.transform.position);
					if (enemies[i].Suffering)
					{
						Cursor.HittingSpirits = true;
					}

					if (enemies[i].HitPlayer)
					{
						gameOver = true;
						GameOverSound.Play();
						break;
					}
				}
			}

			yield return null;

			while (!HasFocus)
			{
				yield return null;
			}
		}

		var color = FadeImage.color;
		FadeImage.enabled = true;
		FadeImage.transform.SetAsLastSibling();
		
		while (true)
		{
			// Alpha rises by one per second, so a fade from clear takes about a second; Clamp01
			// makes it land exactly on 1 to end the loop.
			color.a = Mathf.Clamp01(color.a + Time.deltaTime);
			FadeImage.color = color;
			
			if (color.a == 1)
			{
				break;
			}

			yield return null;
		}
		
		yield return new WaitForSeconds(1);
		CustomCursor.FadeIn();
		UnityEngine.Cursor.lockState = CursorLockMode.None;
	}

	private void SpawnNewEnemy()
	{
		var t = Instantiate(SpiritEnemyTemplate, SpiritEnemyTemplate.transform.parent, false);
		Vector2 angle;
		
		// Even odds pick the arc around 0 or 180 degrees, each spanning 45 degrees either side;
		// the unit direction is then stretched to an ellipse 1200 wide by 700 high.
		if (UnityEngine.Random.value >= 0.5f)
		{
			angle = OnUnitArc(0, 45);
		}
		else
		{
			angle = OnUnitArc(180, 45);
		}

		angle.Normalize();
		angle.x *= SpawnDistanceX;
		angle.y *= SpawnDistanceY;

		t.transform.localPosition = angle;
		t.gameObject.SetActive(true);
		t.Initialize(UnityEngine.Random.Range(MinSpeed, MaxSpeed) * gameSpeed);
		
		enemies.Add(t);
		// Example: a draw of 4 seconds at gameSpeed 2 means the next spawn comes in 2 seconds.
		timeTillNextEnemy = UnityEngine.Random.Range(MinTimeBetweenEnemies, MaxTimeBetweenEnemies) / gameSpeed;
	}
	
	 static Vector2 OnUnitArc(float angle, float delta)
    {
        float ang = UnityEngine.Random.Range(angle + delta, angle - delta);
        ang = ang * Mathf.Deg2Rad; //convert to radians

        if (ang > 2 * Mathf.PI)
        {
            ang = ang - 2 * Mathf.PI;
        }

        if (ang < 0)
        {
            ang = ang + 2 * Mathf.PI;
        }

        var pointOnUnitCircle = new Vector2(Mathf.Cos(ang), Mathf.Sin(ang));
        return pointOnUnitCircle;
    }

    protected override void CleanUp()
    {
		// Clean up all state that needs to be reset
	    UnityEngine.Cursor.lockState = CursorLockMode.None;
    }

    #region Test Code
    [ContextMenu("Test")]
    void Test()
    {
        TestInEditor();
    }
    #endregion
}
