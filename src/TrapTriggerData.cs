/*
 * A trigger volume that powers and arms its traps when an adventurer enters. Entry also starts
 * timed traps if startTrapTimer is set and switches the sprite to the on frame. Exit powers down
 * and disarms the traps and shows the off frame, unless triggerStayOn keeps them latched on.
 */
using UnityEngine;
using tk2dRuntime.TileMap;

[RequireComponent(typeof(BoxCollider))]
public class TrapTriggerData : MonoBehaviour
{
    public ServiceTrap[] trapsToActivate;
    public bool startTrapTimer;

    protected tk2dSprite sprite;
    public string spriteIDOn;
    public string spriteIDOff;

    public bool triggerStayOn;

    private void Awake()
    {
        sprite = GetComponent<tk2dSprite>();
    }

    private void OnTriggerEnter(Collider collider)
    {
        SystemAdventurerAI adventurerAI = null;
        // The AI is looked up on the rigidbody when there is one, because a collider can be a
        // child of the body that carries the component.
        if (collider.attachedRigidbody == null)
        {
            adventurerAI = collider.GetComponent<SystemAdventurerAI>();
        }
        else
        {
            adventurerAI = collider.attachedRigidbody.GetComponent<SystemAdventurerAI>();
        }

        if (adventurerAI != null)
        {
            foreach (ServiceTrap trap in trapsToActivate)
            {
                trap.SetPoweredState(true);
                trap.SetArmState(true);

                TimedTrapData timedTrap = trap.GetComponent<TimedTrapData>();
                if (timedTrap != null && startTrapTimer)
                {
                    // The timer component is enabled before it starts; leaving the trigger never
                    // stops it.
                    timedTrap.enabled = true;
                    timedTrap.StartTimer();
                }

                sprite.spriteId = sprite.GetSpriteIdByName(spriteIDOn);
            }
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        // With triggerStayOn set, leaving does nothing and the traps stay powered and armed.
        if (!triggerStayOn)
        {
            SystemAdventurerAI adventurerAI = null;
            if (collider.attachedRigidbody == null)
            {
                adventurerAI = collider.GetComponent<SystemAdventurerAI>();
            }
            else
            {
                adventurerAI = collider.attachedRigidbody.GetComponent<SystemAdventurerAI>();
            }

            if (adventurerAI != null)
            {
                sprite.spriteId = sprite.GetSpriteIdByName(spriteIDOff);

                foreach (ServiceTrap trap in trapsToActivate)
                {
                    trap.SetPoweredState(false);
                    trap.SetArmState(false);
                }
            }
        }
    }
}
