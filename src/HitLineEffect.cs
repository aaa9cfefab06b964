using UnityEngine;

/// <summary>
/// Pooled hit effect of the line stage, tinted with the beat point's colour. It parks far behind
/// the view when idle and goes back to its pool once its particles stop.
/// </summary>
public class HitLineEffect : MonoBehaviour
{
    private Vector3 mDefautPosition = new Vector3(0, 0, -10000);
    public PureObjectPool<HitLineEffect> pool;
    ParticleSystem ps;
    bool play;

    void Awake()
    {
        transform.position = mDefautPosition;
        ps = GetComponent<ParticleSystem>();

        Facade.Instance.onMenuSceneLoaded.AddListener(delegate {
            transform.position = mDefautPosition;
        });
    }

    public void PlayEffect(Vector3 position, Color color)
    {
        transform.position = position;
        var main = ps.main;
        main.startColor = color;
        play = true;
        ps.Play();
    }

    void Update()
    {
        if (play && ps.isStopped)
        {
            play = false;
            pool.Recycle(this);
            transform.position = mDefautPosition;
        }
    }
}
