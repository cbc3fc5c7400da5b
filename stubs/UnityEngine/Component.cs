// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: parts of a GameObject; a Behaviour can be enabled.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] GameObject owner;
        [NonSerialized] internal bool awoken;       // the engine's Awake step has run

        public GameObject gameObject { get { return owner; } internal set { owner = value; } }
        public Transform transform { get { return owner == null ? null : owner.transform; } }
        public override string name { get { return owner == null ? base.name : owner.name; } set { if (owner != null) owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        // Unity 4 shortcut properties.
        public Renderer renderer { get { return owner.renderer; } }
        public Collider collider { get { return owner.collider; } }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, null, options); }

        // The engine's one-time wake-up when the object first becomes active in the scene (MonoBehaviour: Awake).
        internal virtual void EngineAwake() { }

        // Instantiate: after the serialized fields are copied, the copy takes what the stand-in keeps outside them.
        internal virtual void EngineCloned(Component source) { }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] internal bool enabledState;  // OnEnable has run and OnDisable has not since

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (gameObject != null) PlayerLoop.RefreshComponent(this);
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy; } }

        // Called when isActiveAndEnabled turns on or off.
        internal virtual void EngineEnable(bool on) { }
    }
}
