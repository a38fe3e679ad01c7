// Stand-in for TMPro.TMP_FontAsset (TextMesh Pro): a font asset, held and read back.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
