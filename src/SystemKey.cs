using UnityEngine;

// Whenever a key is picked, play appropriate audio
[RequireComponent(typeof(PickableData))]
public class SystemKey : BaseSystem
{
    public Color textColor = Color.white;
    protected PickableData pickableData;

    // Called to initialize the component.
    protected override void Awake()
    {
        base.Awake();
        pickableData = GetComponent<PickableData>();
        // Subscribed in Awake because RegisterDataEvents is left empty. UnregisterDataEvents still
        // removes the handler.
        pickableData.OnPicked += OnPicked;
    }

    // Called to register to events.
    protected override void RegisterDataEvents()
    {
    }

    // Called to unregister from events.
    protected override void UnregisterDataEvents()
    {
        pickableData.OnPicked -= OnPicked;
    }

    // When picked up, destory self.
    protected void OnPicked(PickableData data)
    {
        LocalScene.FloatingText.SpawnText(transform.GetPosition2D()
                                     , "+ 1"
                                     , Fonts.SmallFont
                                     , textColor
                                     , Vector2.up
                                     , 5.0f
                                     , 1.5f);

        AkSoundEngine.PostEvent("Play_Collect_Key", gameObject);
        // Stats are logged only when a GameScene exists; the text and the sound happen either way.
        if (GameScene.Instance != null)
        {
            GameScene.Instance.FindLevelStatsData().LogEvent(GameplayEventInt.KeyCollected);
            GameScene.Instance.FindLevelStatsData().KeyCount++;
        }
        // Destroyed last, after the text and sound have used its position and object.
        Destroy(gameObject);
    }
}
