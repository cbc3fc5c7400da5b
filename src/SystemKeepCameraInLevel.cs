using UnityEngine;

// This component helps to keep the 2DToolkit, tk2dCamera component (attached to same GameObject),
// simulated viewing area (not a camera at all, but a rough approximation to one for ortho projection)  
// inside the 'display area' as defined by the grid tile area which defines the planar region of the level (the map).
[RequireComponent(typeof(tk2dCamera))]
[RequireComponent(typeof(Transform))]
public class SystemKeepCameraInLevel : BaseSystem
{
    protected tk2dCamera localCamera;   // Access to the simulated 'viewable area' as rough approximation of a camera

    // Called to initialize the component.
    protected override void Start()
    {
        base.Start();
        localCamera = GetComponent<tk2dCamera>();
        // A missing level only logs a warning here. The clamp then does nothing until level data
        // exists.
        if (GameScene.Instance.FindLevelTileData() == null)
        {
            Debug.LogWarning("SystemKeepCameraInLevel : FindLevelTileData returned null");
        }
        // Clamps at once so the first rendered frame is already inside the level.
        FixedUpdate();
    }

    // Called to allow for non-regular time steps in updating the component.
    protected void FixedUpdate()
    {
        ClampToDungeonPosition();
    }

    // Update the current position ensuring it remains in the renderable range
    protected void ClampToDungeonPosition()
    {
        LevelTileData levelTiles = GameScene.Instance.FindLevelTileData();
        if (levelTiles != null)
        {
            Vector2 levelOrigin = levelTiles.LevelWorldOrigin;
            Vector2 levelSize = levelTiles.LevelSize;

            Vector2 clampPosition = transform.position;
            // The upper bound subtracts the view size so the far edge stays inside the level. For
            // example, origin 0, level width 2048 and scaled width 1024 keep x between 0 and 1024.
            clampPosition.x = Mathf.Clamp(clampPosition.x, levelOrigin.x, levelOrigin.x + levelSize.x - localCamera.ScaledResolution.x);
            clampPosition.y = Mathf.Clamp(clampPosition.y, levelOrigin.y, levelOrigin.y + levelSize.y - localCamera.ScaledResolution.y);
            transform.SetPosition2D(clampPosition);
        }
    }
}
