/*
 * Turns one claimed touch into move targets. OnTouchBegan stores the touch id, and Update reads
 * that touch each frame, setting a new move intent while it is held and forgetting the id once it
 * ends or is canceled.
 */
using UnityEngine;

[RequireComponent(typeof(AdventurerIntentData))]
[RequireComponent(typeof(InputData))]
public class SystemAdventurerTouchInput : BaseSystem
{
	private AdventurerIntentData adventurerIntent;
    private InputData inputData;

    /// <summary>
    /// -1 means no touch is claimed.
    /// </summary>
    private int touchId;

    protected override void Awake()
    {
        base.Awake();

        touchId = -1;
        adventurerIntent = GetComponent<AdventurerIntentData>();
		inputData = GetComponent<InputData>();
    }

    protected override void RegisterDataEvents()
    {
        inputData.OnTouchBegan += OnTouchBegan;
    }
    protected override void UnregisterDataEvents()
    {
        inputData.OnTouchBegan -= OnTouchBegan;
    }

    protected void OnTouchBegan(InputData data, int touchId, ref bool consumed)
    {
        // A new touch replaces any touch claimed earlier.
        this.touchId = touchId;
        consumed = true;
    }

	protected void Update()
    {
        if(touchId != -1)
        {
            TouchData touchData = inputData.GetTouchData(touchId);
            if(touchData.Phase == TouchPhase.Began || touchData.Phase == TouchPhase.Moved ||
                touchData.Phase == TouchPhase.Stationary)
            {
				// We are converted at this point since we may need to handle this differently for game and UI objects
				Vector2 gamePosition = inputData.ConvertScreenToGame(touchData.Position);
				// Targets within 1 unit are ignored, so small finger jitter does not reset the
				// intent. A current target of (3,0) and a touch at (3.5,0) leave the intent
				// unchanged.
				if (!Vector2Ext.IsNear(gamePosition, adventurerIntent.Position, 1f))
				{
					adventurerIntent.SetMoveIntent(gamePosition);
				}
            }
            else
            {
                if(touchData.Phase == TouchPhase.Ended || touchData.Phase == TouchPhase.Canceled)
                {
                     this.touchId = -1;
                }
            }
        }
    }
}
