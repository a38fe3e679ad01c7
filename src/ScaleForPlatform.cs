/*
 * On Awake, applies the inspector scale when the current platform is listed; listing the Windows
 * player also covers both Windows Store app players.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScaleForPlatform : MonoBehaviour
{
    [SerializeField] List <RuntimePlatform> Platforms;
    [SerializeField] Vector3 Scale = new Vector3(1, 1, 1);

    void Awake()
    {
        if (Platforms.Contains(RuntimePlatform.WindowsPlayer)) {
            Platforms.Add( RuntimePlatform.WSAPlayerX86 );
            Platforms.Add( RuntimePlatform.WSAPlayerX64 );
        }

        if (Platforms.Contains(Application.platform)) {
            transform.localScale = Scale;
        }
    }
}
