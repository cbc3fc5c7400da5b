/// <summary>
/// Makes a game object rotate inside a given range.
/// A value in degrees must be specified for: Start angle, end angle and the full loop duration.
/// <para />
/// Optionally can rotate continually or start automatically.
/// Can be controlled externally by calls to <see cref="Rotate"/>.
/// <para />
/// Works in game time (not real time)
/// </summary>
public class SystemRotate : BaseSystem
{
	/// <summary>
	/// Automatically loop between start and end angle and rotate.
	/// </summary>
    public bool loop;
	
	/// <summary>
	/// Automatically rotate the game object when enabled.
	/// </summary>
	public bool autoStart;
	
	/// <summary>
	/// Start rotation angle.
	/// </summary>
    public float startAngle;
	
	/// <summary>
	/// End rotation angle.
	/// </summary>
    public float endAngle = 360;
	
	/// <summary>
	/// Duration in seconds of a full rotation loop (between start and end angle).
	/// </summary>
    public float loopDuration = 0.5f;

    protected Sequence sequence;
    protected override void Awake()
    {
        base.Awake();

        // Runs on real time, so the sequence advances regardless of game time.
        sequence = new Sequence(SequenceTimeSource.RealTime);
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        if(autoStart) {
          Rotate(startAngle, endAngle,loopDuration);
        }
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        // Pending rotations are dropped on disable. With autoStart, re-enabling starts fresh from
        // startAngle.
        sequence.CancelActions();
    }

    /// <summary>
    /// Starts a rotation and then loops if specified.
    /// </summary>
	/// <param name="startAngle">Start angle.</param>
	/// <param name="endAngle">End angle.</param>
	/// <param name="duration">Duration expressed in seconds.</param>
    public void Rotate(float startAngle, float endAngle, float duration)
    {
		// Allow calling this in the start
		if(sequence == null) {
			sequence = new Sequence(SequenceTimeSource.RealTime);
		}
      // Each call appends a timed rotation followed by the completion callback.
      sequence.AddAction(
          Actions.RotateLocalTimed(this.transform, startAngle, endAngle, duration).Then(
          Actions.UpdateOnce(OnRotateComplete)
          )
      );
    }

    protected void OnRotateComplete()
    {
      if(loop)
      {
        // The loop restarts with the field values, not the arguments of the last Rotate call.
        Rotate(startAngle,endAngle,loopDuration);
      }

    }

    void Update()
    {
        sequence.Update();
    }

    
}
