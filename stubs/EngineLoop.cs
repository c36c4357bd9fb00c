// Stand-in for the Unity engine's player loop, Time and Debug. EngineLoop is the stand-in's own
// entry (not a Unity API): Step() runs one frame, Clear() empties the scene for the next test.
//
// One frame, in Unity's order:
//   1. Start of behaviours that are enabled and active and have not started
//   2. FixedUpdate (exactly one physics step a frame; no body is simulated)
//   3. coroutines waiting on WaitForFixedUpdate
//   4. Update
//   5. coroutines waiting on null (yielded in an earlier frame) or on a due WaitForSeconds, and
//      due Invokes
//   6. LateUpdate
//   7. coroutines waiting on WaitForEndOfFrame
//   8. pending Destroy()s
//   9. Time advances: frameCount += 1, time = frameCount * 0.02
// Time.time is constant within a frame and time advances at the very end, so a WaitForSeconds(t)
// yielded at time T resumes in step 5 of the first frame whose time is T + t (for t = 1 and a
// start in frame 0: in frame 50), i.e. after t seconds of 0.02 s frames. Code run between Steps
// counts as run before the next frame: a yield null from there resumes in the next Step.
// Any behaviour that becomes live mid-frame still gets Start before its first FixedUpdate, Update
// or LateUpdate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static bool inStep;

        public static void Step()
        {
            inStep = true;
            try
            {
                Call(null);
                Call("FixedUpdate");
                Scheduler.Resume(Scheduler.Fixed);
                Call("Update");
                Scheduler.Resume(Scheduler.Frame);
                Call("LateUpdate");
                Scheduler.Resume(Scheduler.EndOfFrame);
                Object.FlushDestroys();
                MonoBehaviour.all.RemoveAll(b => b.destroyed);
            }
            finally
            {
                inStep = false;
                Time.frameCount++;
                Time.time = (float)(Time.frameCount * 0.02);
            }
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        // DestroyImmediate on every live object (OnDisable/OnDestroy run), ScriptableObjects
        // included; then time, the instance-id counter and Random's seed start again, so a scene
        // built again in the same order gets the same ids.
        public static void Clear()
        {
            for (int pass = 0; pass < 10 && Object.registry.Count > 0; pass++)
            {
                foreach (Object o in Object.registry.ToArray())
                {
                    if (!o.destroyed && (o is GameObject g ? g.transform.parent is null : !(o is Component)))
                    {
                        Object.DestroyImmediate(o);
                    }
                }
            }
            Object.registry.Clear();
            Object.pendingDestroy.Clear();
            Object.lastId = 0;
            MonoBehaviour.all.Clear();
            Scheduler.Reset();
            Time.frameCount = 0;
            Time.time = 0;
            Random.InitState(0);
        }

        // Start (once) for live behaviours that have not started, then the message if any.
        private static void Call(string message)
        {
            Scheduler.phase++;
            foreach (MonoBehaviour b in MonoBehaviour.all.ToArray())
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    Messages.Send(b, "Start");
                }
                if (b.live && message != null)
                {
                    Messages.Send(b, message);
                }
            }
        }
    }

    // Coroutines, and Invokes (run as coroutines that deactivation does not stop).
    internal static class Scheduler
    {
        internal const int Frame = 0, Seconds = 1, Fixed = 2, EndOfFrame = 3, Await = 4;
        internal static int phase;
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, bool invoke = false)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!invoke && (!owner || owner.dying || !owner.gameObject.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, invoke = invoke };
            co.stack.Push(routine);
            running.Add(co);
            Run(co);
            return co;
        }

        // Invokes fire on inactive objects and disabled scripts too, as in Unity; a destroyed
        // target drops them.
        internal static void Invoke(MonoBehaviour target, string method, float time)
        {
            MethodInfo m = Messages.Find(target.GetType(), method, 0);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            Start(target, Delayed(target, m, time), true);
        }

        private static IEnumerator Delayed(MonoBehaviour target, MethodInfo m, float time)
        {
            yield return new WaitForSeconds(time);
            Messages.Call(target, m, null);
        }

        // Runs one step: until the next yield that waits (a yielded IEnumerator runs at once,
        // nested). A stop requested during the step (StopCoroutine on itself, its object
        // deactivated or destroyed) ends it once the step is over.
        private static void Run(Coroutine co)
        {
            co.running = true;
            try
            {
                while (!co.owner.destroyed)
                {
                    IEnumerator e = co.stack.Peek();
                    bool more = false;
                    try
                    {
                        more = e.MoveNext();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                        co.stack.Clear();
                    }
                    if (co.stop || co.owner.destroyed)
                    {
                        break;
                    }
                    if (!more)
                    {
                        co.stack.TryPop(out _);
                        if (co.stack.Count == 0)
                        {
                            Finish(co, true);
                            return;
                        }
                        continue;
                    }
                    object y = e.Current;
                    if (y is IEnumerator nested)
                    {
                        co.stack.Push(nested);
                        continue;
                    }
                    if (!(y is Coroutine other && other.done))
                    {
                        co.phase = phase;
                        co.frame = EngineLoop.inStep ? Time.frameCount : Time.frameCount - 1;
                        co.awaited = y as Coroutine;
                        co.until = y is WaitForSeconds w ? Time.time + w.seconds : 0;
                        co.wait = y is WaitForSeconds ? Seconds : y is WaitForFixedUpdate ? Fixed
                            : y is WaitForEndOfFrame ? EndOfFrame : co.awaited != null ? Await : Frame;
                        return;
                    }
                }
                Finish(co, false);
            }
            finally
            {
                co.running = false;
            }
        }

        // A coroutine that ends by itself (or by an exception) resumes those waiting on it; one
        // that is stopped leaves its waiters waiting.
        private static void Finish(Coroutine co, bool completed)
        {
            co.done = true;
            running.Remove(co);
            foreach (Coroutine w in running.ToArray())
            {
                if (completed && !w.done && w.wait == Await && w.awaited == co)
                {
                    Run(w);
                }
            }
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null && !co.done)
            {
                co.stop = true;
                if (!co.running)
                {
                    Finish(co, false);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (ReferenceEquals(co.owner, owner) && !co.invoke)
                {
                    Stop(co);
                }
            }
        }

        // Resumes, once each, the coroutines waiting on this kind that did not yield during this
        // very phase. Frame covers null (yielded in an earlier frame) and due WaitForSeconds.
        internal static void Resume(int kind)
        {
            int p = ++phase;
            foreach (Coroutine co in running.ToArray())
            {
                bool due = kind != Frame ? co.wait == kind
                    : (co.wait == Frame || (co.wait == Seconds && Time.time >= co.until - 1e-4f)) && co.frame < Time.frameCount;
                if (due && !co.done && !co.running && co.phase != p)
                {
                    Run(co);
                }
            }
        }

        internal static void Reset()
        {
            running.Clear();
            phase = 0;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}
