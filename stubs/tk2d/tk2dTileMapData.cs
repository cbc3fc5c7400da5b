// Stand-in for 2D Toolkit's tk2dTileMapData: the tile size and the local origin of tile (0, 0).
using UnityEngine;

public class tk2dTileMapData
{
    public Vector3 tileSize = new Vector3(1f, 1f, 1f);
    public Vector3 tileOrigin = Vector3.zero;
}
