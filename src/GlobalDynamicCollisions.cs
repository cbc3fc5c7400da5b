using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Run a group update to trim each collider's near objects list and handle dynamic collisions.
/// </summary>
public class GlobalDynamicCollisions : MonoBehaviour
{
    /// <summary>
    /// List of all the colliders
    /// </summary>
    private LinkedList<ServiceDynamicCollisions> colliders;

    /// <summary>
    /// Initialize entity list
    /// </summary>
    protected void Awake()
    {
        colliders = new LinkedList<ServiceDynamicCollisions>();
    }

    /// <summary>
    /// Add a collider to the entity list.
    /// </summary>
    public void AddDynamicCollider(ServiceDynamicCollisions dynamicCollider)
    {
        colliders.AddLast(dynamicCollider);
    }

    /// <summary>
    /// Remove a collider from the entity list.
    /// </summary>
    public void RemoveDynamicCollider(ServiceDynamicCollisions dynamicCollider)
    {
        // Find walks the whole list, so removal is linear in the number of colliders.
        var node = colliders.Find(dynamicCollider);
        if (node != null)
        {
            colliders.Remove(node);
        }
    }

    /// <summary>
    /// Update near objects list then handled collisions.
    /// </summary>
    protected void FixedUpdate()
    {
        // Handle movement first
        foreach (var currentCollider in colliders)
        {
            // Only moving, collision-enabled colliders drive resolution. Still units are only
            // pushed when they appear in a mover's near list. Adding or removing colliders during
            // this loop would invalidate the LinkedList enumerator.
            if (!currentCollider.IsMoving || !currentCollider.IsCollisionEnabled) continue;

            var currentRect = currentCollider.OwnerMovementData.CollisionRectWithVelocity;
            bool recalculateCurrRectNeeded = false;

            currentCollider.TrimNearDynamicObjects();
            var nearObjects = currentCollider.NearObjects;
            foreach (var otherCollider in nearObjects)
            {
                if (currentCollider == otherCollider || !otherCollider.IsCollisionEnabled) continue;

                if (recalculateCurrRectNeeded)
                {
                    // The first object to be resolved has the right to have its velocity changed.
                    // We need to re-calculate the velocity, acceleration included, on the current frame 
                    // otherwise we will not account for the changes that were made.
                    currentRect = currentCollider.OwnerMovementData.CollisionRectWithVelocity;
                }

                var otherRect = otherCollider.OwnerMovementData.CollisionRectWithVelocity;
                if (!currentRect.Intersects(otherRect))
                {
                    continue;
                }

                var currentCenter = currentRect.center;
                var otherCenter = otherRect.center;
                var diff = currentCenter - otherCenter;
                Vector2 totalSize;
                totalSize.x = (currentRect.width + otherRect.width) * 0.5f;
                totalSize.y = (currentRect.height + otherRect.height) * 0.5f;
                Vector2 penetrationDepth = Vector2.zero;
                // For example, centers 10 apart on x with widths 16 each give totalSize.x 16 and
                // diff.x -10. That is a penetration of -6, which pushes the current unit 6 to the
                // left.
                if (diff.x < 0)
                {
                    if (diff.x > -totalSize.x)
                    {
                        penetrationDepth.x = (-totalSize.x - diff.x);
                    }
                }
                else if (diff.x < totalSize.x)
                {
                    penetrationDepth.x = (totalSize.x - diff.x);
                }
                
                if (diff.y < 0)
                {
                    if (diff.y > -totalSize.y)
                    {
                        penetrationDepth.y = (-totalSize.y - diff.y);
                    }
                }
                else if (diff.y < totalSize.y)
                {
                    penetrationDepth.y = (totalSize.y - diff.y);
                }

                // Only resolve x OR y axis, whichever has less overlap.
                if (Mathf.Abs(penetrationDepth.x) > Mathf.Abs(penetrationDepth.y))
                {
                    penetrationDepth.x = 0;
                }
                else
                {
                    penetrationDepth.y = 0;
                }

                // Apply changes and set flag to re-calculate current collider rectangle.
                if (currentCollider.OwnerMovementData.Velocity.sqrMagnitude >= otherCollider.OwnerMovementData.Velocity.sqrMagnitude)
                {
                    currentCollider.OwnerMovementData.Velocity += penetrationDepth;
                    recalculateCurrRectNeeded = true;
                }
                else
                {
                    otherCollider.OwnerMovementData.Velocity -= penetrationDepth;
                }
            }
        }
    }
}
