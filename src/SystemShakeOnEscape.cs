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
    private Vector3 shakeOffset;
    private Vector3 shakenPosition;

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
        // Once shaking stops, the last offset is taken back so the object rests where it was.
        if (!shakeData.IsActive)
        {
            if (transform.position == shakenPosition)
            {
                transform.position -= shakeOffset;
            }
            shakeOffset = Vector3.zero;
        }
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
            // The last frame's offset is taken back before the new one is added, unless something
            // else (the camera follow) has placed the object since, so offsets do not accumulate.
            if (transform.position == shakenPosition)
            {
                transform.position -= shakeOffset;
            }
            shakeOffset = (Vector3) (randomDirection * shakeIntensity);
            transform.position += shakeOffset;
            shakenPosition = transform.position;

            // Linear decay. An intensity of 0.2 with a decay of 0.4 per second reaches zero after
            // 0.5 s.
            shakeIntensity -= shakeData.DecayPerSecond * Time.deltaTime;
        }
    }
}
