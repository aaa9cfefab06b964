/*
 * Pooled AudioSource: PlayOnce plays a clip one-shot; Update recycles the object on the first
 * frame nothing is playing.
 */
using UnityEngine;


[RequireComponent(typeof(AudioSource))]
public class AudioSourcePoolAble : MonoObjectPoolAble {

	private AudioSource audioSource;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public bool isPlaying{
		get {return audioSource.isPlaying; }
	}

	public void PlayOnce(AudioClip clip){
        audioSource.PlayOneShot(clip);
	}

	void Update(){
        if(audioSource.isPlaying == false)
        {
            Recycle();
        }
	}

}
