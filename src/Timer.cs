using System;

/// <summary>
/// A countdown driven by hand: the owner calls Update(deltaTime) every frame. Start (re)starts it
/// from the full duration; when it runs out it stops and raises OnTimerExpired once.
/// </summary>
public class Timer
{
    public event Action<Timer> OnTimerExpired;

    private readonly float duration;
    private float remainingTime;
    private bool isActive;

    public Timer(float duration)
    {
        this.duration = duration;
    }

    // True from Start until it expires or is stopped.
    public bool IsActive { get { return isActive; } }

    // Seconds left while running; 0 once expired or stopped.
    public float RemainingTime { get { return remainingTime; } }

    public void Start()
    {
        remainingTime = duration;
        isActive = true;
    }

    public void Stop()
    {
        isActive = false;
        remainingTime = 0f;
    }

    public void Update(float deltaTime)
    {
        if (!isActive)
        {
            return;
        }
        remainingTime -= deltaTime;
        if (remainingTime <= 0f)
        {
            Stop();
            if (OnTimerExpired != null)
            {
                OnTimerExpired(this);
            }
        }
    }
}
