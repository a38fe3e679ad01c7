// Stand-in for UnityEngine.UI.AnimationTriggers (Unity UI): the animator triggers a selectable's states use.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public class AnimationTriggers
    {
        [SerializeField] private string m_NormalTrigger = "Normal";
        [SerializeField] private string m_PressedTrigger = "Pressed";

        public string normalTrigger
        {
            get { return m_NormalTrigger; }
        }

        public string pressedTrigger
        {
            get { return m_PressedTrigger; }
        }
    }
}
