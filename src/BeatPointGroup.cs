using UnityEngine;

/// <summary>
/// A run of line-stage beat points that must be hit in order, one after another. It is added to the
/// parent of the points once they exist, so Awake can bind every child to the group.
/// </summary>
public class BeatPointGroup : MonoBehaviour, IBeatPointFinder
{
    /// <summary>
    /// How many points of the group are done; it is also the groupID of the next point to hit.
    /// </summary>
    public int finishCount;

    BeatPoint[] points;

    void Awake()
    {
        points = new BeatPoint[transform.childCount];
        for (int i = 0; i != points.Length; i++)
        {
            points[i] = transform.GetChild(i).GetComponent<BeatPoint>();
            points[i].Attach2Group(this, i);
        }
    }

    public BeatPoint[] FindBeatPoints()
    {
        return points;
    }

    /// <summary>
    /// Scores a hit on a child with the combo bonus, as an ungrouped point does. A child hit out of
    /// order scores nothing and returns false. Finishing the last child plays the perfect effect.
    /// </summary>
    public bool HandleChildHitEvent(BreakLineStageController blsc, int score, int groupID)
    {
        if (groupID != finishCount)
        {
            return false;
        }
        finishCount++;

        var combo = blsc.stageManager.combo;
        var hitType = score == 10 ? ScoreHintType.PERFECT : (score == 8 ? ScoreHintType.NOT_BAD : ScoreHintType.NORMAL);
        score = combo != 0 ? (score + 2 * (combo > 20 ? 20 : combo - 1)) : score;
        if (!blsc.isMiss)
        {
            blsc.ScoreUp(score, new Vector3(blsc.xOffset - blsc.l_r * blsc.pathLenX * .8f, blsc.position.y + .3f, 0),
                Quaternion.Euler(0, 0, -4 * blsc.l_r), hitType);
        }

        if (finishCount == points.Length)
        {
            Facade.Instance.PlayLineStageHitLineEffectPerfect(blsc.position, points[groupID].sr.color, false);
            EventHandler.ExecuteEvent(blsc.skinGO, "SkinPerfect");
        }
        return true;
    }

    public void OnRevive()
    {
        finishCount = 0;
    }
}
