/*
 * Keeps a trigger box around a moving unit, sized from its collision box padded by its maximum
 * speed, and records which other such boxes overlap it. Awake sizes the trigger from the owner's
 * movement data, and the size is recomputed whenever the maximum speed changes. The register and
 * unregister overrides add and remove this service in the scene's dynamic collision list. Trigger
 * enter and exit maintain the near-object list, which callers read through NearObjects and can
 * prune with TrimNearDynamicObjects. Each fixed step also applies any forces queued on the
 * movement data.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class ServiceDynamicCollisions : BaseSystem
{
    [SerializeField] protected MovementData ownerMovementData;
    protected BoxCollider boxCollider;

    /// <summary>
    /// Overlapping services in order of entry: each trigger enter appends one entry, and each exit
    /// removes the first matching entry.
    /// </summary>
    private LinkedList<ServiceDynamicCollisions> nearDynamicObjects;

    // PUBLIC METHODS

    public BoxCollider BoxCollider
    {
        get { return boxCollider; }
    }

    public MovementData OwnerMovementData
    {
        get { return ownerMovementData; }
    }

    public bool IsCollisionEnabled
    {
        // Collision counts only while this component, its box, the owner's collision flag and the
        // owner's object in the hierarchy are all active.
        get { return enabled && boxCollider.enabled && ownerMovementData.AllowCollisions && ownerMovementData.LocalGameObject.activeInHierarchy; }
    }

    public bool IsMoving
    {
        get { return ownerMovementData.Velocity != Vector2.zero; }
    }

    public LinkedList<ServiceDynamicCollisions> NearObjects
    {
        get { return nearDynamicObjects; }
    }

    public void TrimNearDynamicObjects()
    {
        // The next node is saved before any removal, so removing the current node does not break
        // the walk. A destroyed Unity object compares equal to null, so entries whose objects were
        // destroyed are dropped here.
        LinkedListNode<ServiceDynamicCollisions> node = nearDynamicObjects.First;
        while (node != null)
        {
            LinkedListNode<ServiceDynamicCollisions> tempNode = node;
            node = node.Next;
            if (tempNode.Value == null)
            {
                nearDynamicObjects.Remove(tempNode);
            }
        }
    }

    // NEEDED OVERRIDES

    protected override void Awake()
    {
        base.Awake();

        nearDynamicObjects = new LinkedList<ServiceDynamicCollisions>();

        boxCollider = GetComponent<BoxCollider>();
        // Marked as a trigger so overlaps reach OnTriggerEnter and OnTriggerExit without any
        // physical push.
        boxCollider.isTrigger = true;
        // Without movement data nothing below can be sized, so the object is switched off before
        // the box is positioned or sized.
        if (ownerMovementData == null)
        {
            Debug.LogError("Missing owner movement data");
            LocalGameObject.SetActive(false);
            return;
        }

        Vector2 collisionCenter = ownerMovementData.CollisionCenter;
        boxCollider.center = new Vector3(collisionCenter.x, collisionCenter.y);
        OnMaxMovementSpeedChanged(ownerMovementData);
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void RegisterDataEvents()
    {
        ownerMovementData.OnMaxSpeedChanged += OnMaxMovementSpeedChanged;

        GameScene.Instance.DynamicCollisions.AddDynamicCollider(this);
    }

    protected override void UnregisterDataEvents()
    {
        ownerMovementData.OnMaxSpeedChanged -= OnMaxMovementSpeedChanged;

        // The scene may already be gone when this runs, and in that case removal from its list is
        // skipped.
        if (GameScene.Instance != null)
        {
            GameScene.Instance.DynamicCollisions.RemoveDynamicCollider(this);
        }
    }

    // PROTECTED METHODS

    private void OnMaxMovementSpeedChanged(MovementData data)
    {
        Vector2 size = ownerMovementData.CollisionSize;

        Vector3 newBoxColliderSize;
        // MaxSpeed is added on both sides. A collision size of (1, 2) with MaxSpeed 0.5 gives a
        // box of (2, 3), which reaches one step of travel past the collision box in each
        // direction.
        newBoxColliderSize.x = size.x + ownerMovementData.MaxSpeed + ownerMovementData.MaxSpeed;
        newBoxColliderSize.y = size.y + ownerMovementData.MaxSpeed + ownerMovementData.MaxSpeed;
        newBoxColliderSize.z = 10;

        boxCollider.size = newBoxColliderSize;
    }

    protected void FixedUpdate()
    {
        if (ownerMovementData.HasPendingForces())
        {
            ownerMovementData.ApplyPendingForces();
        }
    }

    protected void OnTriggerEnter(Collider collider)
    {
        ServiceDynamicCollisions service = collider.GetComponent<ServiceDynamicCollisions>();
        if (service != null)
        {
            nearDynamicObjects.AddLast(service);
        }
    }

    protected void OnTriggerExit(Collider collider)
    {
        ServiceDynamicCollisions service = collider.GetComponent<ServiceDynamicCollisions>();
        if (service != null)
        {
            nearDynamicObjects.Remove(service);
        }
    }
}
