/*
 * Reveals hint images for three informants on a map and can pulse one group. Initialize enables
 * the groups whose clues are bought and fades each newly enabled group in once. SetBlinking picks
 * the group whose alpha Update animates. ClearAll disables all groups and forgets which ones have
 * been faded in.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TacticalMapWithClues : MonoBehaviour
{
    [SerializeField] Image[] Informant1;
    [SerializeField] Image[] Informant2;
    [SerializeField] Image[] Informant3;

    int blinkIndex;
    Image[] blinkHints;
    /// <summary>
    /// An absent key means the group was never faded in, false means it is fading in now, and true
    /// means the fade finished.
    /// </summary>
    Dictionary<int, bool> cluesShown = new Dictionary<int, bool>();
    float blinkTime;
    const float BlinkSpeed = 5;

    public void ClearAll()
    {
        for (int i = 1; i <= 3; i++)
            ToggleHints(i, false);

        cluesShown.Clear();
    }

    public void Initialize(TacticsState state)
    {
        for (int i = 1; i <= 3; i++)
            ToggleHints(i, state.IsClueBought(i));
    }

    /// <summary>
    /// Passing 0 stops blinking. The old group is first set back to opaque white so it is not left
    /// mid-pulse.
    /// </summary>
    public void SetBlinking(int informatIndex)
    {
        if (blinkIndex != 0)
        {
            foreach (var hint in GetInformantHints(blinkIndex))
                hint.color = Color.white;
        }

        blinkIndex = informatIndex;

        if (blinkIndex != 0)
            blinkHints = GetInformantHints(blinkIndex);
    }

    void Update()
    {
        if (blinkIndex == 0)
            return;

        // Blinking waits until this group's fade-in finishes, so the two do not both write the
        // colour.
        if (cluesShown.ContainsKey(blinkIndex) && !cluesShown[blinkIndex])
            return;

        blinkTime += Time.deltaTime * BlinkSpeed;
        // Alpha swings between 0.25 (cos = -1) and 1 (cos = 1). At BlinkSpeed 5, one cycle takes
        // about 1.26 seconds.
        float alpha = 0.25f + (1 + Mathf.Cos(blinkTime)) * 0.375f;

        var color = new Color(1, 1, 1, alpha);
        for (int i = 0; i < blinkHints.Length; i++)
            blinkHints[i].color = color;
    }

    void ToggleHints(int informantIndex, bool enabled)
    {
        SetHints(GetInformantHints(informantIndex), enabled);

        if (enabled)
            StartCoroutine(ShowClue(informantIndex));
    }

    Image[] GetInformantHints(int informantIndex)
    {
        switch (informantIndex)
        {
            case 1:
                return Informant1;
            case 2:
                return Informant2;
            case 3:
                return Informant3;
        }

        return null;
    }

    void SetHints(Image[] objects, bool enabled)
    {
        for (int i = 0; i < objects.Length; i++)
            objects[i].enabled = enabled;
    }

    IEnumerator ShowClue(int index)
    {
        // A group that is already fading or faded is not faded again.
        if (cluesShown.ContainsKey(index))
            yield break;

        var hints = GetInformantHints(index);

        cluesShown.Add(index, false);

        float t = 0;
        while (t < 1)
        {
            t = Mathf.Clamp01(t + Time.deltaTime);

            var color = new Color(1, 1, 1, Mathf.SmoothStep(0, 1, t));
            for (int i = 0; i < hints.Length; i++)
                hints[i].color = color;

            yield return null;
        }

        cluesShown[index] = true;
    }
}
