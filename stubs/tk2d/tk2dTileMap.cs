// Stand-in for 2D Toolkit's tk2dTileMap (rectangular maps): no drawing; maps world positions to tile coordinates.
using UnityEngine;

public class tk2dTileMap : MonoBehaviour
{
    public int width = 128;
    public int height = 128;
    public tk2dTileMapData data = new tk2dTileMapData();

    /// <summary>
    /// Tile coordinates (fractional) of a world position: local / tileSize. True when the
    /// position lies on the map.
    /// </summary>
    public bool GetTileFracAtPosition(Vector3 position, out float x, out float y)
    {
        Vector3 local = transform.InverseTransformPoint(position);
        x = local.x / data.tileSize.x;
        y = local.y / data.tileSize.y;
        return x >= 0f && x <= width && y >= 0f && y <= height;
    }
}
