/*
 * Spins the object endlessly around its local Z axis through an action sequence timed on game
 * time. StartSequence queues startDelay and then ContinueLoop. ContinueLoop queues one 360-degree
 * timed turn followed by another call to itself, so turns chain until StopSequence cancels the
 * queue and restores the identity rotation.
 */
using UnityEngine;

public class SpinningTrapData : MonoBehaviour
{
    #region Public fields
    public bool counterClockwise;
    public float fullRotationTime = 2f;
    public float startDelay;
    #endregion

    #region Protected fields
    protected bool isSequenceRunning;
    #endregion

    #region Properties
    public Sequence Sequence { get; protected set; }
    #endregion

    #region Methods
    private void Awake()
    {
        Sequence = new Sequence(SequenceTimeSource.GameTime);
        transform.localRotation = Quaternion.identity;
    }

    public void StartSequence()
    {
        // The flag stops a repeated StartSequence from queuing a second, parallel loop.
        if (!isSequenceRunning)
        {
            Sequence.AddAction(Actions.Delay(startDelay).Then(Actions.UpdateOnce(ContinueLoop)));
            isSequenceRunning = true;
        }
    }

    protected void ContinueLoop()
    {
        Sequence.AddAction(Actions.RotateLocalTimed(transform, 0, counterClockwise ? 360 : -360, fullRotationTime).Then(Actions.UpdateOnce(ContinueLoop)));
    }

    public void StopSequence()
    {
        Sequence.CancelActions();
        transform.localRotation = Quaternion.identity;
        isSequenceRunning = false;
    }
    #endregion
}
