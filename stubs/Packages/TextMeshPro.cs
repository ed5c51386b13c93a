// Stand-in for TextMeshPro (TMPro): its text, input field and dropdown, with no text rendering.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [SerializeField] string m_text = "";
        public string text { get => m_text; set => m_text = value; }
    }

    /// <summary>Inserts a typed character itself, into text at pos; returns 0 to refuse it.</summary>
    [Serializable]
    public abstract class TMP_InputValidator
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] TMP_InputValidator m_InputValidator;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged => m_OnValueChanged;
        public SubmitEvent onEndEdit => m_OnEndEdit;
        public TMP_InputValidator inputValidator { get => m_InputValidator; set => m_InputValidator = value; }

        public string text
        {
            get => m_Text;
            set
            {
                if (m_Text == value) return;
                m_Text = value ?? "";
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>One typed character: through the validator when there is one.</summary>
        internal void Type(char ch)
        {
            if (m_InputValidator == null) { text += ch; return; }
            string edited = m_Text;
            // The caret is always at the end of the text here, unlike TMP, which passes the
            // caret's actual position to Validate.
            int pos = edited.Length;
            if (m_InputValidator.Validate(ref edited, ref pos, ch) != 0) text = edited;
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        /// <summary>
        /// Setting value fires no event in this stub, unlike TMP's dropdown, whose value setter
        /// invokes onValueChanged.
        /// </summary>
        [SerializeField] int m_Value;

        public List<OptionData> options => m_Options;

        /// <summary>-1 means nothing chosen.</summary>
        public int value { get => m_Value; set => m_Value = Mathf.Clamp(value, -1, m_Options.Count - 1); }
    }
}
