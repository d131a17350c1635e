// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal int _resumeFrame;
        internal float _resumeTime;
        internal Coroutine _waitFor;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }

        public override bool keepWaiting => !_predicate();
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { _owner = owner };
            c._stack.Push(routine);
            _running.Add(c);
            Step(c);
            return c;
        }

        // Runs the routine until it yields something to wait for, or ends.
        private static void Step(Coroutine c)
        {
            while (!c._done)
            {
                IEnumerator top = c._stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c._done = true;
                    return;
                }
                if (c._done)
                {
                    return;
                }
                if (!more)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                c._resumeFrame = Time.frameCount + 1;
                c._resumeTime = float.NegativeInfinity;
                c._waitFor = null;
                switch (y)
                {
                    case WaitForSeconds w:
                        c._resumeTime = Time.time + w._seconds;
                        return;
                    case Coroutine other:
                        c._waitFor = other;
                        return;
                    case IEnumerator nested:
                        c._stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }

        // The routine ended: whoever waits on it goes on at once, as in the engine.
        private static void Finish(Coroutine c)
        {
            c._done = true;
            foreach (var w in _running.ToArray())
            {
                if (w._waitFor == c && !w._done)
                {
                    w._waitFor = null;
                    Step(w);
                }
            }
        }

        internal static void Run()
        {
            foreach (var c in _running.ToArray())
            {
                if (!c._done && Time.frameCount >= c._resumeFrame
                    && Time.time >= c._resumeTime - 1e-4f && (c._waitFor == null || c._waitFor._done))
                {
                    Step(c);
                }
            }
            _running.RemoveAll(c => c._done);
        }

        internal static void StopAll(MonoBehaviour owner) => _running.ForEach(c => c._done |= ReferenceEquals(c._owner, owner));

        internal static void Clear() => _running.Clear();
    }
}
