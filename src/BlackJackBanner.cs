/*
 * Fills the black jack result window from a BlackJackGame's scores and opponent. ShowRoundResults
 * shows the thinking portraits, the opponent's surname and score images, while ShowGameResults
 * switches to won or lost portraits and hides names and scores in favour of one localized winner
 * line. Both methods reset the shared timer and open the window, and Update closes it two seconds
 * after it is completely open; BlackJackGame waits while the banner IsOpen, so this timed close is
 * what lets the match continue.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// The final result window which is shown on round and game results
public class BlackJackBanner : BaseWindowSingleton<BlackJackBanner>
{
    [SerializeField]
    private Image CopPortrait;
    [SerializeField]
    private TextMeshProUGUI CopName;
    [SerializeField]
    private Image CopScore;
    [SerializeField]
    private Image JackPortrait;
    [SerializeField]
    private TextMeshProUGUI JackName;
    [SerializeField]
    private Image JackScore;
    [SerializeField]
    private TextMeshProUGUI GameResults;

    private float time;

    // Show round results
    public void ShowRoundResults(BlackJackGame blackJack)
    {
        // Reset before opening so a banner reopened right after closing gets the full two seconds
        // again.
        time = 0f;

        Open();

        CopPortrait.sprite = GameAssetBundleManager.Load<Sprite>(
            AssetCategory.BlackJack, blackJack.Opponent.Gender == GenderTypes.Male ? "MaleCopThinking" : "FemaleCopThinking");
        CopName.gameObject.SetActive(true);
        CopName.text = blackJack.Opponent.Surname;
        // A score image is shown only for a positive score, whose sprite name is built from the
        // number, e.g. score 3 loads "Score3".
        CopScore.gameObject.SetActive(blackJack.OpponentScore > 0);
        if (blackJack.OpponentScore > 0)
        {
            CopScore.sprite = GameAssetBundleManager.Load<Sprite>(
                AssetCategory.BlackJack, "Score" + blackJack.OpponentScore);
        }

        JackPortrait.sprite = GameAssetBundleManager.Load<Sprite>(
            AssetCategory.BlackJack, "JackThinking");
        JackName.gameObject.SetActive(true);
        JackScore.gameObject.SetActive(blackJack.PlayerScore > 0);
        if (blackJack.PlayerScore > 0)
        {
            JackScore.sprite = GameAssetBundleManager.Load<Sprite>(
                AssetCategory.BlackJack, "Score" + blackJack.PlayerScore);
        }

        GameResults.gameObject.SetActive(false);
    }

    // Show game results (who won in the game)
    public void ShowGameResults(BlackJackGame blackJack)
    {
        time = 0f;

        Open();

        // Only a strictly higher player score counts as a win; equal scores fall to the
        // opponent-won branch.
        bool playerWon = blackJack.PlayerScore > blackJack.OpponentScore;
        string copSpriteName = string.Empty;
        if (playerWon)
        {
            copSpriteName = blackJack.Opponent.Gender == GenderTypes.Male ? "MaleCopLost" : "FemaleCopLost";
        }
        else
        {
            copSpriteName = blackJack.Opponent.Gender == GenderTypes.Male ? "MaleCopWon" : "FemaleCopWon";
        }

        CopPortrait.sprite = GameAssetBundleManager.Load<Sprite>(
            AssetCategory.BlackJack, copSpriteName);

        JackPortrait.sprite = GameAssetBundleManager.Load<Sprite>(
            AssetCategory.BlackJack, playerWon ? "JackWon" : "JackLost");

        CopName.gameObject.SetActive(false);
        CopScore.gameObject.SetActive(false);

        JackName.gameObject.SetActive(false);
        JackScore.gameObject.SetActive(false);

        GameResults.gameObject.SetActive(true);
        // The localized format receives the winner's name: the localized "JacksName" text when the
        // player won, otherwise the opponent's surname.
        GameResults.text = string.Format(TextDatabase.Localize("BlackJackResultText"),
            playerWon ? TextDatabase.Localize("JacksName") : blackJack.Opponent.Surname);
    }

    protected override void Update()
    {
        // The timer does not run during the opening transition, so the two seconds count from the
        // moment the window is completely open.
        if (!CompletelyOpen)
        {
            return;
        }

        time += Time.deltaTime;
        if (time >= 2f)
        {
            Close();
        }
    }
}
