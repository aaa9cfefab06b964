/*
 * Plays a one-shot star effect, made of an animator state and a particle system, at a given
 * position and scale. Update checks Time.time each frame and, once playTime seconds have passed,
 * returns the effect to the static pool and parks it at z = -100. Scene-load events hide it on the
 * menu scene and re-enable it, parked, on the stage scene.
 */
using UnityEngine;

public class DotStar : MonoBehaviour
{
    public static int id = -1;

    public Animator animator;
    public ParticleSystem ps;
    private float startTime;
    public float playTime = 3f;
    public bool playing;

    private void Awake()
    {
        if (id == -1)
        {
            // The state hash is computed only while id is still -1, and every instance shares the
            // result through the static field.
            id = Animator.StringToHash("DotStar");
        }
        Facade.Instance.onMenuSceneLoaded.AddListener(delegate
        {
            gameObject.SetActive(false);
        });
        Facade.Instance.onStageSceneLoaded.AddListener(delegate
        {
            transform.position = new Vector3(0, 0, -100);
            gameObject.SetActive(true);
        });
    }

    public static PureObjectPool<DotStar> pool ;
    public void Play(Vector2 pos, Vector3 scale)
    {
        startTime = Time.time;
        playing = true;
        transform.position = pos;
        transform.localScale = scale;
        // Replays the state from normalized time 0.01 on every call, so the effect restarts even
        // if it is still running.
        animator.Play(id, 0, 0.01f);
        ps.Play();
    }

    private void Update()
    {
        if(playing && Time.time - startTime > playTime)
        {
            playing = false;
            pool.Recycle(this);
            transform.position = new Vector3(0, 0, -100);
        }
    }
}
