/*
 * Scales the transform uniformly in X and Y to GameSettings.Current.SafeArea, leaving Z at 1. It
 * checks every frame but writes the scale only when the value differs from the last one applied,
 * starting from 1.
 */
using UnityEngine;

public class SafeAreaRoot : MonoBehaviour
{
    private float safeArea = 1f;

    private void Update()
    {
        if(GameSettings.Current == null)
        {
            return;
        }

        if(GameSettings.Current.SafeArea == safeArea)
        {
            return;
        }

        safeArea = GameSettings.Current.SafeArea;

        transform.localScale = new Vector3(safeArea, safeArea, 1f);
    }
}
