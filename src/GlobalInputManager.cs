/*
 * Tracks every active touch by finger id and routes each new touch to one handler. Each Update
 * first drops touches that ended or were canceled in an earlier frame. It then copies this frame's
 * Unity touches into TouchData entries. Unless input is disabled or a tk2d UI item is pressed, it
 * dispatches each began touch to UI-camera colliders first, then game-camera colliders, then
 * InputData registered through AddInputData with no filter. Within each stage handlers are tried
 * in ascending Priority, and the first that returns true stops the dispatch. Cameras are looked up
 * in Start, so before then, or with no camera, the conversion helpers log a warning and return
 * fallback values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GlobalInputManager : BaseComponent
{
    public bool showTraces = false;
    public bool disableInputEvents = false;

    private Camera UICamera;
    private Camera gameCamera;

    /// <summary>
    /// Handlers registered by AddInputData, kept in registration order. The same instance can be
    /// added twice and is then listed, and tried, twice.
    /// </summary>
    private LinkedList<InputData> inputs;
    /// <summary>
    /// Live touches keyed by Unity fingerId. An entry stays for the frame in which its phase
    /// becomes Ended or Canceled, and is removed at the start of the next Update.
    /// </summary>
    private Dictionary<int, TouchData> touches;
	
    // Top-level tk2d UIManager
    private tk2dUIManager uiManager;

    #region properties
    public bool DisableInputEvents
    {
        get
        {
            return disableInputEvents;
        }

        set
        {
            disableInputEvents = value;
        }
    }
    #endregion properties

    #region public

    public void AddInputData(InputData inputData)
    {
        inputs.AddLast(inputData);
    }

    public void RemoveInputData(InputData inputData)
    {
        // LinkedList.Find returns the first matching node, so one call removes one registration.
        // Removing a handler that was never added does nothing.
        var node = inputs.Find(inputData);
        if (node != null)
        {
            inputs.Remove(node);
        }
    }

    public bool HasTouchData(int touchId)
    {
        return touches.ContainsKey(touchId);
    }

    /// <summary>
    /// Returns null for an id that is not in the table, including a touch already removed by
    /// CleanCompletedTouches.
    /// </summary>
    public TouchData GetTouchData(int touchId)
    {
        TouchData data;
        if (touches.TryGetValue(touchId, out data))
        {
            return data;
        }

        return null;
    }

    /// <summary>
    /// The Vector2 becomes a Vector3 with z 0, which ScreenToWorldPoint reads as a distance of 0
    /// from the camera, and the z of the result is dropped on return. Without a UI camera the
    /// screen coordinates are handed back unchanged.
    /// </summary>
    public Vector2 ConvertScreenToUI(Vector2 screenPosition)
    {
        if(UICamera == null)
        {
            Debug.LogWarning("ConvertScreenToUI called with no UI camera in the scene");
            return screenPosition;
        }

        return UICamera.ScreenToWorldPoint(screenPosition);
    }

    public Vector2 ConvertScreenToGame(Vector2 screenPosition)
    {
        if(gameCamera == null)
        {
            Debug.LogWarning("ConvertScreenToGame called with no game camera in the scene");
            return screenPosition;
        }

        return gameCamera.ScreenToWorldPoint(screenPosition);
    }

    public Ray ConvertScreenToUIRay (Vector2 screenPosition)
    {
        if(UICamera == null)
        {
            Debug.LogWarning("ConvertScreenToUIRay called with no UI camera in the scene");
            // The fallback ray starts at the raw screen coordinates and points along world +z.
            return new Ray(screenPosition, Vector3.forward);
        }

        return UICamera.ScreenPointToRay(screenPosition);
    }
    public Ray ConvertScreenToGameRay(Vector2 screenPosition)
    {
        if(gameCamera == null)
        {
            Debug.LogWarning("ConvertScreenToGameRay called with no game camera in the scene");
            return new Ray(screenPosition, Vector3.forward);
        }

        return gameCamera.ScreenPointToRay(screenPosition);
    }

    /// <summary>
    /// Length of the camera's clip range, so near 0.3 and far 1000 give 999.7. Returns 1 when no
    /// camera was found.
    /// </summary>
    public float UICameraDepthDistance
    {
        get
        {
            if(UICamera == null)
            {
                Debug.LogWarning("UICameraDepthDistance called with no UI camera in the scene");
                return 1.0f;
            }

            return UICamera.farClipPlane - UICamera.nearClipPlane;
        }
    }
    public float GameCameraDepthDistance
    {
        get
        {
            if(gameCamera == null)
            {
                Debug.LogWarning("GameCameraDepthDistance called with no game camera in the scene");
                return 1.0f;
            }

            return gameCamera.farClipPlane - gameCamera.nearClipPlane;
        }
    }

    #endregion public

    #region execution flow

    protected void Awake()
    {
        // Resets the flag even if it was set in the inspector.
        disableInputEvents = false;
        inputs = new LinkedList<InputData>();
        touches = new Dictionary<int, TouchData>();
    }
    protected void Start()
    {
        // Runs after every Awake, so the cameras and the tk2d manager are fetched once here.
        // Cameras created later are not picked up by these fields.
        uiManager = tk2dUIManager.Instance;
        UICamera = LocalScene.FindUICamera();
        if(UICamera == null)
        {
            Debug.LogWarning("Static.FindUICamera() returned null");
        }
        gameCamera = LocalScene.FindGameCamera();
    }
    #endregion execution flow

    #region protected

    /// <summary>
    /// Casts one ray through the touch point and keeps every hit whose collider carries InputData
    /// with the given filter; hit distance plays no part. Candidates run in ascending Priority, and
    /// ties keep hit order because LINQ orderby is stable. The first whose InternalOnTouchBegan
    /// returns true ends the search with true. For example, hits with priorities 5 and 2 try 2
    /// first. Returns false for a missing camera, no hits or no taker.
    /// </summary>
    protected bool DispatchWithColliders(TouchData touchData, Camera projectionCamera, InputFilter filter)
    {
        if(projectionCamera == null)
        {
            return false;
        }

        Ray ray = projectionCamera.ScreenPointToRay(touchData.Position);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        if(hits != null && hits.Length > 0)
        {
            IEnumerable<InputData> results = from hit in hits
                                                where hit.collider.GetComponent<InputData>() != null
                                                select hit.collider.GetComponent<InputData>();
            
            results = from m in results
                        where m.Filter == filter
                        orderby m.Priority
                        select m;
            foreach (var item in results)
            {
                if (item.InternalOnTouchBegan(touchData.touchId) == true)
                {
                    return true;
                }
            }
        }

        return false;
    }

	/// <summary>
	/// Called only for touches whose Began entry Update has just stored, so the lookup finds one.
	/// UI colliders get the touch before game colliders, and both come before handlers registered
	/// without a filter; a true result at any stage ends the chain.
	/// </summary>
	protected void DispatchTouchBegan(int touchId)
    {
        TouchData touchData = GetTouchData(touchId);
        if (DispatchWithColliders(touchData, UICamera, InputFilter.UICollider))
        {
            return;
        }

        if (DispatchWithColliders(touchData, gameCamera, InputFilter.GameCollider))
        {
            return;
        }

        // Select and sort our components that we need to dispatch the event to
        var results = from input in inputs
                      where input.Filter == InputFilter.None
                      orderby input.Priority
                      select input;

        foreach (var input in results)
        {
            if (input.InternalOnTouchBegan(touchData.touchId) == true)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Keys are collected first because a Dictionary cannot be modified while it is being
    /// enumerated.
    /// </summary>
    protected void CleanCompletedTouches()
    {
        List<int> removeList = new List<int>();
        foreach (var item in touches)
        {
            var phase = item.Value.Phase;

            if (phase == TouchPhase.Ended ||
                phase == TouchPhase.Canceled)
            {
                removeList.Add(item.Key);
            }
        }

        foreach (var key in removeList)
        {
            touches.Remove(key);
        }
    }

	/// <summary>
	/// Cleanup runs before input is read, so a touch that ended last frame is gone before this
	/// frame's phases are written. Readers therefore see Ended or Canceled for exactly one frame.
	/// </summary>
	protected void Update()
    {
        // Folded into inactive below, so a pressed tk2d UI item blocks began dispatch for this
        // frame.
        bool isMouseDown = true;
        // Clean up old input touches
        CleanCompletedTouches();

		// Touches are still recorded while inactive; only the began dispatch below is skipped.
		bool inactive = disableInputEvents;

		// Read input
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch touch = Input.GetTouch(i);

            var data = default(TouchData);
			switch (touch.phase)
			{
				case TouchPhase.Began:
                    data = new TouchData(touch);
                    // A reused fingerId overwrites any entry left over from an earlier touch.
                    touches[touch.fingerId] = data;
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    {
                        data = GetTouchData(touch.fingerId);
                        if (data != null)
                        {
                            // The existing TouchData object is updated in place, so any holder of
                            // it sees the new phase and position.
                            data.phase = touch.phase;
                            data.position = touch.position;
                        }
                        else
                        {
                            // A non-began phase for an unknown finger gets a fresh entry. A
                            // Canceled one is stored as Began, while an Ended one stays Ended and
                            // is removed next frame.
                            Debug.LogWarning("Unexpected touch input state");
                            data = new TouchData(touch);
                            if (data.phase == TouchPhase.Canceled)
                            {
                                data.phase = TouchPhase.Began;
                            }

                            touches[touch.fingerId] = data;
                        }
                    }
					break;
			}
		}

		// Check ui item to determine input state
        if (uiManager != null && uiManager.PressedUIItem != null)
        {
            inactive |= isMouseDown;
        }

		// Dispatch began events only while input is active
		if (!inactive)
		{
			// Only touches whose Unity phase is Began this frame are dispatched, once each.
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch (i);
				if (touch.phase == TouchPhase.Began)
				{
                    DispatchTouchBegan(touch.fingerId);
				}
			}
		}
        if(showTraces)
        {
            DebugPrintTouchData();
        }
    }
    #endregion protected
    #region debug methods
    /// <summary>
    /// Builds one string covering all tracked touches and logs it only when at least one exists.
    /// Update calls this only when showTraces is on.
    /// </summary>
    protected void DebugPrintTouchData()
    {
        string output = string.Empty;
        foreach(var element in touches)
        {
            output += string.Format("Id {0}({1}) Phase {2} ({3},{4})",
                                    element.Key,
                                    element.Value.TouchId,
                                    element.Value.Phase,
                                    element.Value.Position.x,
                                    element.Value.Position.y);
        }

        if(output.Length > 0)
        {
            output = "InputManager Touches :\n" + output;
            Debug.Log(output);
        }
    }

    #endregion debug methods
}
