/*
 * Reshapes a UI Text's initial string for Arabic display once, at Start; later text changes are
 * not fixed.
 */
using ArabicSupport;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Text))]

public class ArabicStaticTextFix : MonoBehaviour {

  void Start () {
    Text textComponent = GetComponent<Text> ();
    textComponent.text = ArabicFixer.Fix (textComponent.text);
  }

}
