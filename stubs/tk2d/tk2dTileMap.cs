// Stand-in for 2D Toolkit's tk2dTileMap (rectangular maps): no drawing; maps world positions to tile coordinates and holds layers of tile ids.
using UnityEngine;

public class tk2dTileMap : MonoBehaviour
{
    public int width = 128;
    public int height = 128;
    public tk2dTileMapData data = new tk2dTileMapData();
    public tk2dRuntime.TileMap.Layer[] Layers = new tk2dRuntime.TileMap.Layer[0];

    /// <summary>
    /// Tile coordinates (fractional) of a world position: (local - tileOrigin) / tileSize. True when the
    /// position lies on the map.
    /// </summary>
    public bool GetTileFracAtPosition(Vector3 position, out float x, out float y)
    {
        Vector3 local = transform.InverseTransformPoint(position);
        x = (local.x - data.tileOrigin.x) / data.tileSize.x;
        y = (local.y - data.tileOrigin.y) / data.tileSize.y;
        return x >= 0f && x <= width && y >= 0f && y <= height;
    }

    public bool GetTileAtPosition(Vector3 position, out int x, out int y)
    {
        float fx, fy;
        bool onMap = GetTileFracAtPosition(position, out fx, out fy);
        x = (int)fx;
        y = (int)fy;
        return onMap && x < width && y < height;
    }

    /// <summary>The local position of a tile's origin corner.</summary>
    public Vector3 GetTilePosition(int x, int y)
    {
        return new Vector3(data.tileOrigin.x + x * data.tileSize.x, data.tileOrigin.y + y * data.tileSize.y, 0f);
    }
}
