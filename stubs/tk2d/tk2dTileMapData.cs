// Stand-in for 2D Toolkit's tk2dTileMapData: the tile size (tile (0, 0) starts at the map's local origin).
using UnityEngine;

public class tk2dTileMapData
{
    public Vector3 tileSize = new Vector3(1f, 1f, 1f);
}
