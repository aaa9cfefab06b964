using UnityEngine;

/// <summary>
/// Pooled tap effect of the snake stage. It parks far behind the view when idle and goes back to
/// its pool once its particles stop.
/// </summary>
public class SnakeTouchAnim : MonoBehaviour
{
    private Vector3 mDefautPosition = new Vector3(0, 0, -10000);
    public PureObjectPool<SnakeTouchAnim> pool;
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

    public void PlayAnim(Vector3 position)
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
            pool.Recycle(this);
            transform.position = mDefautPosition;
        }
    }
}
