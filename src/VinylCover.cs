/*
 * One record in the vinyl selection, showing its cover, title, artist, review and disc colour for
 * an id. Its animator flips between the front and the back of the cover, and it can play a vinyl
 * reveal. ShowVinylEnded must be called when that reveal ends so that its callback runs once.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VinylCover : MonoBehaviour
{
    [SerializeField]
    private Animator Animator;
    [SerializeField]
    private Image Cover;
    [SerializeField]
    private Image Vinyl;
    [SerializeField]
    private TextMeshProUGUI Title;
    [SerializeField]
    private TextMeshProUGUI Artist;
    [SerializeField]
    private TextMeshProUGUI Review;

    private Action showVinylCallback;

    public void Initialized(string id)
    {
        Cover.sprite = VinylDatabase.GetCoverImage(id);
        // Each text is looked up with the id followed by a suffix, for example an id with "_TITLE"
        // appended for the title.
        Title.text = TextDatabase.Localize(id + "_TITLE");
        Artist.text = TextDatabase.Localize(id + "_ARTIST");
        Review.text = TextDatabase.Localize(id + "_REVIEW");
        Vinyl.color = VinylDatabase.Instance[id].Color;
    }

    public void ShowCover()
    {
        Animator.SetBool("IsShowingCover", true);
    }

    public void ShowBack()
    {
        Animator.SetBool("IsShowingCover", false);
    }

    public void ShowVinyl(Action callback)
    {
        showVinylCallback = callback;
        Animator.SetTrigger("ShowVinyl");
    }

    public void ShowVinylEnded()
    {
        var call = showVinylCallback;
        // The callback is cleared before the call, so each reveal runs its callback once.
        showVinylCallback = null;
        if(call != null)
        {
            call();
        }
    }
}
