/*
 * Holds a LocalizationText reference and a helper that measures a string's width for a Text's
 * font, size and style by summing each character's advance.
 */
using UnityEngine;
using UnityEngine.UI;

public class MByText : MonoBehaviour
{
    public LocalizationText LocalizationText;



    private void Start()
    {
    }

    private float CalculateLengthOfText(string message, Text tex)
    {
        int totalLength = 0;

        Font myFont = tex.font;
        // Glyphs are requested into the font texture first, since GetCharacterInfo only reports
        // characters already there.
        myFont.RequestCharactersInTexture(message, tex.fontSize, tex.fontStyle);
        CharacterInfo characterInfo = new CharacterInfo();

        char[] arr = message.ToCharArray();
        foreach (char c in arr)
        {
            myFont.GetCharacterInfo(c, out characterInfo, tex.fontSize);
            totalLength += characterInfo.advance;
        }
        return totalLength;
    }
}
