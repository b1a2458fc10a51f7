// Stand-in for the Unity engine: coroutines and the yield instructions they wait on (null,
// WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame, nested enumerators, other coroutines,
// AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Only completion is tracked here, while Unity's AsyncOperation also reports progress,
        /// priority, allowSceneActivation and a completed event.
        /// </summary>
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Other, Async }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal int readyFrame, readyFixed;
        internal double resumeTime;
        internal Coroutine otherCoroutine;
        internal AsyncOperation operation;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            this.owner = owner;
            this.root = root;
            this.methodName = methodName;
            stack.Push(root);
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogErrorFormat("Coroutine couldn't be started because the the game object '{0}' is inactive!", mb.name);
                return null;
            }
            Coroutine co = new Coroutine(mb, routine, methodName);
            running.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine until its next wait, descending into nested enumerators.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { co.stack.Push(nested); continue; }
                Coroutine other = y as Coroutine;
                if (other != null && other.done) continue;
                SetWait(co, y);
                return;
            }
        }

        static void SetWait(Coroutine co, object y)
        {
            co.readyFrame = Time.frameCount + 1;
            if (y is WaitForSeconds)
            {
                co.wait = Coroutine.Wait.Seconds;
                co.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
            }
            else if (y is WaitForFixedUpdate)
            {
                co.wait = Coroutine.Wait.Fixed;
                co.readyFixed = Engine.inFixedStep && !Engine.inFixedWait ? Engine.fixedStepCount : Engine.fixedStepCount + 1;
            }
            else if (y is WaitForEndOfFrame)
            {
                co.wait = Coroutine.Wait.EndOfFrame;
                co.readyFrame = Engine.inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
            }
            else if (y is Coroutine)
            {
                co.wait = Coroutine.Wait.Other;
                co.otherCoroutine = (Coroutine)y;
            }
            else if (y is AsyncOperation)
            {
                co.wait = Coroutine.Wait.Async;
                co.operation = (AsyncOperation)y;
            }
            else co.wait = Coroutine.Wait.Frame;
        }

        static void Resume(Predicate<Coroutine> ready)
        {
            foreach (Coroutine co in running.ToArray())
                if (!co.done && !co.owner.destroyed && ready(co)) Advance(co);
            running.RemoveAll(co => co.done);
        }

        internal static void ResumeFixed()
        {
            Resume(co => co.wait == Coroutine.Wait.Fixed && Engine.fixedStepCount >= co.readyFixed);
        }

        internal static void ResumeAfterUpdate()
        {
            Resume(co =>
            {
                switch (co.wait)
                {
                    case Coroutine.Wait.Frame: return Time.frameCount >= co.readyFrame;
                    case Coroutine.Wait.Seconds: return Time.frameCount >= co.readyFrame && Time.time >= co.resumeTime;
                    case Coroutine.Wait.Other: return co.otherCoroutine.done;
                    case Coroutine.Wait.Async: return co.operation.isDone;
                    default: return false;
                }
            });
        }

        internal static void ResumeEndOfFrame()
        {
            Resume(co => co.wait == Coroutine.Wait.EndOfFrame && Time.frameCount >= co.readyFrame);
        }

        internal static void Stop(MonoBehaviour mb, Coroutine routine, IEnumerator enumerator, string methodName)
        {
            foreach (Coroutine co in running)
            {
                if (!ReferenceEquals(co.owner, mb)) continue;
                if ((routine != null && co == routine) || (enumerator != null && co.root == enumerator)
                    || (methodName != null && co.methodName == methodName))
                    co.done = true;
            }
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (Coroutine co in running)
                if (ReferenceEquals(co.owner, mb)) co.done = true;
        }

        internal static void Clear() { running.Clear(); }
    }
}
