using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's tile grid, baked into the scene: tile kinds, world/tile conversion, walkability and
/// paths. Tile (0, 0) has its origin corner at LevelWorldOrigin (this object's position); x grows
/// right and y up. tiles[x + y * mapWidth] holds FloorTile (walkable), WallTile (blocks walking,
/// light and projectiles) or BlockedTile (blocks walking only, e.g. a pit). Tiles outside the grid
/// count as walls.
/// </summary>
public class LevelTileData : MonoBehaviour
{
	public const int FloorTile = 0;
	public const int WallTile = 1;
	public const int BlockedTile = 2;

	public int mapWidth;
	public int mapHeight;
	public float tileWidth = 32f;
	public float tileHeight = 32f;
	public int[] tiles = new int[0];
	/// <summary>
	/// The painted tile map, on this object with its tile origin at 0 and the grid's tile size;
	/// found or made to match the grid when not set.
	/// </summary>
	public tk2dTileMap tileMap;

	public int MapWidth { get { return mapWidth; } }
	public int MapHeight { get { return mapHeight; } }
	public float TileWidth { get { return tileWidth; } }
	public float TileHeight { get { return tileHeight; } }

	public Vector2 LevelWorldOrigin
	{
		get { return transform.position; }
	}

	public Vector2 LevelSize
	{
		get { return new Vector2(mapWidth * tileWidth, mapHeight * tileHeight); }
	}

	public tk2dTileMap TileMap
	{
		get
		{
			if (tileMap == null)
			{
				tileMap = GetComponent<tk2dTileMap>();
			}
			if (tileMap == null)
			{
				// A map matching the grid, for the callers working in tk2d tile coordinates.
				tileMap = gameObject.AddComponent<tk2dTileMap>();
				tileMap.width = mapWidth;
				tileMap.height = mapHeight;
				tileMap.data.tileSize = new Vector3(tileWidth, tileHeight, 1f);
			}
			return tileMap;
		}
	}

	public bool IsValidTilePosition(int x, int y)
	{
		return x >= 0 && y >= 0 && x < mapWidth && y < mapHeight;
	}

	public bool IsValidTilePosition(TilePosition position)
	{
		return IsValidTilePosition(position.x, position.y);
	}

	protected int GetTile(int x, int y)
	{
		int index = x + y * mapWidth;
		return IsValidTilePosition(x, y) && index < tiles.Length ? tiles[index] : WallTile;
	}

	public bool IsWallTile(TilePosition position)
	{
		return GetTile(position.x, position.y) == WallTile;
	}

	public bool IsTileWalkable(int x, int y)
	{
		return GetTile(x, y) == FloorTile;
	}

	/// <summary>
	/// The tile under a world position. The tile is given even outside the grid (so callers can
	/// test the tiles beyond an edge); the result tells whether it is on the grid.
	/// </summary>
	public bool GetTileFromWorldPosition(Vector2 position, out TilePosition tile)
	{
		Vector2 local = position - LevelWorldOrigin;
		tile = new TilePosition(Mathf.FloorToInt(local.x / tileWidth), Mathf.FloorToInt(local.y / tileHeight));
		return IsValidTilePosition(tile);
	}

	public Vector2 GetTileOrigin(TilePosition tile)
	{
		return LevelWorldOrigin + new Vector2(tile.x * tileWidth, tile.y * tileHeight);
	}

	public Vector2 GetTileCenter(TilePosition tile)
	{
		return GetTileOrigin(tile) + new Vector2(tileWidth * 0.5f, tileHeight * 0.5f);
	}

	/// <summary>Projectiles fly over floors and pits, and stop at walls and the grid's edge.</summary>
	public bool DoesPositionAllowProjectile(Vector2 position)
	{
		TilePosition tile;
		return GetTileFromWorldPosition(position, out tile) && !IsWallTile(tile);
	}

