using System;
using UnityEngine;

/// <summary>
/// Handles the shaking of the target gameObject.
/// </summary>
[RequireComponent (typeof(ShakeData))]
[RequireComponent (typeof(Transform))]
public class SystemShakeOnEscape : BaseSystem
{
    private LevelStateData levelState;
    private SceneModalState sceneModalState;
    private ShakeData shakeData;

    private float shakeIntensity;

    protected override void Awake ()
    {
        base.Awake ();

        shakeIntensity = 0.0f;

        shakeData = GetComponent<ShakeData>();
    }

    protected override void Start ()
    {
        // RegisterDataEvents reads both references, so they are assigned before base.Start().
        levelState = GameScene.Instance.FindLevelStateData();
        sceneModalState = GameScene.Instance.SceneModalState;

        base.Start ();
    }

    protected override void RegisterDataEvents ()
    {
        levelState.OnLevelStateChanged += OnLevelStateChanged;
        sceneModalState.OnModalStackChanged += OnModalStackChanged;
    }

    protected override void UnregisterDataEvents ()
    {
        levelState.OnLevelStateChanged -= OnLevelStateChanged;
        sceneModalState.OnModalStackChanged -= OnModalStackChanged;
    }

    protected void OnLevelStateChanged ( LevelStateData data )
    {
        SetShakingState ();
    }

    protected void OnModalStackChanged ( SceneModalState modalState, ModalData previousModal )
    {
        SetShakingState ();
    }

    protected void SetShakingState ()
    {
        // Shakes only while escaping and while no modal is open. Either event can switch it.
        shakeData.IsActive = levelState.LevelState == LevelState.Escaping && !sceneModalState.HasModalOpen;
    }

    protected void Update ()
    {
        if (shakeData.IsActive)
        {
            if (shakeIntensity < 0)
            {
                // Once the intensity drops below zero, it is reloaded from ShakeData, giving
                // repeated decaying bursts.
                shakeIntensity = shakeData.Intensity;
            }

            Vector2 randomDirection = UnityEngine.Random.insideUnitCircle;
            // The random offset is added to the current position every frame, so offsets
            // accumulate.
            transform.position += (Vector3) (randomDirection * shakeIntensity);

            // Linear decay. An intensity of 0.2 with a decay of 0.4 per second reaches zero after
            // 0.5 s.
            shakeIntensity -= shakeData.DecayPerSecond * Time.deltaTime;
        }
    }
}
