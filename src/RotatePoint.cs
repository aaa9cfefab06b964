/*
 * Same data as ReStart: a radius, a time window, a direction and an eat flag. Change swaps between
 * two shared crown sprites loaded by the first instance to start, and Update does nothing.
 */
using UnityEngine;
[RequireComponent(typeof(SpriteRenderer))]
public class RotatePoint : MonoBehaviour
{

    #region 组件信息
    SpriteRenderer sr;
    #endregion
    #region 公共属性
    /// <summary>
    /// 半径。
    /// </summary>
    public float r = 0.2f;
    float sqrR = 0.09f;
    public bool canEat = true;
    static Sprite defaultSpr;
    static Sprite disableSpr;
    #endregion


    public int Direcation;
    public float StartTime;
    public float EndTime;

    [HideInInspector]
    public StageController sc;

    void Start()
    {
        if (defaultSpr == null)
        {
            defaultSpr = Facade.Instance.GetSprite("spr_stageCrown");
        }
        if (disableSpr == null)
        {
            disableSpr = Facade.Instance.GetSprite("spr_stageCrownDisabled");
        }
        sr = GetComponent<SpriteRenderer>();
        // sqrR starts at 0.09 and is replaced here by the squared radius, so r 0.2 gives 0.04.
        sqrR = r * r;
    }
    public void Change(bool b)
    {
        canEat = b;
        sr.sprite = b ? defaultSpr : disableSpr;
    }

    void Update()
    {
    }
}
