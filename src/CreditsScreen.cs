/*
 * Scrolls the credits over ScrollTime seconds, then returns to the main menu. Update keeps calling
 * End once the time is up, and End is also public, so the ended flag stops the level from loading
 * twice.
 */
using UnityEngine;

public class CreditsScreen : MonoBehaviour
{
    [SerializeField]
    Credits Credits;

    [SerializeField]
    float ScrollTime = 300;

    float time;
    bool ended;

    public void Awake()
    {
        Credits.Initialize();
        Credits.SetPosition(0);
    }

    private void Update()
    {
        time += Time.deltaTime;

        Credits.SetPosition(time / ScrollTime);

        if (time >= ScrollTime)
        {
            End();
        }
    }

    public void End()
    {
        if (ended)
        {
            return;
        }

        ended = true;
        GameLevelManager.LoadLevel("MainMenu");
    }
}
