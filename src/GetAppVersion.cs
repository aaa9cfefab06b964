using UnityEngine.UI;
using UnityEngine;
public class GetAppVersion: MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Needs a Text on the same object.
        GetComponent<Text>().text = Application.version;
    }

}
