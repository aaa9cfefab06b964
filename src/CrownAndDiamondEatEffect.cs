/*
 * Pooled particle effect: PlayEffect moves it into place and plays it, and Update recycles it once
 * stopped and parks it far off-screen.
 */
using UnityEngine;

public class CrownAndDiamondEatEffect : MonoBehaviour
{
    private Vector3 mDefautPosition = new Vector3(0, 0, -10000);
    public PureObjectPool<CrownAndDiamondEatEffect> pool;
    ParticleSystem ps;
    bool play;

    void Awake()
    {
        transform.position = mDefautPosition;
        ps = GetComponent<ParticleSystem>();
        ps.Play();

        Facade.Instance.onMenuSceneLoaded.AddListener(delegate {
            transform.position = mDefautPosition;
        });
    }

    public void PlayEffect(Vector3 position)
    {
        transform.position = position;
        play = true;
        ps.Play();
    }

    void Update()
    {
        // The play flag limits recycling to runs started by PlayEffect, not the one started in
        // Awake.
        if (play && ps.isStopped)
        {
            play = false;
            pool.Recycle(this);
            transform.position = mDefautPosition;
        }
    }
}
