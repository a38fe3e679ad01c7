// Stand-in for TMPro.TMP_TextInfo and TMP_CharacterInfo (TextMesh Pro): the laid-out characters of a text, as plain data.
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
    }

    public struct TMP_CharacterInfo
    {
    }
}
