/*
 * On Awake, deactivates its GameObject unless the current platform is listed; listing the Windows
 * player also admits both Windows Store app players.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnableForPlatform : MonoBehaviour
{
    [SerializeField] List <RuntimePlatform> Platforms;

    void Awake()
    {
        if (Platforms.Contains(RuntimePlatform.WindowsPlayer)) {
            Platforms.Add( RuntimePlatform.WSAPlayerX86 );
            Platforms.Add( RuntimePlatform.WSAPlayerX64 );
        }

        if (!Platforms.Contains(Application.platform)) {
            gameObject.SetActive(false);
        }
    }
}
