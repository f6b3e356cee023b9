// Stand-in for the game's server and the client that talks to it, in one in-process object. It holds
// the config (catalog included), the accounts, which account this device plays and which Facebook and
// Google Play ids are linked to which account, all from the "server" section of the stand-in data.
// Requests answer on the next frame. While "reachable" in the data file is false it answers nothing
// (code 0); the file is read again at each request.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using SimpleJson;

public class RequestManager
{

	readonly JSONNode server = StandInData.Current["server"];
	string pendingNetwork;
	string pendingSocialId;

	public static RequestManager Instance
	{
		get { return StandInData.Instance<RequestManager>(); }
	}

	string DeviceAccount
	{
		get { return ConvertJson.ToString(server.GetValue("deviceAccount")); }
	}

	JSONNode Account
	{
		get { return server["accounts"][DeviceAccount]; }
	}

	JSONNode Links(string network)
	{
		return server[network + "Links"];
	}

	static bool Reachable()
	{
		JSONNode now = StandInData.Read()["server"];
		return now == null || !Equals(now.GetValue("reachable"), false);
	}

	static void Set(JSONNode node, string key, object value)
	{
		node.Remove(key);
		node.Add(key, value);
	}

	JSONNode PowerReply()
	{
		return new JSONNode { { "power", Account["user"].GetValue("power") } };
	}

	/// <summary>
	/// The device account's state together with the game's config.
	/// </summary>
	public IEnumerator GetGameState(Response response)
	{
		yield return null;
		if (!Reachable())
			yield break;
		JSONNode state = new JSONNode();
		foreach (KeyValuePair<string, object> pair in server["config"].Concat(Account))
			state.Add(pair.Key, pair.Value);
		response.SetReply(200, state);
	}

	/// <summary>
	/// 200 only for a purchase that the billing service recorded, of the product with that backend id.
	/// </summary>
	public IEnumerator ValidateAndroidTransaction(string originalJson, string signature, string productBackendId, Response response)
	{
		yield return null;
		if (!Reachable())
			yield break;
		GooglePurchase purchase = IAP.recorded.Find(p => p.originalJson == originalJson && p.signature == signature);
		JSONNode pack = ((JSONArray)server["config"].GetValue("catalog")).Cast<JSONNode>().FirstOrDefault(p => ConvertJson.ToString(p.GetValue("backendId")) == productBackendId);
		bool valid = purchase != null && pack != null && ConvertJson.ToString(pack.GetValue("productId")) == purchase.productId;
		response.SetReply(valid ? 200 : 400, PowerReply());
	}

	public void CheckConnectionToMasterServer(Action onFail, Action onSuccess)
	{
		Action answer = Reachable() ? onSuccess : onFail;
		if (answer != null)
			answer();
	}

	/// <summary>
	/// Links a social id to the device account. When another account holds it already, the reply
	/// names that account under the network's name, and the link waits for the player's choice.
	/// </summary>
	public IEnumerator LinkAccount(string network, string socialId, string token, Response response)
	{
		yield return null;
		if (!Reachable())
			yield break;
		string linked = ConvertJson.ToString(Links(network).GetValue(socialId));
		if (linked == string.Empty || linked == DeviceAccount)
		{
			Set(Links(network), socialId, DeviceAccount);
			response.SetReply(200, null);
			yield break;
		}
		pendingNetwork = network;
		pendingSocialId = socialId;
		JSONNode user = server["accounts"][linked]["user"];
		JSONNode other = new JSONNode { { "name", user.GetValue("name") }, { "power", user.GetValue("power") }, { "k", user.GetValue("kingdom") } };
		response.SetReply(200, new JSONNode { { network, other } });
	}

	/// <summary>
	/// "mobile" links the waiting social id to the device account; the other choice moves the device
	/// to the account linked to it.
	/// </summary>
	public IEnumerator ChooseLinkAccount(string network, string choice, Response response)
	{
		yield return null;
		if (!Reachable())
			yield break;
		if (pendingNetwork != network)
		{
			response.SetReply(400, null);
			yield break;
		}
		if (choice == "mobile")
			Set(Links(network), pendingSocialId, DeviceAccount);
		else
			Set(server, "deviceAccount", Links(network).GetValue(pendingSocialId));
		pendingNetwork = null;
		response.SetReply(200, null);
	}

	/// <summary>
	/// Gives the day's reward item once, while the bonus is available. The day it was collected on
	/// becomes the day in a row.
	/// </summary>
	public IEnumerator CollectDailyBonus(Response response)
	{
		yield return null;
		if (!Reachable())
			yield break;
		JSONNode bonus = Account["dailyBonus"];
		if (!Equals(bonus.GetValue("available"), true))
		{
			response.SetReply(400, null);
			yield break;
		}
		string day = ConvertJson.ToString(bonus.GetValue("rewardToCollect"));
		JSONNode reward = ((JSONArray)server["config"].GetValue("dailyRewards")).Cast<JSONNode>().First(r => ConvertJson.ToString(r.GetValue("day")) == day);
		string itemId = ConvertJson.ToString(reward.GetValue("itemId"));
		Set(bonus, "available", false);
		Set(bonus, "dayInARow", bonus.GetValue("dayInARowForReward"));
		Set(bonus, "dayInARowForReward", 0);
		Set(Account["items"], itemId, ConvertJson.ToInt32(Account["items"].GetValue(itemId)) + 1);
		JSONNode reply = PowerReply();
		reply.Add("itemId", itemId);
		reply.Add("dayInARow", bonus.GetValue("dayInARow"));
		reply.Add("dayInARowForReward", 0);
		response.SetReply(200, reply);
	}
}
