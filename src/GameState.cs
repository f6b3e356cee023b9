using System.Collections.Generic;

public class User
{
	public string Name;
	public int Power;
	public int DisplayKingdomId;
}

public class KingdomsHandler
{
	public Dictionary<int, string> Names = new Dictionary<int, string>();

	/// <summary>
	/// "#7 Eastmarch" for a named kingdom, "#7" for another.
	/// </summary>
	public string GetDisplayKingdomName(int kingdomId)
	{
		string name;
		return Names.TryGetValue(kingdomId, out name) ? "#" + kingdomId + " " + name : "#" + kingdomId;
	}
}

public class Resource
{
	public int Amount;
}

public class VipState
{
	public bool IsActive;
	public int Level;
}

public class VIPLevel
{
	/// <summary>
	/// The free speed-up window, in minutes.
	/// </summary>
	public int FreeSpeedUp;
}

public class Subscription
{
	public bool IsCollected;
}
