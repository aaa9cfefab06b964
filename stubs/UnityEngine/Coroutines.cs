// Stand-in for Unity's coroutines: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, WaitUntil,
// CustomYieldInstruction, AsyncOperation, and the scheduler that resumes them each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;        // what the routine waits for
        internal int m_WaitFrame;      // frame in which it yielded
        internal float m_WaitUntil;    // WaitForSeconds: resume time
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // An IEnumerator Unity runs as a nested routine: it goes on while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float m_Progress;
        internal bool m_IsDone;
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone => m_IsDone;
        public float progress => m_Progress;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static bool s_InEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in s_Running)
                if (co.m_Owner == (object)owner) co.m_Done = true;
            s_Running.RemoveAll(co => co.m_Done);
        }

        internal static void Clear() => s_Running.Clear();

        // one pass: the regular one after Update, or the end-of-frame one
        internal static void Run(bool endOfFrame)
        {
            s_InEndOfFrame = endOfFrame;
            foreach (var co in s_Running.ToArray())
                if (!co.m_Done && Ready(co, endOfFrame)) Step(co);
            s_Running.RemoveAll(co => co.m_Done);
            s_InEndOfFrame = false;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame && co.m_WaitFrame <= Time.frameCount;
            if (endOfFrame) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.time >= co.m_WaitUntil;
                case Coroutine c: return c.m_Done;
                case AsyncOperation op: return op.isDone;
            }
            // Any other yielded object with a public bool isDone is waited on until that turns
            // true; Unity waits one frame for objects it does not recognise.
            if (w != null)
            {
                var p = w.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
                if (p != null && p.PropertyType == typeof(bool)) return (bool)p.GetValue(w);
            }
            return Time.frameCount > co.m_WaitFrame;   // null, a number, anything else: the next frame
        }

        // a routine waiting for this one goes on in the same frame
        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            foreach (var waiting in s_Running.ToArray())
                if (!waiting.m_Done && waiting.m_Wait == co) Step(waiting);
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    co.m_Done = true;
                    return;
                }
                if (co.m_Done) return;   // stopped from inside
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = cur;
                co.m_WaitFrame = Time.frameCount;
                if (cur is WaitForSeconds ws) co.m_WaitUntil = Time.time + ws.m_Seconds;
                if (cur is WaitForEndOfFrame && s_InEndOfFrame) co.m_WaitFrame = Time.frameCount + 1;
                return;
            }
        }
    }
}
