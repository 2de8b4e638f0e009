/*
 * Styles a UI Text on each enable according to its category: heading, body and small text each get
 * a font from Resources and a size that also caps best-fit resizing, and headings also get a black
 * drop shadow. NONE leaves the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
public class TextFontController : MonoBehaviour
{
    public TextType eType;
    public enum TextType
    {
        NONE = 0,
        HEADING,
        BODY,
        SMALL_TEXT
    }

    UnityEngine.UI.Text txtText;
    Font fontHeader;
    Font fontBody;
    int iHeadingFontSize = 90;
    int iBodyFontSize = 65;
    int iSmallTextFontSize = 50;

    void OnEnable()
    {
        // Both fields load the same font asset path, so headings and body text share one font and
        // differ only in size and shadow.
        fontHeader = Resources.Load("Font/POPPINS-SEMIBOLD_0") as Font;
        fontBody = Resources.Load("Font/POPPINS-SEMIBOLD_0") as Font;
        txtText = GetComponent<Text>();
        SetText();
    }

    void SetText()
    {
        switch (eType)
        {
            case TextType.HEADING:
                txtText.font = fontHeader;
                SetSize(iHeadingFontSize, true);
                AddShadow();
                break;
            case TextType.BODY:
                txtText.font = fontBody;
                SetSize(iBodyFontSize, true);
                break;
            case TextType.SMALL_TEXT:
                txtText.font = fontBody;
                SetSize(iSmallTextFontSize, true);
                break;
        }

    }

    void AddShadow()
    {
        Shadow shadow = gameObject.GetComponent<Shadow>();
        // Reuses an existing Shadow so repeated enables do not stack extra shadows.
        if (shadow == null)
        {
            shadow = gameObject.AddComponent<Shadow>();
        }

        shadow.effectColor = new Color(0f, 0f, 0f, 1f);
        shadow.effectDistance = new Vector2(5f, -1f);
    }

    void SetSize(int _iFontsize, bool _BIsBestFit)
    {
        txtText.fontSize = _iFontsize;
        txtText.resizeTextForBestFit = _BIsBestFit;
        // With best fit on, the text shrinks between 20 and the requested size; e.g. a heading can
        // scale from 90 down to 20 to fit its rect.
        if (_BIsBestFit == true)
        {
            txtText.resizeTextMinSize = 20;
            txtText.resizeTextMaxSize = _iFontsize;
        }
    }

}
