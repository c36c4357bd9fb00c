// Stand-in for the Unity engine's GameObject and Component: the component list, activation (Awake,
// OnEnable and OnDisable over the sub-tree, coroutines stopped on deactivation), the GetComponent
// family and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly Transform m_Transform;
        private bool m_Active;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            m_Active = active;
            m_Transform = (Transform)AddRaw(typeof(Transform));
        }

        public Transform transform => m_Transform;

        /// <summary>
        /// Any int is kept here with no check. Unity accepts only layers 0 to 31 and reports an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => m_Active;

        public bool activeInHierarchy
        {
            get
            {
                Transform p = m_Transform.m_Parent;
                return m_Active && !destroyed && (p is null || p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_Active = value;
            ActivationChanged(was);
        }

        // Delivers Awake/OnEnable or OnDisable to the part of the sub-tree whose state changed, in
        // hierarchy order; deactivation stops the coroutines of its MonoBehaviours.
        internal void ActivationChanged(bool was)
        {
            if (was != activeInHierarchy)
            {
                Notify(Tree(true), was);
            }
        }

        private static void Notify(List<GameObject> tree, bool stopCoroutines)
        {
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    (c as Behaviour)?.Refresh();
                    if (stopCoroutines && c is MonoBehaviour mb)
                    {
                        Scheduler.StopAll(mb);
                    }
                }
            }
        }

        // This object and its descendants, depth first (only through active ones if asked).
        internal List<GameObject> Tree(bool activeOnly, List<GameObject> list = null)
        {
            list = list ?? new List<GameObject>();
            list.Add(this);
            foreach (Transform t in m_Transform.children)
            {
                if (!activeOnly || t.gameObject.m_Active)
                {
                    t.gameObject.Tree(activeOnly, list);
                }
            }
            return list;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = AddRaw(componentType);
            (c as Behaviour)?.Refresh();
            return c;
        }

        internal Component AddRaw(Type type)
        {
            if (type == typeof(Transform) && !(m_Transform is null))
            {
                throw new InvalidOperationException("A GameObject has exactly one Transform.");
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            List<T> list = Gather<T>();
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() => Gather<T>().ToArray();

        // Depth first, this object first, active objects only (enabled or not).
        private List<T> Gather<T>()
        {
            List<T> list = new List<T>();
            foreach (GameObject go in activeInHierarchy ? Tree(true) : new List<GameObject>())
            {
                foreach (Component c in go.components)
                {
                    if (c is T t)
                    {
                        list.Add(t);
                    }
                }
            }
            return list;
        }

        // Calls the method on every MonoBehaviour of this object (any visibility, with the value
        // when it takes one parameter, without it when it takes none).
        public void SendMessage(string methodName, object value)
        {
            // No activation check is made, so an inactive object gets the message in this stub.
            // Unity sends no message to an inactive object.
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    var m = Messages.Find(mb.GetType(), methodName, 1);
                    if (m != null)
                    {
                        Messages.Call(mb, m, new[] { value });
                    }
                    else
                    {
                        Messages.Call(mb, Messages.Find(mb.GetType(), methodName, 0), null);
                    }
                }
            }
        }

        // OnDisable for what was live, then OnDestroy for what had woken, then the whole sub-tree
        // is gone.
        internal override void DestroyNow()
        {
            List<GameObject> tree = Tree(false);
            foreach (GameObject go in tree)
            {
                go.dying = true;
            }
            Notify(tree, true);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    c.Finish();
                }
            }
            m_Transform.DetachRaw();
            foreach (GameObject go in tree)
            {
                go.MarkDestroyed();
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject?.transform;

        internal override string GetName() => m_GameObject is null ? base.GetName() : m_GameObject.name;

        internal override void SetName(string value)
        {
            if (m_GameObject is null)
            {
                base.SetName(value);
            }
            else
            {
                m_GameObject.name = value;
            }
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();

        internal override void DestroyNow()
        {
            if (this is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
                return;
            }
            dying = true;
            (this as Behaviour)?.Refresh();
            if (this is MonoBehaviour mb)
            {
                Scheduler.StopAll(mb);
            }
            Finish();
            m_GameObject?.components.Remove(this);
        }

        internal void Finish()
        {
            if (this is Behaviour b && b.awakened)
            {
                Messages.Send(this, "OnDestroy");
            }
            MarkDestroyed();
        }
    }
}
