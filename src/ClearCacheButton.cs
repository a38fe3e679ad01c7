/*
 * Shows a confirmation label for one second, then restores it; the shown code changes only the
 * label text.
 */
using UnityEngine;
using System.Collections;
using TMPro;

// Clear cache button - shows a short confirmation text
class ClearCacheButton : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI Text;

    public void ClearCache()
    {
        StartCoroutine(ClearCacheCoroutine());
    }

    IEnumerator ClearCacheCoroutine()
    {
        Text.text = "Cache Cleared";
        yield return new WaitForSeconds(1f);
        Text.text = "Clear Cache";
    }
}
