// Stand-in for UnityEngine.GameObject: a named node holding components, with tag, layer, active state and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;            // a prefab: outside the scene, no life cycle
        [NonSerialized] internal bool dontDestroyOnLoad;
        bool selfActive = true;
        Transform ownTransform;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            ownTransform = new Transform();
            ownTransform.gameObject = this;
            this.components.Add(ownTransform);
            isAsset = PlayerLoop.creatingAsset;
            PlayerLoop.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return ownTransform; } }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when the tag has not been
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here, while Unity only takes layers 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }

        // ---- active state ----
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !selfActive) return false;
                Transform p = ownTransform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            PlayerLoop.Refresh(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return ownTransform;
            foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent req = (RequireComponent)a;
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            PlayerLoop.Refresh(this);
            return c;
        }
        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (!isAsset && !destroyed) PlayerLoop.RegisterComponent(c);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }
        public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

        public Component GetComponentInChildren(Type type)
        {
            Component[] all = GetComponentsInChildren(type, false);
            return all.Length > 0 ? all[0] : null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
        void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            foreach (Transform child in ownTransform.children)
                child.gameObject.CollectInChildren(type, includeInactive, list);
        }


        static T[] Cast<T>(Component[] found) { return Array.ConvertAll(found, c => (T)(object)c); }

        // Unity 4 shortcut properties.
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        // ---- messages ----
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            List<GameObject> targets = new List<GameObject>();
            CollectActive(targets);
            Messages.Send(targets, methodName, parameter, options);
        }
        void CollectActive(List<GameObject> list)
        {
            if (!activeInHierarchy) return;
            list.Add(this);
            foreach (Transform child in ownTransform.children) child.gameObject.CollectActive(list);
        }

        // ---- finding ----

        internal override void MarkDestroyed()
        {
            base.MarkDestroyed();
            foreach (Component c in components) c.MarkDestroyed();
        }
    }
}
