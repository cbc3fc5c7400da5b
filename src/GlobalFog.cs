/*
 * Keeps a per-tile fog grid for the level and draws it as a screen-sized quad whose alpha texture
 * follows the camera. Start builds one FogData per map tile and the quad. Each FixedUpdate resets
 * the area near the view to fully fogged, then floods from every active registered light through
 * non-wall tiles, lowering each tile's distanceToEdge. Each Update copies those values for the
 * visible tiles into the texture alpha and shifts the material's UV offset, while IsHiddenByFog
 * reads the visibility left by the last light pass.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-tile fog state. distanceToEdge runs from 0, clear, to 1, fully fogged, and is what Update
/// writes into the texture alpha. floodDistance is the path cost in tiles from the light that last
/// reached the tile, and passId marks which flood pass set it. isDirty marks a tile lit in the pass
/// now running, and wasDirty one lit by the previous pass, which ResetFogIntensity hides again.
/// </summary>
public class FogData
{
    public TilePosition tilePosition;
    public float distanceToEdge;
    public bool isDirty;
    public bool wasDirty;
    public int passId;
    public float floodDistance;
    public bool isDiscovered;
    public bool isVisible;

    /// <summary>
    /// Count of dynamic blockers covering this tile; above zero, light reaches the tile but does
    /// not spread from it.
    /// </summary>
    public int fogBlockCounter;

    public FogData(int x, int y, bool discovered)
    {
        floodDistance = 0.0f;
        tilePosition.x = x;
        tilePosition.y = y;
        isDiscovered = discovered;
        isVisible = false;
        isDirty = true;
        wasDirty = true;
        fogBlockCounter = 0;
    }
}

[RequireComponent(typeof(MeshRenderer)),
RequireComponent(typeof(MeshFilter))]
public class GlobalFog : BaseSystem
{
    [SerializeField]
    protected bool initiallyDiscovered;
    [SerializeField]
    protected bool discoveredEnabled;

    protected List<FogVisionData> fogVisions;
    protected List<FogBlockerData> fogBlockers;
    protected LevelTileData levelTileData;
    protected tk2dCamera activeCamera;
    protected int currentPassId;

    /// <summary>
    /// Indexed [x, y] with the map's width and height and created in Start, so every reader needs
    /// Start to have found level tile data.
    /// </summary>
    protected FogData[,] fogData;

    public Material fogMaterial;
    protected Texture2D materialTexture;
    /// <summary>
    /// Pixel copy of the fog texture, read once in Awake; Update overwrites only alpha and uploads
    /// the whole array.
    /// </summary>
    protected Color[] textureData;
    protected Mesh viewMesh;

    protected tk2dCamera gameCamera;

    public FogData GetFogData(int x, int y)
    {
        return fogData[x, y];
    }

    public int FogWidth { get { return fogData.GetLength(0); } }
    public int FogHeight { get { return fogData.GetLength(1); } }

    /// <summary>
    /// Duplicates are ignored, so a light registered twice still runs one flood per pass.
    /// </summary>
    public void AddLightSource(FogVisionData viewer)
    {
        if (!fogVisions.Contains(viewer))
        {
            fogVisions.Add(viewer);
        }
    }

    public void RemoveLightSource(FogVisionData viewer)
    {
        fogVisions.Remove(viewer);
    }

    /// <summary>
    /// Off-map world positions, where no tile is found, count as not hidden, while the TilePosition
    /// overload below treats off-map tiles as hidden.
    /// </summary>
    public bool IsHiddenByFog(Vector2 position)
    {
        TilePosition tilePosition;
        if (levelTileData.GetTileFromWorldPosition(position, out tilePosition) &&
            IsHiddenByFog(tilePosition))
        {
            return true;
        }
        return false;
    }

    public bool IsHiddenByFog(TilePosition position)
    {
        FogData fogTileData = GetFogTileData(ref position);

        if (fogTileData == null)
        {
            return true;
        }
        // True only for tiles some light's flood reached in the last FixedUpdate.
        return !fogTileData.isVisible;
    }

    protected bool IsDynamicallyBlocked(TilePosition position)
    {
        return fogData[position.x, position.y].fogBlockCounter > 0;
    }

    /// <summary>
    /// Row-major: with a map width of 10, index 25 gives (5, 2).
    /// </summary>
    protected TilePosition GetTilePosFromIndex(int index)
    {
        TilePosition tilePos;
        tilePos.x = index % levelTileData.MapWidth;
        tilePos.y = index / levelTileData.MapWidth;
        return tilePos;
    }

    protected FogData GetFogTileData(int x, int y)
    {
        if (levelTileData.IsValidTilePosition(x, y))
        {
            return fogData[x, y];
        }
        return null;
    }
    protected FogData GetFogTileData(ref TilePosition pos)
    {
        return GetFogTileData(pos.x, pos.y);
    }

    protected override void Awake()
    {
        base.Awake();
        fogVisions = new List<FogVisionData>();
        fogBlockers = new List<FogBlockerData>();
        currentPassId = 0;

        // fogMaterial must be assigned and its _alphaTex must be a Texture2D readable on the CPU,
        // or these two lines fail.
        materialTexture = fogMaterial.GetTexture("_alphaTex") as Texture2D;
        textureData = materialTexture.GetPixels();
    }

    /// <summary>
    /// Converts the rect corners to fractional tile coordinates and rounds to the nearest tile. A
    /// rect spanning 2.4 to 4.6 tiles in x gives min 2 and max 5, which the blocker loops read as
    /// the half-open range 2, 3, 4.
    /// </summary>
    public void GetTileBoundsFor(Rect rect, out TilePosition min, out TilePosition max)
    {
        float minX, minY, maxX, maxY;

        levelTileData.TileMap.GetTileFracAtPosition(new Vector3(rect.xMin, rect.yMin), out minX, out minY);
        levelTileData.TileMap.GetTileFracAtPosition(new Vector3(rect.xMax, rect.yMax), out maxX, out maxY);

        min.x = Mathf.RoundToInt(minX);
        min.y = Mathf.RoundToInt(minY);
        max.x = Mathf.RoundToInt(maxX);
        max.y = Mathf.RoundToInt(maxY);
    }

    /// <summary>
    /// Blocks are counted per tile rather than flagged, so overlapping blockers stack and a tile
    /// stays blocked until every blocker covering it is removed.
    /// </summary>
    public void AddDynamicBlock(FogBlockerData blocker)
    {
        fogBlockers.Add(blocker);

        Rect rect = blocker.WorldRect;

        TilePosition min, max;
        GetTileBoundsFor(rect, out min, out max);

        for (int i = min.x; i < max.x; ++i)
        {
            for (int j = min.y; j < max.y; ++j)
            {
                fogData[i, j].fogBlockCounter++;
            }
        }
    }

    public void RemoveDynamicBlock(FogBlockerData blocker)
    {
        // Only registered blockers decrement, so removing one twice, or one never added, leaves
        // the counters unchanged. The bounds are recomputed from the current WorldRect, so the
        // counts balance only if that rect is the same as when it was added.
        if(!fogBlockers.Remove(blocker))
        {
            return;
        }

        Rect rect = blocker.WorldRect;

        TilePosition min, max;
        GetTileBoundsFor(rect, out min, out max);

        for (int i = min.x; i < max.x; ++i)
        {
            for (int j = min.y; j < max.y; ++j)
            {
                fogData[i, j].fogBlockCounter--;
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        levelTileData = GameScene.Instance.FindLevelTileData();

        // Without tile data the whole object is deactivated, so FixedUpdate and Update never touch
        // the missing fog grid.
        if (levelTileData == null)
        {
            Debug.LogWarning("Fog disabled. GameScene.Instance.FindLevelTileData() returned null");
            LocalGameObject.SetActive(false);
            return;
        }

        int mapWidth = levelTileData.MapWidth;
        int mapHeight = levelTileData.MapHeight;

        fogData = new FogData[mapWidth, mapHeight];

        for (int y = 0; y < mapHeight; ++y)
        {
            for (int x = 0; x < mapWidth; ++x)
            {
                fogData[x, y] = new FogData(x, y, initiallyDiscovered);
                // A fresh tile is dirty but not yet lit. ApplyFogChanges at the end of Start turns
                // isDirty into wasDirty, so the first FixedUpdate resets every tile.
                fogData[x, y].wasDirty = false;
                fogData[x, y].isDirty = true;
                fogData[x, y].passId = currentPassId;
            }
        }

        // Advancing the pass id makes the first light pass treat every tile as unvisited.
        ++currentPassId;

        Camera camera = LocalScene.FindGameCamera();
        // Without a tk2dCamera the mesh is not built, and FixedUpdate and Update return early,
        // leaving the fog inert.
        if (camera != null)
        {
            gameCamera = camera.GetComponent<tk2dCamera>();
        }

        InitFogMesh();

        ApplyFogChanges();
    }

    /// <summary>
    /// Runs one light pass and one texture write at once, so the fog matches the lights before
    /// Unity's next fixed step and frame.
    /// </summary>
    public void PrepareStartingfog()
    {
        FixedUpdate();
        Update();
    }
    
    protected void InitFogMesh()
    {
        if (levelTileData == null || gameCamera == null)
        {
            return;
        }

        viewMesh = new Mesh();
        viewMesh.hideFlags = HideFlags.DontSave;
        GetComponent<MeshFilter>().mesh = viewMesh;

        Rect visibleRect = gameCamera.ScreenExtents;

        // Tile counts the screen spans, with the negative ScreenExtents height negated. The
        // texture needs one texel per visible tile, and a smaller one is reported as an error.
        float viewTileCountX = Mathf.Ceil(visibleRect.width / levelTileData.TileWidth);
        float viewTileCountY = Mathf.Ceil(-visibleRect.height / levelTileData.TileHeight);
        if (viewTileCountX > materialTexture.width || viewTileCountY > materialTexture.height)
        {
            Debug.LogError(string.Format("Fog texture too small to current resolution. Screen ({0}x{1}). Texture ({2}x{3})",
                visibleRect.width, -visibleRect.height,
                materialTexture.width, materialTexture.height));
            viewTileCountX = Mathf.Min(viewTileCountX, materialTexture.width);
            viewTileCountY = Mathf.Min(viewTileCountY, materialTexture.height);
        }


        float viewMinX = 0.0f;
        float viewMinY = 0.0f;
        float viewMaxX = visibleRect.width;
        float viewMaxY = -visibleRect.height;
        // UVs cover only the part of the texture holding visible tiles. A 1024-unit wide view of
        // 32-unit tiles on an 80-texel texture spans 32 tiles, giving U = 0.4.
        float viewMaxU = viewMaxX / levelTileData.TileWidth / materialTexture.width;
        float viewMaxV = viewMaxY / levelTileData.TileHeight / materialTexture.height;

        viewMesh.Clear();

        viewMesh.vertices = new Vector3[] 
        {
            new Vector3(viewMinX, viewMinY,0.0f),
            new Vector3(viewMinX,viewMinY + viewMaxY, 0.0f),
            new Vector3(viewMinX+viewMaxX,viewMinY + viewMaxY, 0.0f),
            new Vector3(viewMinX+viewMaxX,viewMinY, 0.0f)
        };

        // Order matters for some reason. If below is set to ABCD on mac  via editor, then it gets set to ADCB when ran on device
        viewMesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, viewMaxV), new Vector2(viewMaxU, viewMaxV), new Vector2(viewMaxU, 0) };

        viewMesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };

    }

    protected int ManhattanDistance(ref TilePosition posA, ref TilePosition posB)
    {
        return Mathf.Abs(posA.x - posB.x) + Mathf.Abs(posA.y - posB.y);
    }

    protected void ResetFogIntensity()
    {
        // Cell count of the map, used as a far flood distance for hidden tiles.
        int unreachableLength = levelTileData.MapWidth*levelTileData.MapHeight;

        foreach (FogData fogTileData in fogData)
        {
            // Only tiles lit in the previous pass need hiding, which spares a full reset of the
            // grid.
            if (fogTileData.wasDirty)
            {
                fogTileData.wasDirty = false;
                fogTileData.isVisible = false;
                fogTileData.floodDistance = unreachableLength;
            }
        }
    }

    protected void ApplyFogChanges()
    {
        foreach (FogData fogTileData in fogData)
        {
            if (fogTileData.isDirty || fogTileData.wasDirty)
            {
                // Right after ResetFogIntensity wasDirty is false everywhere, so this reduces to
                // wasDirty = isDirty. Tiles lit this pass are remembered for the next reset, and
                // the rest drop out.
                fogTileData.wasDirty = fogTileData.isDirty || !fogTileData.wasDirty;
                fogTileData.isDirty = false;
            }
        }
    }

    protected void TryAddPosition(LinkedList<FogData> searchList, TilePosition position, float distanceToTile)
    {
        if (levelTileData.IsValidTilePosition(position) && !levelTileData.IsWallTile(position))
        {
            FogData fogTileData = fogData[position.x, position.y];
            // A tile joins the queue when this pass has not reached it yet or a shorter path is
            // found. A tile may therefore be queued more than once, and its distance only falls
            // within a pass. Walls and off-map tiles are never queued, so they are never lit.
            if (fogTileData.passId != currentPassId || fogTileData.floodDistance > distanceToTile)
            {
                fogTileData.passId = currentPassId;
                fogTileData.floodDistance = distanceToTile;
                searchList.AddLast(fogTileData);
            }
        }
    }

    /// <summary>
    /// Floods from the light's tile with a FIFO queue, orthogonal steps costing 1 and diagonal ones
    /// 1.41, until the cost reaches the range in tiles plus two. Tiles within range are marked
    /// discovered, and distanceToEdge keeps the minimum across lights, so overlapping lights give
    /// the clearest value. Lights whose tile lies outside the update range are skipped.
    /// </summary>
    protected void ApplyLightSource(FogVisionData light, TilePosition updateRangeMin, TilePosition updateRangeMax)
    {
        TilePosition tilePos;
        if (!levelTileData.GetTileFromWorldPosition(light.LocalTransform.position, out tilePos))
        {
            return;
        }

        if (tilePos.x < updateRangeMin.x || tilePos.x > updateRangeMax.x ||
            tilePos.y < updateRangeMin.y || tilePos.y > updateRangeMax.y)
        {
            return;
        }

        // With a range of 160 and 32-unit tiles, maxDistance is 5 and the flood stops before cost
        // 7.
        float maxFloodDistance = Mathf.Max(light.Range / levelTileData.TileWidth, light.Range / levelTileData.TileHeight);
        maxFloodDistance += 2.0f; // + buffer

        FogData currentFogTileData = fogData[tilePos.x, tilePos.y];
        LinkedList<FogData> searchList = new LinkedList<FogData>();

        if (currentFogTileData != null)
        {
            currentFogTileData.floodDistance = 0.0f;
            currentFogTileData.passId = currentPassId;
            searchList.AddLast(currentFogTileData);
        }

        float tileSize = levelTileData.TileWidth;
        float maxDistance = light.Range / tileSize;
        Vector2 lightPosition = light.LocalTransform.position;
        while (searchList.First != null)
        {
            FogData fogTileData = searchList.First.Value;
            searchList.RemoveFirst();

            fogTileData.isVisible = true;
            fogTileData.isDiscovered = fogTileData.isDiscovered || fogTileData.floodDistance < maxDistance;
                
            fogTileData.isDirty = true;
            // Tiles more than 1.5 tiles past the range get no clearing from this light, and those
            // more than 1.5 inside it become clear. The band between uses the true distance from
            // the tile center: at 176 units from a 160-range light with 32-unit tiles, (176 - 160)
            // / 32 = 0.5 maps to 0.75.
            float dist = fogTileData.floodDistance - maxDistance;

            if (dist > 1.5f)
            {
                fogTileData.distanceToEdge = Mathf.Min(1.0f, fogTileData.distanceToEdge);
            }
            else if (dist < -1.5f)
            {
                fogTileData.distanceToEdge = Mathf.Min(0.0f, fogTileData.distanceToEdge);
            }
            else
            {
                Vector2 fogPosition = levelTileData.GetTileCenter(fogTileData.tilePosition);
                float actualDistance = (fogPosition - lightPosition).magnitude;
                float distFromRange = (actualDistance - light.Range) / tileSize;
                distFromRange = Mathf.Clamp(distFromRange, -1.0f, 1.0f);
                distFromRange = (distFromRange + 1.0f) / 2.0f;

                fogTileData.distanceToEdge = Mathf.Min(distFromRange, fogTileData.distanceToEdge);
            }

            // A blocked tile is lit itself but passes no light to its neighbours.
            if (IsDynamicallyBlocked(fogTileData.tilePosition))
            {
                continue;
            }

            TilePosition neighbor;
            float attemptedDistance = fogTileData.floodDistance + 1.0f;    // Up, Down, Left, Right

            if (attemptedDistance < maxFloodDistance)
            {
                neighbor.x = fogTileData.tilePosition.x - 1;
                neighbor.y = fogTileData.tilePosition.y;
                TryAddPosition(searchList, neighbor, attemptedDistance);

                neighbor.x = fogTileData.tilePosition.x + 1;
                neighbor.y = fogTileData.tilePosition.y;
                TryAddPosition(searchList, neighbor, attemptedDistance);

                neighbor.x = fogTileData.tilePosition.x;
                neighbor.y = fogTileData.tilePosition.y + 1;
                TryAddPosition(searchList, neighbor, attemptedDistance);

                neighbor.x = fogTileData.tilePosition.x;
                neighbor.y = fogTileData.tilePosition.y - 1;
                TryAddPosition(searchList, neighbor, attemptedDistance);
            }

            attemptedDistance = fogTileData.floodDistance + 1.41f;   // 1.41f is tile sq sqrt(2)
            // attempt diagonal
            if (attemptedDistance < maxFloodDistance)
            {
                neighbor.x = fogTileData.tilePosition.x - 1;
                neighbor.y = fogTileData.tilePosition.y - 1;
                TryAddPosition(searchList, neighbor, attemptedDistance);

                neighbor.x = fogTileData.tilePosition.x + 1;
                neighbor.y = fogTileData.tilePosition.y - 1;
                TryAddPosition(searchList, neighbor, attemptedDistance);

                neighbor.x = fogTileData.tilePosition.x + 1;
                neighbor.y = fogTileData.tilePosition.y + 1;
                TryAddPosition(searchList, neighbor, attemptedDistance);

                neighbor.x = fogTileData.tilePosition.x - 1;
                neighbor.y = fogTileData.tilePosition.y + 1;
                TryAddPosition(searchList, neighbor, attemptedDistance);
            }
        }         

        // A new pass id per light lets the next light re-enter tiles this one reached.
        ++currentPassId;
    }

    /// <summary>
    /// Light pass over the visible rect plus five tiles, clamped to the map. distanceToEdge is
    /// reset to 1, fully fogged, across that range before the lights lower it, and the tiles lit
    /// by the last pass are hidden again until a light reaches them.
    /// </summary>
    protected void FixedUpdate()
    {
        if (gameCamera == null)
        {
            return;
        }

        Rect visibleRect = tk2dCameraExt.GetVisibleRect(gameCamera);

        TilePosition tileRangeMin;
        // The loops below run from the first corner to the second, so (xMin, yMax) must map to the
        // lower tile indices.
        levelTileData.GetTileFromWorldPosition(new Vector2(visibleRect.xMin, visibleRect.yMax), out tileRangeMin);
        TilePosition tileRangeMax;
        levelTileData.GetTileFromWorldPosition(new Vector2(visibleRect.xMax, visibleRect.yMin), out tileRangeMax);

        // The margin lets lights up to five tiles off screen still run their flood.
        tileRangeMin.x = Mathf.Max(0, tileRangeMin.x - 5);
        tileRangeMin.y = Mathf.Max(0, tileRangeMin.y - 5);

        tileRangeMax.x = Mathf.Min(levelTileData.MapWidth - 1, tileRangeMax.x + 5);
        tileRangeMax.y = Mathf.Min(levelTileData.MapHeight - 1, tileRangeMax.y + 5);

        for (int y = tileRangeMin.y; y <= tileRangeMax.y; ++y)
        {
            for (int x = tileRangeMin.x; x <= tileRangeMax.x; ++x)
            {
                fogData[x, y].distanceToEdge = 1.0f;
            }
        }

        ResetFogIntensity();
        foreach (FogVisionData lightSource in fogVisions)
        {
            if (lightSource.enabled && lightSource.LocalGameObject.activeInHierarchy)
            {
                ApplyLightSource(lightSource, tileRangeMin, tileRangeMax);
            }
        }
        ApplyFogChanges();
    }

    protected void Update()
    {
        if (gameCamera == null)
        {
            return;
        }

        // Not re-rendering the texture, but updating the strength
        Rect visibleRect = tk2dCameraExt.GetVisibleRect(gameCamera);

        TilePosition tileRangeMin;
        levelTileData.GetTileFromWorldPosition(new Vector2(visibleRect.xMin, visibleRect.yMax), out tileRangeMin);
        TilePosition tileRangeMax;
        levelTileData.GetTileFromWorldPosition(new Vector2(visibleRect.xMax, visibleRect.yMin), out tileRangeMax);

        // A one-tile margin covers the partly visible border tiles.
        tileRangeMin.x = Mathf.Max(0, tileRangeMin.x - 1);
        tileRangeMin.y = Mathf.Max(0, tileRangeMin.y - 1);

        tileRangeMax.x = Mathf.Min(levelTileData.MapWidth - 1, tileRangeMax.x + 1);
        tileRangeMax.y = Mathf.Min(levelTileData.MapHeight - 1, tileRangeMax.y + 1);

        int textureX = 0;
        int textureY = 0;
        for (int y = tileRangeMin.y; y <= tileRangeMax.y; ++y)
        {
            textureX = 0;
            for (int x = tileRangeMin.x; x <= tileRangeMax.x; ++x)
            {
                // Tiles are packed from texel (0, 0) row by row, so the texture must be at least
                // as many texels wide and tall as the tile range.
                int textureIndex = textureY * materialTexture.width + textureX;
                FogData fogTileData = fogData[x, y];
                textureData[textureIndex].a = fogTileData.distanceToEdge;
                ++textureX;
            }
            ++textureY;
        }

        // Rewrites and uploads the whole texture every frame.
        materialTexture.SetPixels(textureData);
        materialTexture.Apply();

        Vector2 offsetPosition = levelTileData.GetTileOrigin(tileRangeMin);
        Vector2 textureOffsetPosition = gameCamera.transform.position;
        // With the camera 1600 units right of the range's origin tile, the x offset is 1600 / 80 /
        // 32 = 0.625.
        Vector4 localPos = (textureOffsetPosition - offsetPosition) / 80.0f / 32.0f; // 80 tiles per texture. 32 pixels per tile
        fogMaterial.SetVector("_uvOffset", localPos);

        // The quad follows the camera position each frame.
        LocalTransform.SetPosition2D(textureOffsetPosition);
    }

    /// <summary>
    /// Outlines the camera's visible rect in the editor when this object is selected.
    /// </summary>
    protected void OnDrawGizmosSelected()
    {
        if (gameCamera == null)
        {
            return;
        }
        Rect visibleRect = tk2dCameraExt.GetVisibleRect(gameCamera);
        Vector3 topLeft = new Vector3(visibleRect.x, visibleRect.y, 0);
        Vector3 topRight = new Vector3(visibleRect.x, visibleRect.y + visibleRect.height, 0);
        Vector3 bottomLeft = new Vector3(visibleRect.x + visibleRect.width, visibleRect.y, 0);
        Vector3 bottomRight = new Vector3(visibleRect.x + visibleRect.width, visibleRect.y + visibleRect.height, 0);

        Gizmos.DrawLine(topLeft, topRight);
        Gizmos.DrawLine(bottomLeft, bottomRight);
        Gizmos.DrawLine(topLeft, bottomLeft);
        Gizmos.DrawLine(topRight, bottomRight);
    }
}
