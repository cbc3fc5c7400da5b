using UnityEngine;

/// <summary>
/// Receives new touches from the scene's GlobalInputManager. UICollider and GameCollider receivers
/// are found by a raycast through their collider; None receivers are global listeners that get the
/// touches no collider took, and register themselves with the input manager. Lower Priority is
/// offered a touch first. A disabled receiver refuses every touch.
/// </summary>
public class InputData : BaseComponent
{
    public delegate void TouchBeganHandler(InputData data, int touchId, ref bool consumed);

    [SerializeField]
    protected InputFilter filter;
    [SerializeField]
    protected int priority;

    protected GlobalInputManager inputManager;

    /// <summary>
    /// A handler sets consumed to stop the touch going to other receivers.
    /// </summary>
    public event TouchBeganHandler OnTouchBegan;

    public InputFilter Filter
    {
        get { return filter; }
        set { filter = value; }
    }

    public int Priority
    {
        get { return priority; }
        set { priority = value; }
    }

    protected GlobalInputManager InputManager
    {
        get
        {
            if (inputManager == null)
            {
                inputManager = LocalScene.InputManager;
            }
            return inputManager;
        }
    }

    protected void Start()
    {
        if (filter == InputFilter.None)
        {
            InputManager.AddInputData(this);
        }
    }

    protected void OnDestroy()
    {
        // Only the manager registered with is used: at teardown it may already be gone.
        if (inputManager != null)
        {
            inputManager.RemoveInputData(this);
        }
    }

    /// <summary>
    /// Offers a new touch to the OnTouchBegan handlers; true when one of them consumed it.
    /// </summary>
    public bool InternalOnTouchBegan(int touchId)
    {
        if (!enabled || OnTouchBegan == null)
        {
            return false;
        }

        bool consumed = false;
        OnTouchBegan(this, touchId, ref consumed);
        return consumed;
    }

    public TouchData GetTouchData(int touchId)
    {
        return InputManager.GetTouchData(touchId);
    }

    public Vector2 ConvertScreenToGame(Vector2 screenPosition)
    {
        return InputManager.ConvertScreenToGame(screenPosition);
    }
}
