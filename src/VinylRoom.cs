/*
 * The room where the player picks a record before going to the map, registered as a focus group
 * with Map priority. Clicking a cover opens the cover window. Once a record is chosen there, the
 * room locks its controls, tints the disc and starts the player. When playback starts, the chosen
 * music plays and the room fades out to the map. The Go to Map button fades in only while nothing
 * else is happening.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VinylRoom : PriorityFocusGroup
{
    public override UIElementPriority Priority
    {
        get
        {
            return UIElementPriority.Map;
        }
    }

    [SerializeField]
    private CanvasGroup CoversGroup;
    [SerializeField]
    private Image[] Covers;
    [SerializeField]
    private Image Vinyl;
    [SerializeField]
    private VinylPlayer Player;
    [SerializeField]
    private Button GoToMapButton;
    [SerializeField]
    private CanvasGroup GoToMapButtonGroup;
    
    private bool playingVinyl;
    private bool goingToMap;
    
    private void OnEnable()
    {
        CoversGroup.interactable = true;
        for(int i = 0; i < Covers.Length; i++)
        {
            // Covers are filled by index from the database, so it must have at least as many
            // records as there are cover images.
            Covers[i].sprite = VinylDatabase.GetCoverImage(VinylDatabase.Instance.Items[i].Id);
        }

        WindowManager.OnFocusGroupOpened(this);
    }
    
    public void OnCoverSelected(int index)
    {
        // Selection is ignored while leaving, while a record is playing, or while the cover window
        // is already open.
        if (goingToMap || playingVinyl) return;
        if (BaseWindowSingleton<VinylCoverWindow>.Instance.IsOpen) return;
        BaseWindowSingleton<VinylCoverWindow>.Instance.Show(index, (selectedIndex) =>
        {
            WindowManager.OnFocusGroupClosed(this);

            GoToMapButton.interactable = false;
            playingVinyl = true;
            CoversGroup.interactable = false;
            CustomCursor.FadeOut();

            var data = VinylDatabase.Instance.Items[selectedIndex];
            Vinyl.color = data.Color;

            Player.StartPlaying(() =>
            {
                MusicManager.Instance.Play(data.Id);
                GoToMap();
            });
        });
    }

    private void Update()
    {
        if(!BaseWindowSingleton<VinylCoverWindow>.Instance.IsOpen && !playingVinyl && !goingToMap)
        {
            // The alpha moves at 4 per second, so a full fade in or out takes a quarter of a
            // second.
            GoToMapButtonGroup.alpha += Time.deltaTime * 4;
        }
        else
        {
            GoToMapButtonGroup.alpha -= Time.deltaTime * 4;
        }
    }

    public void GoToMap()
    {
        // The flag stops a second fade and level load if this is called again.
        if (goingToMap) return;
        WindowManager.OnFocusGroupClosed(this);
        goingToMap = true;
        CoversGroup.interactable = false;
        ScreenFade.FadeOut(() =>
        {
            CustomCursor.FadeIn();
            GameLevelManager.LoadLevel("Map");
        });
    }
}
