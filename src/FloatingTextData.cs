using UnityEngine;

/// <summary>
/// Root of a floating-text prefab spawned by GlobalFloatingText: shows Text in Color, rises along
/// Direction, sinks back while it fades out, and removes itself after Duration seconds.
/// </summary>
public class FloatingTextData : MonoBehaviour
{
    /// <summary>Height of the rise in world units per unit of Speed (speed 4 rises one 80-unit tile).</summary>
    public const float RisePerSpeed = 20f;

    protected tk2dTextMesh textMesh;
    protected string text;
    protected Color color = Color.white;
    protected Vector3 origin;
    protected float elapsed;

    public string Text
    {
        get { return text; }
        set { text = value; TextMesh.SetText(value); }
    }

    public Color Color
    {
        get { return color; }
        set { color = value; TextMesh.color = value; }
    }

    public float Speed { get; set; }
    public float Duration { get; set; }
    public Vector2 Direction { get; set; }

    protected tk2dTextMesh TextMesh
    {
        get
        {
            if (textMesh == null)
            {
                textMesh = GetComponentInChildren<tk2dTextMesh>();
            }
            return textMesh;
        }
    }

    /// <summary>
    /// The spawner places the text after setting it up, so the start point is taken here.
    /// </summary>
    protected void Start()
    {
        origin = transform.position;
    }

    protected void Update()
    {
        elapsed += Time.deltaTime;
        float t = Duration > 0f ? Mathf.Clamp01(elapsed / Duration) : 1f;
        // Up to its highest point at half time, then back down to where it started.
        transform.position = origin + (Vector3)(Direction * (Speed * RisePerSpeed * Mathf.Sin(t * Mathf.PI)));
        // Opaque for the first half, then fading out to nothing.
        Color faded = color;
        faded.a *= Mathf.Clamp01(2f - 2f * t);
        TextMesh.color = faded;
        if (t >= 1f)
        {
            Destroy(gameObject);
        }
    }
}
