// Stand-in for TextMeshPro (TMPro): texts as plain data; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { Center }

    public class TMP_Text : Component
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
        public float fontSize = 36f;
        public Color color;
        public TextAlignmentOptions alignment;
    }
}
