/// <summary>
/// Scales the game object to fill the UI.
/// </summary>
public class SystemScaleToScreen : BaseSystem
{
    /// <summary>
    /// Scales horizontally to width.
    /// </summary>
    public bool scaleX;
	
	/// <summary>
	/// Scales vertically to height (down/up).
	/// </summary>
    public bool scaleY;

    protected tk2dTiledSprite sprite;
	protected override void Awake ()
    {
		base.Awake();
        sprite = GetComponent<tk2dTiledSprite>();
    }

    protected override void Start()
    {
        base.Start();
        // Without a tk2dTiledSprite, nothing is scaled.
        if (sprite != null)
        {

            float scaleXValue = 1;
            float scaleYValue = 1;
            
            if (scaleX)
            {
                // Example: a screen 1024 wide and a sprite 256 wide give an X scale of 4.
                scaleXValue = LocalScene.FindTkCameraUI().ScreenExtents.width/ sprite.dimensions.x;
            }

            if (scaleY)
            {
                // The extents height is negative (tk2d), so it is negated: a 768 screen and a 192 sprite give 4.
                scaleYValue = -LocalScene.FindTkCameraUI().ScreenExtents.height / sprite.dimensions.y;
            }

            sprite.scale = new UnityEngine.Vector3(scaleXValue, scaleYValue, 1);
        }
    }

}
