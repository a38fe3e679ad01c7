/*
 * Shows the game date in short form: first once the game is initialized, then again whenever
 * UpdateText is called.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class ShiftLabel : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI Text;

    [SerializeField]
    private TextMeshProUGUI Date;

	private IEnumerator Start ()
    {
        yield return new WaitUntil(() => GameManager.GameInitialized);
        UpdateText();
    }

    public void UpdateText()
    {
        Date.text = GameUtilities.DateToStringShort(GameManager.State.Date);
    }
}
