/// <summary>
/// A tile coordinate on the level grid. Tile (0, 0) is the one whose origin corner lies at
/// LevelTileData.LevelWorldOrigin; x grows to the right and y upwards, like world space.
/// </summary>
[System.Serializable]
public struct TilePosition
{
	public int x;
	public int y;

	public TilePosition(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
