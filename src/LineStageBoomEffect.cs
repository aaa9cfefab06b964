using UnityEngine;

/// <summary>
/// The player's death burst. It plays its particles at the player and deactivates itself through
/// its pool once they stop; Facade waits for that before opening the revive or game over panel.
/// </summary>
public class LineStageBoomEffect : MonoObjectPoolAble
{
    ParticleSystem ps;
    bool play;

    void Awake()
    {
        ps = GetComponent<ParticleSystem>();
    }

    public void PlayEffect(Vector3 position)
    {
        transform.position = position;
        play = true;
        ps.Play();
    }

    void Update()
    {
        if (play && ps.isStopped)
        {
            play = false;
            Recycle();
        }
    }
}
