/*
 * Clamps a unit's velocity against the level's tile grid and then moves the unit, once per physics
 * step. Start looks up the level tile data, and FixedUpdate retries that lookup and disables the
 * component if the data is still missing. FixedUpdate first applies queued forces. It then maps
 * the collision rect's corners, as they are now and as they would be after one step of velocity,
 * to tiles. Finally it uses the two walkability helpers to test the column or row that the rect
 * would enter.
 */
using UnityEngine;

/// <summary>
/// Each fixed step, shortens Velocity so the collision rect stops short of non-walkable tiles, then
/// moves the unit by it. The change is made per axis, against the tiles the rect spans now.
/// </summary>
[RequireComponent(typeof(MovementData))]
public class ServiceLevelCollisions : BaseSystem
{
    private MovementData movementData;
    private LevelTileData tileData;

    protected override void Awake()
    {
        base.Awake();

        movementData = GetComponent<MovementData>();
    }

    protected override void Start()
    {
        base.Start();

        tileData = GameScene.Instance.FindLevelTileData();
        if (tileData == null)
        {
            Debug.LogWarning("Static.FindLevelTileData() returned null");
            enabled = false;
        }
    }

    protected void FixedUpdate()
    {
        if (tileData == null)
        {
            // Retried on each step when Start found no tile data. The component disables itself if
            // the data is still absent.
            tileData = GameScene.Instance.FindLevelTileData();
            if (tileData == null)
            {
                enabled = false;
                return;
            }
        }

        // execute pending forces
        if (movementData.HasPendingForces())
        {
            movementData.ApplyPendingForces();
        }

        Rect collisionRect = movementData.CollisionRect;
        Vector2 topLeft = new Vector2(collisionRect.xMin, collisionRect.yMin);
        Vector2 bottomRight = new Vector2(collisionRect.xMax, collisionRect.yMax);

        Vector2 topLeftNextFrame = topLeft + movementData.Velocity;
        Vector2 bottomRightNextFrame = bottomRight + movementData.Velocity;

        TilePosition tileTopLeft = new TilePosition();
        TilePosition tileBottomRight = new TilePosition();
        tileData.GetTileFromWorldPosition(topLeft, out tileTopLeft);
        // Both max-corner lookups use the same half-unit inward offset, so the current and next
        // tile indices are measured alike.
        tileData.GetTileFromWorldPosition(bottomRight - new Vector2(0.5f, 0.5f), out tileBottomRight);

        TilePosition tileTopLeftNextFrame = new TilePosition();
        TilePosition tileBottomRightNextFrame = new TilePosition();
        tileData.GetTileFromWorldPosition(topLeftNextFrame, out tileTopLeftNextFrame);
        tileData.GetTileFromWorldPosition(bottomRightNextFrame - new Vector2(0.5f, 0.5f), out tileBottomRightNextFrame);

        Vector2 nextVelocity = movementData.Velocity;
        // Gap left between the rect and the edge of a blocked tile after clamping.
        float divisionOffset = 0.05f;

        // horizontal collisions

        if (tileTopLeftNextFrame.x < tileTopLeft.x &&
            !IsVerticalSectionWalkable(tileTopLeftNextFrame.x, tileTopLeft.y, tileBottomRight.y))
        {
            // When moving left into a blocked column, the left edge is placed just inside the
            // origin of the tile it is in now. With an origin x of 32, a left edge at 33 and
            // velocity.x of -4, the stop is 32.05 and velocity.x becomes -0.95.
            float noCollisionPos = tileData.GetTileOrigin(tileTopLeft).x + divisionOffset;
            nextVelocity.x = noCollisionPos - topLeft.x;
        }

        // The right check runs after the left one, so if both fire, its value is the one kept. The
        // same holds for the two vertical checks.
        if (tileBottomRightNextFrame.x > tileBottomRight.x &&
            !IsVerticalSectionWalkable(tileBottomRightNextFrame.x, tileTopLeft.y, tileBottomRight.y))
        {
            // When moving right into a blocked column, the right edge stops just short of the
            // blocked tile's origin x. For example, an origin of 64 and a right edge at 63 give
            // 63.95 and a velocity.x of 0.95.
            float noCollisionPos = tileData.GetTileOrigin(tileBottomRightNextFrame).x - divisionOffset;
            nextVelocity.x = noCollisionPos - bottomRight.x;
        }

        // vertical collisions

        if (tileTopLeftNextFrame.y < tileTopLeft.y &&
            !IsHorizontalSectionWalkable(tileTopLeftNextFrame.y, tileTopLeft.x, tileBottomRight.x))
        {
            float noCollisionPos = tileData.GetTileOrigin(tileTopLeft).y + divisionOffset;
            nextVelocity.y = noCollisionPos - topLeft.y;
        }

        if (tileBottomRightNextFrame.y > tileBottomRight.y &&
            !IsHorizontalSectionWalkable(tileBottomRightNextFrame.y, tileTopLeft.x, tileBottomRight.x))
        {
            float noCollisionPos = tileData.GetTileOrigin(tileBottomRightNextFrame).y - divisionOffset;
            nextVelocity.y = noCollisionPos - bottomRight.y;
        }

        // Stored back so that later readers of Velocity see the clamped value.
        movementData.Velocity = nextVelocity;
        // Nothing else moves a unit: it steps by the velocity that stops short of the walls.
        LocalTransform.position += (Vector3)nextVelocity;
    }

    /// <summary>
    /// Bounds are inclusive. If y1 is above y2 the loop does not run and the section counts as
    /// walkable.
    /// </summary>
    protected bool IsVerticalSectionWalkable(int x, int y1, int y2)
    {
        // bottom to top
        for (int y = y1; y <= y2; ++y)
        {
            if (!tileData.IsTileWalkable(x, y))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Same inclusive rule as the vertical check: if x1 is above x2, the row counts as walkable.
    /// </summary>
    protected bool IsHorizontalSectionWalkable(int y, int x1, int x2)
    {
        // left to right
        for (int x = x1; x <= x2; ++x)
        {
            if (!tileData.IsTileWalkable(x, y))
            {
                return false;
            }
        }

        return true;
    }
}
