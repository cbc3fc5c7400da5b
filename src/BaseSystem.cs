using UnityEngine;

/// <summary>
/// Base of the game's systems (the components with behaviour). A system subscribes to the events
/// of its data in RegisterDataEvents, which runs once from Start, after every Awake, so the fields
/// a subclass sets in Awake (or before base.Start()) are ready. UnregisterDataEvents runs from
/// OnDestroy, and only when RegisterDataEvents ran. Subclasses override the Unity messages below
/// and call base.
/// </summary>
public class BaseSystem : BaseComponent
{
    private bool dataEventsRegistered;

    // A hook for subclasses: the base needs nothing at Awake, its caches fill on first use.
    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
        if (!dataEventsRegistered)
        {
            dataEventsRegistered = true;
            RegisterDataEvents();
        }
    }

    // Hooks for subclasses (SystemBounce, SystemRotate …). Disabling a system does not
    // unregister its data events: they stay subscribed until the system is destroyed.
    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void OnDestroy()
    {
        if (dataEventsRegistered)
        {
            dataEventsRegistered = false;
            UnregisterDataEvents();
        }
    }

    // Subscribes to data events. The base has no data of its own to subscribe to.
    protected virtual void RegisterDataEvents()
    {
    }

    // Mirror of RegisterDataEvents.
    protected virtual void UnregisterDataEvents()
    {
    }
}
