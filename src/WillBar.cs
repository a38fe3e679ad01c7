/*
 * Shows a will value as lit bars, starting at 5. Reaching 7 or more hides all bars, shows a block
 * bar and ignores any later change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WillBar : MonoBehaviour {
    [SerializeField] private List<GameObject> Bars;
    [SerializeField] private GameObject BlockBar;

    private bool willBlocked;
    private int willPoints;

    private void Awake() {
        willPoints = 5;
        willBlocked = false;
    }

    /// <summary>
    /// Works from the difference to the stored value; for example, going from 5 to 3 gives -2, and
    /// a zero difference takes the subtract path.
    /// </summary>
    public void ChangeWill(int newValue) {
        int change = newValue - willPoints;

        if (change > 0) {
            AddWillPoints(change);
        } else {
            SubstractWillPoints(change);
        }
    }

    private void AddWillPoints(int change) {
        if (willBlocked) {
            return;
        }

        willPoints += change;

        if (willPoints >= 7) {
            foreach (GameObject bar in Bars) {
                bar.SetActive(false);
            }

            BlockBar.SetActive(true);
            willBlocked = true;
        } else {
            // Both the object and its Image are enabled here because lowering will only disables
            // the Image.
            for (int i = 0; i < willPoints; i++) {
                Bars[i].SetActive(true);
                Bars[i].GetComponent<Image>().enabled = true;
            }
        }
    }

    private void SubstractWillPoints(int change) {
        if (willBlocked) {
            return;
        }

        willPoints += change;

        for (int i = Bars.Count - 1; i >= willPoints; i--) {
            Bars[i].GetComponent<Image>().enabled = false;
        }
    }
}
