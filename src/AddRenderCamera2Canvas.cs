/*
 * Points the canvas at the main camera and scales by height on screens less than 1.6 times taller
 * than wide.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddRenderCamera2Canvas : MonoBehaviour {

  private void Awake () {
    GetComponent<Canvas> ().worldCamera = Camera.main;
    CanvasScaler canvasScaler = GetComponent<CanvasScaler> ();
    if (canvasScaler != null) {
      float screenRatio = Screen.height / (float) Screen.width;
      if (screenRatio < 1.6f) {
        canvasScaler.matchWidthOrHeight = 1;
      }
    }
  }
}
