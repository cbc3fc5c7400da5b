using UnityEngine;

/// <summary>
/// This is responsible for spawning floating text that moves up and then sinks
/// back into the ground. Used when characters take damage or heal.
/// </summary>
public class GlobalFloatingText : MonoBehaviour
{
    [SerializeField]
    protected FloatingTextData[] floatingTextPrefabs;
    /// <summary>
    /// Initialize
    /// </summary>
    protected void Awake()
    {
        // Each prefab is instantiated once and destroyed right away, during Awake, before any text
        // is spawned.
        foreach (FloatingTextData floatingText in floatingTextPrefabs)
        {
            FloatingTextData instance = Instantiate(floatingText) as FloatingTextData;
            Destroy(instance.gameObject);
        }
    }

    public void SpawnText(Vector2 startPos, string text)
    {
        SpawnText(startPos, text, Fonts.SmallFont);
    }

    public void SpawnText(Vector2 startPos, string text, Fonts fontStyle)
    {
        // Defaults are white text rising up at speed 2 for 0.75 seconds.
        SpawnText(startPos, text, fontStyle, Color.white, Vector2.up, 2f, 0.75f);
    }

    public void SpawnText(Vector2 startPos, string text, Fonts fontStyle, Color color)
    {
        SpawnText(startPos, text, fontStyle, color, Vector2.up, 2f, 0.75f);
    }

    public void SpawnText(Vector2 startPos, string text, Fonts fontStyle, Color color, Vector2 direction)
    {
        SpawnText(startPos, text, fontStyle, color, direction, 2f, 0.75f);
    }

    public void SpawnText(Vector2 startPos, string text, Fonts fontStyle, Color color, Vector2 direction, float speed)
    {
        SpawnText(startPos, text, fontStyle, color, direction, speed, 0.75f);
    }

    /// <summary>
    /// Spawns ascending and sinking text out of the ground.
    /// </summary>
    /// <param name="startPos">Position to start at, should be in 2D space like (0, 100)</param>
    /// <param name="text">Text to show up</param>
    public void SpawnText(Vector2 startPos, string text, Fonts fontStyle, Color color,
        Vector2 direction, float speed, float duration)
    {
        // The Fonts value is used directly as an array index, so floatingTextPrefabs must be
        // ordered like the Fonts enum.
        int fontIndex = (int)fontStyle;

        if (fontIndex >= floatingTextPrefabs.Length)
        {
            // A font with no prefab is logged and skipped rather than thrown on.
            Debug.Log("GlobalFloatingText.SpawnText font missing (" + fontIndex + ")");
            return;
        }

        FloatingTextData fltData = Instantiate(floatingTextPrefabs[fontIndex]) as FloatingTextData;
        // Spawned text is parented to this object, so it follows this transform.
        fltData.transform.parent = this.transform;
        fltData.Text = text;
        fltData.Color = color;
        fltData.Speed = speed;
        fltData.Duration = duration;
        fltData.Direction = direction;
        fltData.transform.SetPosition2D(startPos);
    }
}
