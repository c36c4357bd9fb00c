// Stand-in for the Unity engine's Behaviour, MonoBehaviour (coroutines, Invoke), ScriptableObject,
// the yield instructions, and the script messages (Awake, OnEnable, Start, ...) found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool awakened;
        internal bool live;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    Refresh();
                }
            }
        }

        // Brings the messages up to date: Awake once the object is first active in hierarchy, then
        // OnEnable / OnDisable whenever "awake, enabled and active" changes.
        internal void Refresh()
        {
            if (destroyed || m_GameObject is null)
            {
                return;
            }
            if (!awakened && Active())
            {
                awakened = true;
                Messages.Send(this, "Awake");
            }
            bool should = awakened && m_Enabled && Active();
            if (should && !live)
            {
                live = true;
                Messages.Send(this, "OnEnable");
            }
            else if (!should && live)
            {
                live = false;
                Messages.Send(this, "OnDisable");
            }
        }

        private bool Active() => !destroyed && !dying && !m_GameObject.dying && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // Every MonoBehaviour in creation order: the order the loop calls them in.
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        internal bool started;

        public MonoBehaviour()
        {
            all.Add(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => Scheduler.Stop(routine);

        public void Invoke(string methodName, float time) => Scheduler.Invoke(this, methodName, time);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T so = (T)Activator.CreateInstance(typeof(T), true);
            so.Wake();
            return so;
        }

        internal void Wake()
        {
            Messages.Send(this, "Awake");
            Messages.Send(this, "OnEnable");
        }

        internal override void DestroyNow()
        {
            Messages.Send(this, "OnDisable");
            Messages.Send(this, "OnDestroy");
            MarkDestroyed();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Waits while keepWaiting is true (checked once a frame, like a yielded null).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested on top) and
    // what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int wait;
        internal float until;
        internal int frame;
        internal int phase;
        internal Coroutine awaited;
        internal bool running;
        internal bool stop;
        internal bool done;
        internal bool invoke;

        internal Coroutine()
        {
        }
    }

    // Script messages by name, searched on the runtime type and its bases (private ones too) down
    // to the engine's own classes; the most derived declaration wins, so a virtual one runs once.
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int parameters)
        {
            (Type, string, int) key = (type, name, parameters);
            if (cache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            return cache[key] = found;
        }

        internal static void Send(Object target, string name) => Call(target, Find(target.GetType(), name, 0), null);

        // As in Unity, an exception in a message is logged and the loop goes on. A message that
        // returns an IEnumerator (e.g. IEnumerator Start) runs as a coroutine.
        internal static void Call(Object target, MethodInfo method, object[] args)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator e && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(e);
                }
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
            }
            catch (ArgumentException ex)
            {
                Debug.LogException(ex);
            }
        }
    }
}
