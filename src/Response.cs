using System;
using SimpleJson;

/// <summary>
/// A server reply: its code and data. A reply that carries the user's power updates it, and a change
/// raises UpdatePower.
/// </summary>
public class Response
{
	public static event Action UpdatePower;

	public int Code { get; private set; }
	public JSONNode Data { get; private set; }

	public void SetReply(int code, JSONNode data)
	{
		Code = code;
		Data = data;
		object power;
		if (data != null && data.TryGetValue("power", out power) && Game.Instance.User != null && Game.Instance.User.Power != ConvertJson.ToInt32(power))
		{
			Game.Instance.User.Power = ConvertJson.ToInt32(power);
			if (UpdatePower != null)
				UpdatePower();
		}
	}
}
