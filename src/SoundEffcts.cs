/*
 * Plays the AudioClip through Facade when a Button on the same object is clicked or a Toggle on it
 * is switched on.
 */
using UnityEngine;
using UnityEngine.UI;
public class SoundEffcts : MonoBehaviour
{
    public AudioClip AudioClip;

    // Start is called before the first frame update
    void Start()
    {
        // Listeners are added once, in Start, for whichever of the two components is present.
        if (this.gameObject.GetComponent<Toggle>() != null)
            this.gameObject.GetComponent<Toggle>().onValueChanged.AddListener(PlaySound);
        if (this.gameObject.GetComponent<Button>() != null)
            this.gameObject.GetComponent<Button>().onClick.AddListener(Playsounds);
    }

    public void Playsounds()
    {
        Facade.Instance.PlaySound(AudioClip);
    }
    public void PlaySound(bool isOn)
    {
        // Switching the toggle off plays nothing.
        if (isOn)
            Facade.Instance.PlaySound(AudioClip);
    }

}
