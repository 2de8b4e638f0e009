// Stand-in for the Unity engine's UI components: they keep the state that the game's scripts set and
// read; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        string sText = "";
        public string text { get { return sText; } set { sText = value ?? ""; } }
        public Font font;
        public int fontSize = 14;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize, resizeTextMaxSize;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fFill = 1f;
        public float fillAmount { get { return fFill; } set { fFill = Mathf.Clamp01(value); } }
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class InputField : Behaviour
    {
        string sText = "";
        public string text { get { return sText; } set { sText = value ?? ""; } }
        public bool isFocused { get; private set; }
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { isFocused = false; }
    }

    public class Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        /// <summary>
        /// This is a plain field here: Unity's value setter clamps to the option range and raises
        /// onValueChanged, and neither happens in this stub.
        /// </summary>
        public int value;
    }

    public class Shadow : Behaviour
    {
        public Color effectColor;
        public Vector2 effectDistance;
    }
}
