// Stand-in for TMPro.TMP_InputField (TextMesh Pro): setting text raises onValueChanged; the text is selected when it gets the focus, so typing replaces it.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text == newText)
                {
                    return;
                }
                m_Text = newText;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>Whether its text is selected, as it is once the field gets the focus (onFocusSelectAll): the next typed key replaces it.</summary>
        [NonSerialized] private bool textSelected;

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            textSelected = true;
        }

        /// <summary>A typed key: it replaces the selected text, else it goes after the text.</summary>
        internal void Append(char input)
        {
            text = (textSelected ? string.Empty : text) + input;
            textSelected = false;
        }
    }
}
