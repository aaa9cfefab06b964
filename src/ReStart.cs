/*
 * Holds a radius, a start and end time, a direction and an eat flag for a sprite. Change switches
 * canEat and shows one of two crown sprites that are loaded once and shared by every instance.
 */
using UnityEngine;
[RequireComponent(typeof(SpriteRenderer))]
public class ReStart : MonoBehaviour {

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

    public float StartTime;
    public float EndTime;

    [HideInInspector]
    public StageController sc;
    #endregion

    void Start () {
        if(defaultSpr ==null)
        {
            defaultSpr = Facade.Instance.GetSprite("spr_stageCrown");
        }
        if (disableSpr == null)
        {
            disableSpr = Facade.Instance.GetSprite("spr_stageCrownDisabled");
        }
        sr = GetComponent<SpriteRenderer>();
        sqrR = r * r;
    }
    /// <summary>
    /// Needs Start to have run first, since sr is set there.
    /// </summary>
    public void Change(bool b)
    {
        canEat = b;
        sr.sprite = b ? defaultSpr : disableSpr;
    }
    public int Direcation = -1;
}
