// Stand-in for TextMesh Pro (TMPro): text components (TextMeshProUGUI on canvases, TextMeshPro in the
// world), the input field and the dropdown. They hold what the code sets; the input field's
// onValueChanged calls its listeners when the text changes, as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Center = 514
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        public float alpha
        {
            get { return color.a; }
            set
            {
                var c = color;
                c.a = value;
                color = c;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>Text in the world, drawn by its renderer in a sorting layer.</summary>
    public class TextMeshPro : TMP_Text
    {
        public int sortingLayerID { get; set; }
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string m_Text = string.Empty;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        /// <summary>What was typed; setting it (as typing does) calls onValueChanged when it changes.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public void AddOptions(List<string> optionTexts)
        {
            foreach (var t in optionTexts) options.Add(new OptionData(t));
        }

        public void ClearOptions()
        {
            options.Clear();
        }
    }
}
