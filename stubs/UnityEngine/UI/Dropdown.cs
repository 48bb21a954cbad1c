// Stand-in for Unity's Dropdown: holds its options and the chosen one, and shows the chosen option's text in its caption.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }
        }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;

        public Text captionText
        {
            get
            {
                if (m_CaptionText == null)
                {
                    m_CaptionText = PlaceholderParts.Part<Text>(this, "Label");
                }
                return m_CaptionText;
            }
        }

        public List<OptionData> options
        {
            get { return m_Options; }
        }

        // The index of the chosen option, kept within the options.
        public int value
        {
            get { return m_Value; }
            set
            {
                m_Value = m_Options.Count == 0 ? 0 : Mathf.Clamp(value, 0, m_Options.Count - 1);
                if (captionText != null && m_Options.Count > 0)
                {
                    captionText.text = m_Options[m_Value].text;
                }
            }
        }
    }
}
