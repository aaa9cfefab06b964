using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A tap target of the snake stage, added to a pfb_SnakeBeatPoint instance once it is placed. A
/// tap within r of it scores by distance; sprIndex picks its sprite (0 and 1 alternate, 2 and 3 for
/// the end point), and endless rounds use the endless set.
/// </summary>
public class SnakeBeatPoint : MonoBehaviour
{
    public Vector2 position;
    public float r = 1f;
    public float sqrR;
    public bool flag;
    public SpriteRenderer sr;
    public int sprIndex;
    public UnityEvent onTriggerAction = new UnityEvent();
    bool endless;

    void Awake()
    {
        position = transform.position;
        sqrR = r * r;
        sr = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// sprIndex is set after Awake, so the sprite is applied here.
    /// </summary>
    void Start()
    {
        UpdateSprite();
    }

    void UpdateSprite()
    {
        sr.sprite = Resources.Load<Sprite>((endless ? "spr_SnakeBeatPointEndless" : "spr_SnakeBeatPoint") + sprIndex);
    }

    public void Change2Endless(bool b)
    {
        endless = b;
        UpdateSprite();
    }

    public void OnTigger()
    {
        onTriggerAction.Invoke();
    }
}
