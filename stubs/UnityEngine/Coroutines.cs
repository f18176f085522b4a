// Stand-in for Unity coroutines (Unity engine): Coroutine, YieldInstruction, WaitForSeconds, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneWhen = () => true;
        public bool isDone { get { return doneWhen(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal readonly IEnumerator routine;
        readonly MonoBehaviour _owner;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        Func<bool> _waiting;
        internal bool done;

        Coroutine(MonoBehaviour owner, IEnumerator routine) { _owner = owner; this.routine = routine; _stack.Push(routine); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            running.Add(c);
            c.Resume();
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in running.ToArray()) if (c._owner == (object)owner && which(c)) c.Finish();
        }

        internal static void RunAll()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                // A coroutine stops only when this pass finds its object destroyed or inactive.
                // One that is deactivated and reactivated between passes keeps running, whereas
                // Unity stops coroutines as soon as the object is deactivated.
                if (c._owner.isDestroyed || !c._owner.gameObject.activeInHierarchy) { c.Finish(); continue; }
                if (c._waiting == null || !c._waiting()) c.Resume();
            }
        }

        void Finish() { done = true; running.Remove(this); }

        void Resume()
        {
            _waiting = null;
            while (!done)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (done) return;
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) Finish();
                    continue;
                }
                if (Wait(top.Current)) return;
            }
        }

        /// <summary>Sets what the coroutine waits for; false when it goes on at once.</summary>
        bool Wait(object instruction)
        {
            int frame = Time.frameCount;
            switch (instruction)
            {
                case WaitForSeconds w:
                    float until = Time.time + w.seconds;
                    _waiting = () => Time.frameCount <= frame || Time.time < until;
                    return true;
                case Coroutine nested:
                    if (nested.done) return false;
                    _waiting = () => !nested.done;
                    return true;
                case AsyncOperation op:
                    if (op.isDone) return false;
                    _waiting = () => !op.isDone;
                    return true;
                case IEnumerator inner:
                    _stack.Push(inner);
                    return false;
                default:
                    _waiting = () => Time.frameCount <= frame;
                    return true;
            }
        }
    }
}