	/// <summary>
	/// A* over walkable tiles, 8-connected; a diagonal step needs both tiles beside it walkable,
	/// so paths never cut a wall corner. Returns the tiles after start up to end, or null when end
	/// cannot be reached.
	/// </summary>
	public List<TilePosition> FindPath(TilePosition start, TilePosition end)
	{
		if (!IsValidTilePosition(start) || !IsTileWalkable(end.x, end.y))
		{
			return null;
		}
		int count = mapWidth * mapHeight;
		float[] cost = new float[count];
		int[] cameFrom = new int[count];
		bool[] closed = new bool[count];
		for (int i = 0; i < count; ++i)
		{
			cost[i] = float.MaxValue;
			cameFrom[i] = -1;
		}
		int startIndex = start.x + start.y * mapWidth;
		int endIndex = end.x + end.y * mapWidth;
		cost[startIndex] = 0f;
		PriorityQueue<int, float> open = new PriorityQueue<int, float>();
		open.Enqueue(startIndex, Heuristic(start.x, start.y, end));

		while (open.Count > 0)
		{
			int current = open.Dequeue();
			if (current == endIndex)
			{
				List<TilePosition> path = new List<TilePosition>();
				for (int index = endIndex; index != startIndex; index = cameFrom[index])
				{
					path.Add(new TilePosition(index % mapWidth, index / mapWidth));
				}
				path.Reverse();
				return path;
			}
			if (closed[current])
			{
				continue;
			}
			closed[current] = true;

			int x = current % mapWidth;
			int y = current / mapWidth;
			for (int dy = -1; dy <= 1; ++dy)
			{
				for (int dx = -1; dx <= 1; ++dx)
				{
					if ((dx == 0 && dy == 0) || !IsTileWalkable(x + dx, y + dy))
					{
						continue;
					}
					bool diagonal = dx != 0 && dy != 0;
					if (diagonal && (!IsTileWalkable(x + dx, y) || !IsTileWalkable(x, y + dy)))
					{
						continue;
					}
					int next = (x + dx) + (y + dy) * mapWidth;
					float nextCost = cost[current] + (diagonal ? 1.4142136f : 1f);
					if (!closed[next] && nextCost < cost[next])
					{
						cost[next] = nextCost;
						cameFrom[next] = current;
						open.Enqueue(next, nextCost + Heuristic(x + dx, y + dy, end));
					}
				}
			}
		}
		return null;
	}

	// Octile distance: the cost of the shortest 8-connected route on an empty grid.
	protected static float Heuristic(int x, int y, TilePosition end)
	{
		int dx = Mathf.Abs(end.x - x);
		int dy = Mathf.Abs(end.y - y);
		return Mathf.Max(dx, dy) + 0.4142136f * Mathf.Min(dx, dy);
	}

	/// <summary>
	/// True when every tile the straight segment touches is walkable. The tiles are walked in
	/// order; a segment passing exactly through a tile corner must also clear both side tiles.
	/// </summary>
	public bool RangeWalkableTest(Vector2 from, Vector2 to)
	{
		Vector2 origin = LevelWorldOrigin;
		Vector2 a = new Vector2((from.x - origin.x) / tileWidth, (from.y - origin.y) / tileHeight);
		Vector2 b = new Vector2((to.x - origin.x) / tileWidth, (to.y - origin.y) / tileHeight);
		int x = Mathf.FloorToInt(a.x);
		int y = Mathf.FloorToInt(a.y);
		int endX = Mathf.FloorToInt(b.x);
		int endY = Mathf.FloorToInt(b.y);
		int stepX = b.x > a.x ? 1 : -1;
		int stepY = b.y > a.y ? 1 : -1;
		float lengthX = Mathf.Abs(b.x - a.x);
		float lengthY = Mathf.Abs(b.y - a.y);
		// Fraction of the segment at which the next column / row boundary is crossed.
		float deltaX = lengthX > 0f ? 1f / lengthX : float.PositiveInfinity;
		float deltaY = lengthY > 0f ? 1f / lengthY : float.PositiveInfinity;
		float nextX = lengthX > 0f ? (stepX > 0 ? x + 1 - a.x : a.x - x) * deltaX : float.PositiveInfinity;
		float nextY = lengthY > 0f ? (stepY > 0 ? y + 1 - a.y : a.y - y) * deltaY : float.PositiveInfinity;

		if (!IsTileWalkable(x, y))
		{
			return false;
		}
		int stepsLeft = Mathf.Abs(endX - x) + Mathf.Abs(endY - y);
		while ((x != endX || y != endY) && stepsLeft-- > 0)
		{
			if (nextX < nextY)
			{
				nextX += deltaX;
				x += stepX;
			}
			else if (nextY < nextX)
			{
				nextY += deltaY;
				y += stepY;
			}
			else
			{
				if (!IsTileWalkable(x + stepX, y) || !IsTileWalkable(x, y + stepY))
				{
					return false;
				}
				nextX += deltaX;
				nextY += deltaY;
				x += stepX;
				y += stepY;
				--stepsLeft;
			}
			if (!IsTileWalkable(x, y))
			{
				return false;
			}
		}
		return true;
	}
}
