/*
 * Holds serialized references to a skill icon and a start screen, with a public OnClick handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class TacticsSkillSlot : MonoBehaviour
{
    [SerializeField] private Image SkillIcon = null;
    [SerializeField] private TacticsStartScreen StartScreen = null;

    public void OnClick()
    {
        
    }
}
