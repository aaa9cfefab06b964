/*
 * Plays the inherited hit animation and sets its text to the localized Perfect label, with the
 * combo count appended.
 */
using ArabicSupport;
using UnityEngine;

public class PerfectHint : ScaleAndColorAnim
{
    public void PlayAnim(Vector3 position,Quaternion rotation,int combo)
    {
        if (Facade.LogEnabled)
        {
            Debug.LogError(ArabicFixer.Fix(SimpleLocalization.Instance.GetTextFixArabic("Perfect")));
        }
        PlayAnim(position, rotation);

        // Combo 0 or 1 shows only the label, while combo 3 shows the label followed by " x3".
        if (combo < 2)
        {
            textMesh.text = ArabicFixer.Fix(SimpleLocalization.Instance.GetTextFixArabic("Perfect"));
        }
        else
        {
            textMesh.text = ArabicFixer.Fix(SimpleLocalization.Instance.GetTextFixArabic("Perfect"))+" x"+combo.ToString();
        }
    }
}
