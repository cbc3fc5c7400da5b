using UnityEngine;

/// <summary>
/// A fire trap's flames. With a pause, the sequence burns for burnDuration, then goes out for
/// pauseDuration (no damage, flames stopped), and so on; without one it burns steadily, as
/// ServiceTrap sets it. Like the other trap data, its Sequence is advanced by the owner of
/// ServiceTrap.Sequences.
/// </summary>
public class FireTrapData : MonoBehaviour
{
    public float startDelay;
    public float burnDuration = 2f;
    public float pauseDuration;

    protected bool isSequenceRunning;
    protected ServiceTrap serviceTrap;
    protected TrapStatsData stats;
    protected ParticleSystem[] flames;

    public Sequence Sequence { get; protected set; }

    private void Awake()
    {
        Sequence = new Sequence(SequenceTimeSource.GameTime);
        serviceTrap = GetComponent<ServiceTrap>();
        stats = GetComponent<TrapStatsData>();
        flames = GetComponentsInChildren<ParticleSystem>();
    }

    public void StartSequence()
    {
        // The guard keeps a second loop from being queued while one runs.
        if (!isSequenceRunning)
        {
            isSequenceRunning = true;
            if (pauseDuration > 0f)
            {
                Sequence.AddAction(Actions.Delay(startDelay).Then(Actions.UpdateOnce(ContinueLoop)));
            }
        }
    }

    protected void ContinueLoop()
    {
        Sequence.AddAction(Actions.UpdateOnce(() => SetBurning(true)).Then(
            Actions.Delay(burnDuration).Then(
            Actions.UpdateOnce(() => SetBurning(false)).Then(
            Actions.Delay(pauseDuration).Then(
            Actions.UpdateOnce(ContinueLoop))))));
    }

    public void StopSequence()
    {
        Sequence.CancelActions();
        isSequenceRunning = false;
    }

    /// <summary>
    /// Flames come back only while the trap is armed and powered; a disarm or power-off stops this loop.
    /// </summary>
    protected void SetBurning(bool burning)
    {
        TrapActivationData state = serviceTrap != null ? serviceTrap.TrapState : null;
        burning = burning && (state == null || (state.isArmed && state.isPowered));
        if (stats != null)
        {
            stats.shouldDoDamage = burning;
        }
        foreach (ParticleSystem flame in flames)
        {
            if (burning)
            {
                flame.Play();
            }
            else
            {
                flame.Stop();
            }
        }
    }
}
