/*
 * Unit tests for shared helper classes that run without a stage: the event bus keyed by name or by
 * GameObject, ActionQueue with child nodes and PushTime, ScaleCurveAnim with an empty curve,
 * ShowLiwu's gift placement and PureObjectPool's reuse. Each test builds its own objects; only the
 * ScaleCurveAnim test resets the game first and runs an engine frame.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class SharedClassesTests
{
    [Fact]
    public void EventBusDeliversTypedArgumentsToEveryListenerAndNoneAfterUnregistering()
    {
        var got = new List<string>();
        Action<int, string> first = (i, s) => got.Add("a" + i + s);
        Action<int, string> second = (i, s) => got.Add("b" + i + s);
        EventHandler.RegisterEvent("test.bus", first);
        EventHandler.RegisterEvent("test.bus", second);
        // A listener taking only an int is registered on the same name; a call with (int, string)
        // must not reach it.
        EventHandler.RegisterEvent<int>("test.bus", i => got.Add("other type"));

        EventHandler.ExecuteEvent("test.bus", 7, "x");
        // Listeners run in the order they were registered.
        Assert.Equal(new[] { "a7x", "b7x" }, got);

        EventHandler.UnregisterEvent("test.bus", first);
        EventHandler.UnregisterEvent("test.bus", second);
        got.Clear();
        EventHandler.ExecuteEvent("test.bus", 8, "y");
        Assert.Empty(got);
    }

    [Fact]
    public void GameObjectKeyedEventReachesOnlyThatObjectsListeners()
    {
        var mine = new UnityEngine.GameObject();
        var other = new UnityEngine.GameObject();
        int calls = 0;
        Action onPerfect = () => calls++;
        EventHandler.RegisterEvent(mine, "SkinPerfect", onPerfect);

        // The event on the other object must not reach a listener registered on the first.
        EventHandler.ExecuteEvent(other, "SkinPerfect");
        EventHandler.ExecuteEvent(mine, "SkinPerfect");
        EventHandler.UnregisterEvent(mine, "SkinPerfect", onPerfect);
        EventHandler.ExecuteEvent(mine, "SkinPerfect");

        // Only the middle call counts: the first went to the other object and the last came after
        // unregistering.
        Assert.Equal(1, calls);
    }

    [Fact]
    public void ActionQueueRunsNodesInOrderAndChildrenTogetherAfterTheirParent()
    {
        var log = new List<string>();
        // Returns a step that logs its name on each call and reports done on call number frames:
        // with frames 2, it returns false, then true.
        Func<float, bool> Step(string name, int frames)
        {
            int count = 0;
            return dt => { log.Add(name); return ++count == frames; };
        }
        var queue = new ActionQueue();
        var parent = queue.PushAction(Step("p", 2));
        // Both children start together on the update after the parent is done. Trace: p, p (done),
        // then c1 (done) and c2, c2 (done), then next.
        parent.Attacth2SelfNextNode(new ActionQueue.Node().PushAction(Step("c1", 1)));
        parent.Attacth2SelfNextNode(new ActionQueue.Node().PushAction(Step("c2", 2)));
        queue.PushAction(Step("next", 1));

        while (!queue.finished)
            queue.Update();

        Assert.Equal(new[] { "p", "p", "c1", "c2", "c2", "next" }, log);
    }

    [Fact]
    public void PushTimeFinishesQueuedTimedActionsAtOnce()
    {
        var queue = new ActionQueue();
        bool done = false;
        // Each DelayAction's Update is a step; the queue holds 2 s, then a 5 s child and the flag,
        // then 3 s, 10 s in all.
        var node = queue.PushAction(new DelayAction(2f).Update);
        node.Attacth2SelfNextNode(new ActionQueue.Node().PushAction(new DelayAction(5f).Update)
            .PushAction(_ => done = true));
        queue.PushAction(new DelayAction(3f).Update);

        // A single push of 10000 s must carry the queue through every node, child and flag
        // included.
        queue.PushTime(10000f);

        Assert.True(done);
        Assert.True(queue.finished);
    }

    [Fact]
    public void ScaleCurveAnimLeavesTheAxisOfAnUnassignedCurveAlone()
    {
        TestGame.Fresh();
        var anim = new UnityEngine.GameObject().AddComponent<ScaleCurveAnim>();
        anim.yScalePath = new UnityEngine.AnimationCurve(new UnityEngine.Keyframe(0, 2), new UnityEngine.Keyframe(1, 2));
        anim.xScalePath = new UnityEngine.AnimationCurve();            // what the inspector keeps for an unassigned one

        UnityEngine.EngineLoop.Frame();

        // x keeps its scale of 1 because its curve has no keys, while y takes the curve's value of
        // 2.
        Assert.Equal(new UnityEngine.Vector3(1, 2, 1), anim.transform.localScale);
    }

    [Fact]
    public void ShowLiwuPutsOneGiftBesideEachFifthOfTheChildrenItStartedWith()
    {
        var liwu = new UnityEngine.GameObject().transform;
        var toshow = new UnityEngine.GameObject().transform;
        // Two gifts and five slots: five children make one fifth, so one gift moves across,
        // leaving 1 and 6.
        for (int i = 0; i < 2; i++) new UnityEngine.GameObject("gift").transform.SetParent(liwu);
        for (int i = 0; i < 5; i++) new UnityEngine.GameObject("slot").transform.SetParent(toshow);
        var show = toshow.gameObject.AddComponent<ShowLiwu>();
        show.liwu = liwu;
        show.toshow = toshow;

        show.Show();

        Assert.Equal((1, 6), (liwu.childCount, toshow.childCount));
    }

    [Fact]
    public void PureObjectPoolHandsOutRecycledObjectsAgain()
    {
        int created = 0, recycled = 0;
        // The factory counts creations and the recycle callback counts recycles.
        var pool = new PureObjectPool<object>(p => { created++; return new object(); }, (p, o) => recycled++);
        // One object is made ahead into the cache; the first Allocate takes it and the second has
        // to create, so created ends at 2.
        pool.Spawn2Cache(1);
        var a = pool.Allocate();
        var b = pool.Allocate();
        pool.Recycle(a);

        // The recycled object is handed out again before any new one is created.
        Assert.Same(a, pool.Allocate());
        Assert.NotSame(a, b);
        Assert.Equal(2, created);
        Assert.Equal(1, recycled);
    }
}
