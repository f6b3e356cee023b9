using UnityEngine;

public class Landmark
{
	public string Name;
	public uint ID;
	public Vector2 Coordinates;
}

public class MapCacheResource
{
	public Vector2 GridPosition;
}

public class KingdomTile
{
	public MapCacheResource cacheResource;
}

public class Bonuses
{
	/// <summary>
	/// Bonus names by bonus id.
	/// </summary>
	public static string[] Names = new string[0];
}
