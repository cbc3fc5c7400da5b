// Stand-in for 2D Toolkit's tk2dUIManager: no raycasting; holds the pressed item and the raycast layer mask that tk2dUIItem's simulated touches obey.
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
    private static tk2dUIManager instance;

    /// <summary>Only items on these layers can be touched.</summary>
    public LayerMask raycastLayerMask = -1;

    protected tk2dUIItem pressedUIItem;

    /// <summary>The manager in the scene (found on first use), or null when there is none.</summary>
    public static tk2dUIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (tk2dUIManager)Object.FindObjectOfType(typeof(tk2dUIManager));
            }
            return instance;
        }
    }

    /// <summary>The item held down by the current touch, null when none is.</summary>
    public tk2dUIItem PressedUIItem
    {
        get { return pressedUIItem; }
        internal set { pressedUIItem = value; }
    }

    public bool IsLayerTouchable(int layer)
    {
        return (raycastLayerMask.value & (1 << layer)) != 0;
    }

    protected void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    protected void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
