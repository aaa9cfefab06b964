/*
 * Represents one line-stage marker, hit as a position moves across its vertical span. Where the
 * hit lands within that span sets the score tier and the combo update. Awake caches the marker
 * height and the sprite renderers, and for hit direction 1 it adds a dot sprite that all instances
 * share and that is loaded only once. OnHitPoint hides the marker, marks it finished and advances
 * the controller's index, then scores directly or hands the score to the group set by
 * Attach2Group. OnRevive restores the visible, unfinished state, and IsMiss reports a marker
 * passed without being hit.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityRandom = UnityEngine.Random;

[Serializable]
public class UnityEventVector3 : UnityEvent<Vector3>
{
}

[Serializable]
public class UnityEventFloat : UnityEvent<float>
{
}

public class BeatPoint : MonoBehaviour, IBeatPointFinder
{
	public static readonly Color finishColor = new Color(1f, 1f, 1f, 0.7f);

	private static Sprite sprDotLine = null;
	public static bool inited = false;

	public int pointCount
	{
		get { return 1; }
	}

	[SerializeField] private int m_hitDir = 1;

	public int HitDir
	{
		get { return m_hitDir; }
		set
		{
			m_hitDir = value;
			// A value of 1 gives the default color and any other value gives the combo color.
			sr.color = value == 1 ? BeatPointConst.defaultColor : BeatPointConst.comboColor;
		}
	}

	public BeatPointGroup group { get; private set; }
	public int groupID { get; private set; }

	public void UpdateColor(StageColorConfig.Data data)
	{
		sr.color = group == null ? data.lineNormalPointColor : data.lineComboPointColor;
		if (finish) {
			srGlow.color = finishColor;
		}
	}

	public SpriteRenderer sr;
	public SpriteRenderer dotSr;
	public SpriteRenderer srGlow;
	private float m_ly;
	public bool finish;

	public Color defaultColor;
	public UnityEvent onHitAction;

	Collider2D bpCollider;

	private ScoreHintType mHitType = ScoreHintType.NORMAL;

	public Collider2D mCollider
	{
		get
		{
			if (bpCollider == null)
			{
				bpCollider = GetComponent<Collider2D>();
			}
			return bpCollider;
		}
	}

	[ContextMenu("SyncCollider")]
	public void SyncCollider()
	{
		// The edge collider runs vertically through the local origin, centered on the child
		// sprite's height.
		sr = transform.GetChild(0).GetComponent<SpriteRenderer>();
		float ly = sr.size.y;
		EdgeCollider2D edge = GetComponent<EdgeCollider2D>();
		edge.points = new Vector2[]
		{
			new Vector2(0, ly / 2),
			new Vector2(0, ly / -2)
		};
	}

	public void SetLen(float len)
	{
		sr = transform.GetChild(0).GetComponent<SpriteRenderer>();
		// The widths are fixed, and the glow is 0.154688 longer than the line so it extends past
		// both ends.
		sr.size = new Vector2(0.203125f, len);
		srGlow = GetComponent<SpriteRenderer>();
		srGlow.size = new Vector2(0.375f, 0.154688f + len);
		EdgeCollider2D edge = GetComponent<EdgeCollider2D>();
		edge.points = new Vector2[]
		{
			new Vector2(0, len / 2),
			new Vector2(0, len / -2)
		};
	}

	private void Awake()
	{
		// This reads the serialized sr before it is reassigned below; the height drives both
		// IsMiss and the hit ratio.
		m_ly = sr.bounds.size.y;
		defaultColor = Color.white;
		srGlow = GetComponent<SpriteRenderer>();
		srGlow.color = defaultColor;
		sr = transform.GetChild(0).GetComponent<SpriteRenderer>();

		// The static flag makes the dot sprite load once for all markers.
		if (!inited)
		{
			sprDotLine = Resources.Load<Sprite>("spr_line_dot");
			inited = true;
		}

		if (m_hitDir == 1)
		{
			dotSr = new GameObject().AddComponent<SpriteRenderer>();
			dotSr.sortingOrder = 2;
			dotSr.sprite = sprDotLine;
			dotSr.transform.parent = sr.transform;
			dotSr.transform.localPosition = Vector3.zero;
			dotSr.transform.localScale = new Vector3(0.68f, 0.68f, 1f);
		}
	}

	public GameObject tapGo;

	public void OnRevive()
	{
		finish = false;
		srGlow.color = defaultColor;
		sr.enabled = true;
		// dotSr exists only if m_hitDir was 1 when Awake ran.
		if (m_hitDir == 1)
		{
			dotSr.enabled = true;
		}
		if (group != null)
		{
			group.OnRevive();
		}
	}

	private Color mCurrentColor;

	public void Attach2Group(BeatPointGroup group, int id)
	{
		this.group = group;
		this.groupID = id;
	}

	public bool IsMiss(BreakLineStageController blsc, float y)
	{
		// A miss means y has passed the top edge (center plus half the height) while the marker is
		// still unfinished.
		return y > this.transform.position.y + m_ly * .5f && !finish;
	}


	public BeatPoint[] FindBeatPoints()
	{
		return new[] {this};
	}

	public static int delay4Vibration = 3;

	public bool OnHitPoint(BreakLineStageController blsc, float y, bool init = false)
	{
		if (blsc == null)
		{
			return false;
		}
		// With init set, this scores zero and plays the perfect effect at z -1000 without
		// marking the marker finished or touching the combo.
		if (init)
		{
			blsc.ScoreUp(0, new Vector3(blsc.xOffset - blsc.l_r * blsc.pathLenX * .8f, y + .3f, 0), 
				Quaternion.Euler(0, 0, -4 * blsc.l_r),
				ScoreHintType.NORMAL);

			Facade.Instance.PlayLineStageHitLineEffectPerfect(new Vector3(0, 0, -1000), this.sr.color, init);

			return false;
		}

		if (tapGo != null)
		{
			tapGo.SetActive(false);
		}
		onHitAction.Invoke();
		srGlow.color = finishColor;
		sr.enabled = false;
		if (m_hitDir == 1)
		{
			dotSr.enabled = false;
		}
		// The ratio is 0 at the bottom edge and 1 at the top. For example, center 5, height 2 and
		// y 5.4 give (5.4 - 4) / 2 = 0.7, which scores 8 as NOT_BAD.
		var rat = (y - (this.transform.position.y - m_ly * .5f)) / m_ly;
		int score = 0;
		mHitType = ScoreHintType.NORMAL;
		// Only the middle band raises the combo; every other band resets it. Ratios outside 0..1
		// fall through to 2 points.
		if (rat >= .35 && rat <= .65)
		{
			score = 10;
			mHitType = ScoreHintType.PERFECT;
			Facade.Instance.UpdateStageCombo(blsc.stageManager.combo + 1);
		}
		else if ((rat > .65f && rat <= .7f) || (rat < .35 && rat >= .3f))
		{
			score = 8;
			mHitType = ScoreHintType.NOT_BAD;
			Facade.Instance.UpdateStageCombo(0);
		}
		else if ((rat > .7f && rat <= .8f) || (rat < .3f && rat >= .2f))
		{
			score = 6;
			Facade.Instance.UpdateStageCombo(0);
		}
		else if ((rat > .8f && rat <= .9f) || (rat < .2f && rat >= .1f))
		{
			score = 4;
			Facade.Instance.UpdateStageCombo(0);
		}
		else
		{
			score = 2;
			Facade.Instance.UpdateStageCombo(0);
		}

		// The index advances only on the first hit, and a repeat hit on an ungrouped marker
		// returns false without scoring.
		var wasFinished = finish;
		if (!finish) {
			blsc.beatPointIndex++;
		}
		finish = true;

		if (group == null)
		{
			if (wasFinished) {
				return false;
			}
			// With combo 5 the bonus is 2 * 4 = 8. Any combo above 20 adds a fixed 40.
			score = (blsc.stageManager.combo != 0) ? (score + 2 * (blsc.stageManager.combo > 20 ? 20 : blsc.stageManager.combo - 1)) : score;

			// While the controller's isMiss is set, no score is added, but effects still play.
			if (!blsc.isMiss)
			{
				blsc.ScoreUp(score, new Vector3(blsc.xOffset - blsc.l_r * blsc.pathLenX * .8f, y + .3f, 0), 
					Quaternion.Euler(0, 0, -4 * blsc.l_r),
					mHitType);
			}

			if (mHitType == ScoreHintType.PERFECT)
			{
				if (Facade.Instance)
					Facade.Instance.PlayLineStageHitLineEffectPerfect(blsc.position, this.sr.color, false);
				EventHandler.ExecuteEvent(blsc.skinGO, "SkinPerfect");

				Vibration.VibrateDelay(15, delay4Vibration);
			}
			else
			{
				if (Facade.Instance)
					Facade.Instance.PlayLineStageHitLineEffect(blsc.position, blsc.l_r, this.sr.color);
			}

			return true;
		}
		// Grouped markers always use the regular hit effect, and the group decides the return
		// value.
		Facade.Instance.PlayLineStageHitLineEffect(blsc.position, blsc.l_r, this.sr.color);

		return group.HandleChildHitEvent(blsc, score, groupID);
	}
}
