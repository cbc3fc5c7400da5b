using UnityEngine;

/// <summary>
/// A door that SystemDoor opens when its trigger is set off; a locked one needs a key. SetDoor
/// shows the open or closed sprite and lets units through only while open.
/// </summary>
public class DoorData : MonoBehaviour
{
    /// <summary>The object holding the TriggerData that opens the door; the door itself when unset.</summary>
    public GameObject trigger;
    public DoorType type;
    public string openSpriteName;
    public string closedSpriteName;

    protected bool isOpen;

    public bool IsOpen { get { return isOpen; } }

    public DoorType Type { get { return type; } }

    protected void Awake()
    {
        if (trigger == null)
        {
            trigger = gameObject;
        }
    }

    public void SetDoor(bool open)
    {
        isOpen = open;
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        string spriteName = open ? openSpriteName : closedSpriteName;
        if (sprite != null && !string.IsNullOrEmpty(spriteName))
        {
            sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
        }
        MovementData movement = GetComponent<MovementData>();
        if (movement != null)
        {
            movement.AllowCollisions = !open;
        }
    }
}
