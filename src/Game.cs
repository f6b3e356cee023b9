/*
 * Turns the server's game-state JSON into a Game. Load builds a fresh instance field by field and
 * assigns Instance only at the end. The landmark, VIP and bonus tables are static and are replaced
 * as Load reaches them. Missing objects are replaced by empty nodes, and Nodes turns missing
 * arrays into empty sequences, so an absent section leaves its part empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SimpleJson;
using UnityEngine;

/// <summary>
/// The player's game state and the game's config, as the server's game-state reply gives them. Load
/// replaces Instance with a new state; until the first load it is empty.
/// </summary>
public class Game
{
	/// <summary>
	/// Starts as an empty Game, so code reading Instance before the first Load sees empty lists and
	/// a null User.
	/// </summary>
	public static Game Instance = new Game();

	/// <summary>
	/// These tables belong to the class, not to Instance, and each Load overwrites them.
	/// </summary>
	public static Dictionary<uint, LandmarkBonus> LandmarkBonuses = new Dictionary<uint, LandmarkBonus>();
	public static Landmark[] KingdomLandmarks = new Landmark[0];
	public static VIPLevel[] VIPLevels = new VIPLevel[0];

	public List<IAPStoreProduct> InAppPurchaseStoreItems = new List<IAPStoreProduct>();
	public int PromosDisplayMode;
	public List<JSONNode> DailyRewards = new List<JSONNode>();
	public ItemsHandler Items = new ItemsHandler();
	public int CurrentDayInARowForDailyReward;
	public int CurrentDayInARow;
	public int CurrentRewardToBeCollectedForDailyReward;
	public bool isDailyBonusAvailable;
	public User User;
	public KingdomsHandler Kingdoms = new KingdomsHandler();
	public Dictionary<int, Subscription> PlayerSubscriptions = new Dictionary<int, Subscription>();
	public VipState VipState = new VipState();
	public float VideoAdsSpeedupPercent;
	public int VideoAdsMinTimer;
	public int VideoAdsMaxTimer;
	public List<QueueTimer> Timers = new List<QueueTimer>();
	private Dictionary<int, Resource> resources = new Dictionary<int, Resource>();

	public class LandmarkBonus
	{
		public int BonusID;
		public int BonusValue;
	}

	/// <summary>
	/// An unknown id yields a new Resource that is not stored, so changes to it are lost.
	/// </summary>
	public Resource getResource(int id)
	{
		Resource resource;
		return resources.TryGetValue(id, out resource) ? resource : new Resource();
	}

	public static void Load(JSONNode state)
	{
		Game game = new Game();
		game.PromosDisplayMode = Int(state, "promosDisplayMode");

		foreach (JSONNode pack in Nodes(state, "catalog"))
		{
			// Each reward becomes a display entry with its text, amount and icon; the raw rewards
			// array is passed on as well.
			List<StoreProductDisplay> offering = Nodes(pack, "rewards").Select(r => new StoreProductDisplay(string.Empty, 0f) { displayText = Text(r, "text"), displayAmount = Int(r, "amount"), displayIcon = Text(r, "icon") }).ToList();
			// Activator.CreateInstance matches these fourteen arguments to a constructor, so both
			// product types need one that takes them in this order. Enum.Parse throws for a type
			// that is not a PackType name. A flag counts only when its value equals boxed true, so
			// the string "true" reads as false.
			object[] args = { Enum.Parse(typeof(IAPStoreProduct.PackType), Text(pack, "type")), Text(pack, "backendId"), Text(pack, "productId"), Text(pack, "name"), Int(pack, "gold"), Int(pack, "days"), offering, pack.GetValue("rewards") as JSONArray, Equals(pack.GetValue("unique"), true), Date(pack, "start"), Date(pack, "end"), Text(pack, "specialTitle"), Text(pack, "specialDescription"), Date(pack, "expire") };
			game.InAppPurchaseStoreItems.Add((IAPStoreProduct)Activator.CreateInstance(Equals(pack.GetValue("promo"), true) ? typeof(IAPStoreProductAssetBundle) : typeof(IAPStoreProduct), args));
		}

		// Owned quantities are looked up by the item id as a decimal string; id 12 reads
		// items["12"].
		JSONNode owned = state["items"] ?? new JSONNode();
		foreach (JSONNode node in Nodes(state, "itemCatalog"))
		{
			Item item = Equals(node.GetValue("march"), true) ? new ItemMarchSpeedUp() : new Item();
			item.Id = Int(node, "id");
			item.Name = Text(node, "name");
			item.Icon = Text(node, "icon");
			item.Seconds = Int(node, "seconds");
			item.InStore = Equals(node.GetValue("store"), true);
			// Only the exact text Speedup gives the speed-up category; any other text gives None.
			item.Category = Text(node, "category") == "Speedup" ? ItemsHandler.ItemCategory.Speedup : ItemsHandler.ItemCategory.None;
			item.Quantity = Int(owned, item.Id.ToString());
			game.Items.All.Add(item);
		}

		game.DailyRewards = Nodes(state, "dailyRewards").ToList();
		JSONNode bonus = state["dailyBonus"] ?? new JSONNode();
		game.CurrentDayInARowForDailyReward = Int(bonus, "dayInARowForReward");
		game.CurrentDayInARow = Int(bonus, "dayInARow");
		game.CurrentRewardToBeCollectedForDailyReward = Int(bonus, "rewardToCollect");
		game.isDailyBonusAvailable = Equals(bonus.GetValue("available"), true);

		JSONNode user = state["user"] ?? new JSONNode();
		game.User = new User { Name = Text(user, "name"), Power = Int(user, "power"), DisplayKingdomId = Int(user, "kingdom") };
		// Kingdoms, resources and subscriptions arrive as objects keyed by numeric strings, and
		// int.Parse throws on any other key.
		foreach (KeyValuePair<string, object> kingdom in state["kingdoms"] ?? new JSONNode())
			game.Kingdoms.Names[int.Parse(kingdom.Key)] = ConvertJson.ToString(kingdom.Value);
		foreach (KeyValuePair<string, object> resource in state["resources"] ?? new JSONNode())
			game.resources[int.Parse(resource.Key)] = new Resource { Amount = ConvertJson.ToInt32(resource.Value) };
		foreach (KeyValuePair<string, object> subscription in state["subscriptions"] ?? new JSONNode())
			game.PlayerSubscriptions[int.Parse(subscription.Key)] = new Subscription { IsCollected = Equals(((JSONNode)subscription.Value).GetValue("collected"), true) };

		JSONNode vip = state["vip"] ?? new JSONNode();
		game.VipState = new VipState { IsActive = Equals(vip.GetValue("active"), true), Level = Int(vip, "level") };
		// The array keeps the JSON order, and GameManager indexes it by VIP level.
		VIPLevels = Nodes(state, "vipLevels").Select(l => new VIPLevel { FreeSpeedUp = Int(l, "freeSpeedUp") }).ToArray();

		JSONNode ads = state["videoAds"] ?? new JSONNode();
		// Convert.ToSingle gives 0 when the value is missing.
		game.VideoAdsSpeedupPercent = Convert.ToSingle(ads.GetValue("speedupPercent"), CultureInfo.InvariantCulture);
		game.VideoAdsMinTimer = Int(ads, "minTimer");
		game.VideoAdsMaxTimer = Int(ads, "maxTimer");

		Bonuses.Names = ((JSONArray)state.GetValue("bonuses") ?? new JSONArray()).Select(ConvertJson.ToString).ToArray();
		// landmarks is read twice: once for this list and once for the bonus map, where
		// ToDictionary throws on a repeated id.
		KingdomLandmarks = Nodes(state, "landmarks").Select(l => new Landmark { Name = Text(l, "name"), ID = (uint)Int(l, "id"), Coordinates = new Vector2(Int(l, "x"), Int(l, "y")) }).ToArray();
		LandmarkBonuses = Nodes(state, "landmarks").ToDictionary(l => (uint)Int(l, "id"), l => new LandmarkBonus { BonusID = Int(l, "bonusId"), BonusValue = Int(l, "bonusValue") });

		foreach (JSONNode timer in Nodes(state, "timers"))
		{
			// The class name is the type plus Timer, so UpgradeBuilding gives
			// UpgradeBuildingTimer. An unknown name makes Type.GetType return null, and the
			// creation then throws.
			QueueTimer queueTimer = (QueueTimer)Activator.CreateInstance(Type.GetType(Text(timer, "type") + "Timer"));
			// The end time is taken from the local clock at load, so a secondsLeft of 90 ends 90 s
			// after the reply is read.
			queueTimer.EndTime = DateTime.Now.AddSeconds(Int(timer, "secondsLeft"));
			queueTimer.Duration = Int(timer, "duration");
			game.Timers.Add(queueTimer);
		}

		// Instance is assigned last, so a throw earlier leaves the old Instance in place, though
		// static tables already set keep their new values.
		Instance = game;
	}

	static IEnumerable<JSONNode> Nodes(JSONNode node, string key)
	{
		// A missing key gives an empty sequence; a value that is not an array fails the cast.
		return ((JSONArray)node.GetValue(key) ?? new JSONArray()).Cast<JSONNode>();
	}

	static int Int(JSONNode node, string key)
	{
		return ConvertJson.ToInt32(node.GetValue(key));
	}

	static string Text(JSONNode node, string key)
	{
		return ConvertJson.ToString(node.GetValue(key));
	}

	static DateTime Date(JSONNode node, string key)
	{
		// Empty text gives default(DateTime); any other text is parsed with the invariant culture.
		return Text(node, key) == string.Empty ? default(DateTime) : DateTime.Parse(Text(node, key), CultureInfo.InvariantCulture);
	}
}
