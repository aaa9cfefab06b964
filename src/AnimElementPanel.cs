/*
 * Builds ActionQueue node chains that animate a reward amount flying from a start point to a UI
 * target as four pooled sprites. Each Get*Node method splits the amount into four shares and
 * scatters each sprite to a fixed offset. It then flies the sprite to the target, credits its
 * share to Facade on arrival, returns the sprite to its pool, and pulses the target with a scale
 * animation. The static arrays are indexed 0 to 3 by sprite, so each must keep four entries. Awake
 * creates the pools and the deduct-heart image from loaded prefabs.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimElementPanel : MonoBehaviour {

	/// <summary>
	/// Offset each sprite scatters to before flying; index i pairs with diamondSize[i] and
	/// flyMove2PlayerItemDelay[i].
	/// </summary>
	public static Vector3[] disperseOffset = {
		new Vector3(53f,53f),
		new Vector3(-50f,40f),
		new Vector3(45f,-45f),
		new Vector3(-30f,-40f)
	};

	public static Vector3[] diamondSize = {
		new Vector3(1.3f, 1.3f, 1f),
		new Vector3(1.1f, 1.1f, 1f),
		new Vector3(0.9f, 0.9f, 1f),
		new Vector3(1f, 1f, 1f)
	};

	/// <summary>
	/// Multiplied by 0.2 where used, so the fly moves actually receive 0.02, 0.06, 0.05 and 0.08.
	/// </summary>
	public static float[] flyMove2PlayerItemDelay = {
		0.1f,
		0.3f,
		0.25f,
		0.4f
	};

    public GameObjectPool flyDiamondPool;
	public Image heart4Deduct;

    public GameObjectPool flyHeartPool;
    public GameObjectPool flyRevivePool;

    /// <summary>
    /// Also used for the revive and energy flights. Fly duration is distance divided by
    /// flyDiamondMoveSpeed, so a speed of 0 makes the duration infinite, or NaN when the distance
    /// is also 0.
    /// </summary>
    public float flyDiamondDisperseTime;
	public float flyDiamondMoveSpeed;

	public AnimationCurve diamondAnimCurve;


    // Use this for initialization
    void Awake () {
        // Pooled sprites are parented under this panel's transform.
        flyDiamondPool = new GameObjectPool(Facade.Instance.ResourcesLoad<GameObject>("pfb_flyDiamond"),transform);
        flyHeartPool = new GameObjectPool(Facade.Instance.ResourcesLoad<GameObject>("pfb_flyEnergy"), transform);
        flyRevivePool = new GameObjectPool(Facade.Instance.ResourcesLoad<GameObject>("pfb_flyRevive"), transform);
		heart4Deduct = Instantiate(Facade.Instance.ResourcesLoad<Image>("pfb_Heart4Deduct"), transform);
    }


    /// <summary>
    /// 飞金币
    /// </summary>
    /// <returns></returns>
    public ActionQueue.Node GetFlyDiamondNode(Vector3 targetPos, Vector3 startPos, int diamondCount, Transform targetTransf)
	{
		// The first three sprites get diamondCount/4 and the last also takes the remainder.
		// Example: 10 gives 2,2,2,4; 3 gives 0,0,0,3, so three sprites still fly but credit
		// nothing.
		int remainder = diamondCount % 4;
		int[] diamondCountPerFly = new[] {diamondCount/4, diamondCount/4, diamondCount/4, diamondCount/4 + remainder};

		ActionQueue.Node retNode = new ActionQueue.Node();

		// Per sprite the chain is scatter node, then fly node, then scale node, each attached
		// after the previous; all four scatter nodes hang off retNode.
		for(int i=0;i!=4;i++){
			
			GameObject flyDiamond = flyDiamondPool.AllocateDontActive();
			flyDiamond.transform.localScale = diamondSize[i];

			MoveAction disperseMove = new MoveAction();

			Vector3 start = startPos;
			Vector3 end = startPos + disperseOffset[i];
			disperseMove.Init(flyDiamond.transform, flyDiamondDisperseTime, start, end, false, null, false);

			ActionQueue.Node moveNode0 = new ActionQueue.Node();
			moveNode0.PushAction (disperseMove.Update);

			retNode.Attacth2SelfNextNode (moveNode0);

			MoveAction flyMove = new MoveAction ();
			// Example: a distance of 300 at a speed of 600 gives a 0.5 flight.
			float timeCount = Vector3.Distance (end, targetPos) / flyDiamondMoveSpeed;

			// Copied into a per-iteration local because a for-loop variable i is shared across
			// iterations, so a closure reading diamondCountPerFly[i] would see its final value.
			int gotRewardCount = diamondCountPerFly [i];
			flyMove.Init (flyDiamond.transform, timeCount, end, targetPos, false, () => {

				// Credit is given per sprite on arrival, so the full diamondCount is added only
				// after all four land.
				Facade.Instance.DiamondUP(gotRewardCount);

				flyDiamondPool.Recycle(flyDiamond);

				Facade.Instance.PlaySound ("ManyDiamond");

			}, false, flyMove2PlayerItemDelay[i] * 0.2f);

			ActionQueue.Node moveNode = new ActionQueue.Node();
			moveNode.PushAction(flyMove.Update);
			moveNode0.Attacth2SelfNextNode(moveNode);

			ScaleAction scaleAction = new ScaleAction ();
			// Pulses targetTransf over 0.15 after each landing, so the target pulses once per
			// sprite.
			scaleAction.Init (0.15f, diamondAnimCurve, diamondAnimCurve, null, targetTransf);

			moveNode.Attacth2SelfNextNode (new ActionQueue.Node ().PushAction (scaleAction.Update));
		}

		return retNode;
	}


    /// <summary>
    /// 飞激情框rp
    /// </summary>
    public ActionQueue.Node GetFlyReviveNode(Vector3 targetPos, Vector3 startPos, int reviveCount, Transform targetTransf)
    {
        int remainder = reviveCount % 4;
        int[] countPerFly = new[] { reviveCount / 4, reviveCount / 4, reviveCount / 4, reviveCount / 4 + remainder };

        ActionQueue.Node retNode = new ActionQueue.Node();

        for (int i = 0; i != 4; i++)
        {

            GameObject flyRevive = flyRevivePool.AllocateDontActive();
            flyRevive.transform.localScale = diamondSize[i];

            MoveAction disperseMove = new MoveAction();

            Vector3 start = startPos;
            Vector3 end = startPos + disperseOffset[i];
            disperseMove.Init(flyRevive.transform, flyDiamondDisperseTime, start, end, false, null, false);

            ActionQueue.Node moveNode0 = new ActionQueue.Node();
            moveNode0.PushAction(disperseMove.Update);

            retNode.Attacth2SelfNextNode(moveNode0);

            MoveAction flyMove = new MoveAction();
            float timeCount = Vector3.Distance(end, targetPos) / flyDiamondMoveSpeed;

            int gotRewardCount = countPerFly[i];
            flyMove.Init(flyRevive.transform, timeCount, end, targetPos, false, () => {

                Facade.Instance.ReviveUP(gotRewardCount);

                flyRevivePool.Recycle(flyRevive);

                Facade.Instance.PlaySound("ManyDiamond");

            }, false, flyMove2PlayerItemDelay[i] * 0.2f);

            ActionQueue.Node moveNode = new ActionQueue.Node();
            moveNode.PushAction(flyMove.Update);
            moveNode0.Attacth2SelfNextNode(moveNode);

            ScaleAction scaleAction = new ScaleAction();
            scaleAction.Init(0.15f, diamondAnimCurve, diamondAnimCurve, null, targetTransf);

            moveNode.Attacth2SelfNextNode(new ActionQueue.Node().PushAction(scaleAction.Update));
        }

        return retNode;

    }


    /// <summary>
    /// 飞Energy
    /// </summary>
    public ActionQueue.Node GetFlyEnergyNode(Vector3 targetPos, Vector3 startPos, int energyCount, Transform targetTransf)
    {
        int remainder = energyCount % 4;
        int[] countPerFly = new[] { energyCount / 4, energyCount / 4, energyCount / 4, energyCount / 4 + remainder };

        ActionQueue.Node retNode = new ActionQueue.Node();

        for (int i = 0; i != 4; i++)
        {

            GameObject flyHeart = flyHeartPool.AllocateDontActive();
            flyHeart.transform.localScale = diamondSize[i];

            MoveAction disperseMove = new MoveAction();

            Vector3 start = startPos;
            Vector3 end = startPos + disperseOffset[i];
            disperseMove.Init(flyHeart.transform, flyDiamondDisperseTime, start, end, false, null, false);

            ActionQueue.Node moveNode0 = new ActionQueue.Node();
            moveNode0.PushAction(disperseMove.Update);

            retNode.Attacth2SelfNextNode(moveNode0);

            MoveAction flyMove = new MoveAction();
            float timeCount = Vector3.Distance(end, targetPos) / flyDiamondMoveSpeed;

            int gotRewardCount = countPerFly[i];
            flyMove.Init(flyHeart.transform, timeCount, end, targetPos, false, () => {

                Facade.Instance.EnergyUP(gotRewardCount);

                flyHeartPool.Recycle(flyHeart);

                Facade.Instance.PlaySound("ManyDiamond");

            }, false, flyMove2PlayerItemDelay[i] * 0.2f);

            ActionQueue.Node moveNode = new ActionQueue.Node();
            moveNode.PushAction(flyMove.Update);
            moveNode0.Attacth2SelfNextNode(moveNode);

            ScaleAction scaleAction = new ScaleAction();
            scaleAction.Init(0.15f, diamondAnimCurve, diamondAnimCurve, null, targetTransf);

            moveNode.Attacth2SelfNextNode(new ActionQueue.Node().PushAction(scaleAction.Update));
        }

        return retNode;

    }

}
