using System;
using UnityEngine;

/// <summary>
/// An area set off by heroes standing in it (a door's trigger). Triggered while at least one hero
/// is inside; OnTriggered is raised whenever a hero enters or leaves.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class TriggerData : MonoBehaviour
{
    protected int heroesInside;

    public event Action<TriggerData> OnTriggered;

    public bool Triggered { get { return heroesInside > 0; } }

    protected void OnTriggerEnter(Collider other)
    {
        if (IsHero(other))
        {
            heroesInside++;
            Raise();
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        if (IsHero(other))
        {
            heroesInside = Mathf.Max(0, heroesInside - 1);
            Raise();
        }
    }

    protected void Raise()
    {
        if (OnTriggered != null)
        {
            OnTriggered(this);
        }
    }

    /// <summary>
    /// A collider on a child of a rigidbody counts for the body's object, as in TrapTriggerData.
    /// </summary>
    protected static bool IsHero(Collider other)
    {
        Component body = other.attachedRigidbody != null ? (Component)other.attachedRigidbody : other;
        return body.GetComponent<SystemAdventurerAI>() != null;
    }
}
