/*
 * Deactivates its own GameObject in Awake; nothing in this class turns it back on.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class PS4UserInfo : MonoBehaviour
{
    [SerializeField] RawImage Picture;
    [SerializeField] TextMeshProUGUI Text;

    void Awake()
    {
        gameObject.SetActive(false);
    }
}
