using UnityEngine;

/// <summary>
/// Pooled grade popup ("Perfect", "Perfect x5"). It fades out over time seconds, then parks far
/// behind the view and goes back to the pool that made it.
/// </summary>
public class GotScoreHintAnim : MonoBehaviour
{
    private Vector3 mDefautPosition = new Vector3(0, 0, -10000);
    public PureObjectPool<GotScoreHintAnim> pool;
    public TextMesh textMesh;
    public float time = 0.6f;
    float timeCount;
    bool play;

    void Awake()
    {
        transform.position = mDefautPosition;
    }

    public void PlayAnim(Vector3 position, Quaternion rotation, string text)
    {
        textMesh.text = text;
        textMesh.color = Color.white;
        transform.position = position;
        transform.rotation = rotation;
        timeCount = 0;
        play = true;
    }

    void Update()
    {
        if (!play)
        {
            return;
        }
        timeCount += Time.deltaTime;
        textMesh.color = new Color(1f, 1f, 1f, 1f - timeCount / time);
        if (timeCount >= time)
        {
            play = false;
            pool.Recycle(this);
            transform.position = mDefautPosition;
        }
    }
}
