using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using SimpleJson;
using UnityEngine;

[Serializable]
public class GMUIWindows
{
	public UIPanel dailyRewardsModal;
	public UIPanel speedUpItems;
	public GameObject resourcesItems;
}

[Serializable]
public class GMUIMoreWindowsWindows
{
	public GameObject connectivity;
}

[Serializable]
public class GMUIMoreWindows
{
	public GMUIMoreWindowsWindows windows = new GMUIMoreWindowsWindows();
}

[Serializable]
public class GMUIItems
{
	public GameObject anchorObject;
}

[Serializable]
public class GMUIScripts
{
	public UIStore store;
	public UIPromoDisplay uiPromoDisplay;
	public UIQueue uiQueue;
	public UISubscriptionIndicator subscriptionIndicator;
	public UIConnectivityButton uiConnectivityButton;
	public UIPinchToScale cityViewPinchZoom;
	public GMUIMoreWindows uiMoreWindows = new GMUIMoreWindows();
	public GMUIItems uiItems = new GMUIItems();
}

[Serializable]
public class GMUIComponents
{
	public GameObject uiModalHolder;
	public GameObject overlayHolder;
	public GameObject notificationHolder;
	public GameObject cityScrollView;
	public GameObject highlightRecommendedQuest;
	public GameObject inputBlocker;
}

[Serializable]
public class GMUIModals
{
	public GameObject uiKickedFromServer;
	public UIGeneralModalWithConfirmation confirmationModal;
}

/// <summary>
/// The scene's entry point. Start loads the device account's game state from the server, then sets
/// up the store and loads its products.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;
	public static bool userHasBeenKicked;
	public static bool isShuttingDown;
	public static event Action<User> InitUser;

	public GMUIWindows uiWindows = new GMUIWindows();
	public GMUIScripts uiScripts = new GMUIScripts();
	public GMUIComponents uiComponents = new GMUIComponents();
	public GMUIModals uiModals = new GMUIModals();

	public bool isSocialAuthenticated;
	public KingdomTile activeKingdomTile;
	public List<object> PlayerMarchesInfo = new List<object>();

	public static bool IsSnowFXOn
	{
		get { return PlayerPrefs.GetInt("SnowFX", 1) == 1; }
		set { PlayerPrefs.SetInt("SnowFX", value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static bool isBuildingInProgress { get { return IsInProgress<UpgradeBuildingTimer>(); } }
	public static bool isTrainingTroopsInProgress { get { return IsInProgress<TrainTroopsTimer>(); } }
	public static bool isResearchInProgress { get { return IsInProgress<ResearchTimer>(); } }
	public static bool isDailyQuestInProgress { get { return IsInProgress<DailyQuestTimer>(); } }
	public static bool isAllianceQuestInProgress { get { return IsInProgress<AllianceQuestTimer>(); } }
	public static bool isVipQuestInProgress { get { return IsInProgress<VipQuestTimer>(); } }
	public static bool isEquipmentUpgradeInProgress { get { return IsInProgress<UpgradeHeroEquipmentTimer>(); } }
	public static bool isHealingTroopsInProgress { get { return IsInProgress<HealTroopsTimer>(); } }

	static bool IsInProgress<T>() where T : QueueTimer
	{
		return Game.Instance.Timers.Exists(x => x is T && x.TimeLeft > 0);
	}

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		InitGame(null, false);
	}

	void OnApplicationQuit()
	{
		isShuttingDown = true;
	}

	/// <summary>
	/// With reload the open windows are closed first, so that the new state is what shows.
	/// </summary>
	public void InitGame(Action callback, bool reload)
	{
		if (reload)
		{
			UIWindow.ShowClean(null, false);
		}
		StartCoroutine(ILoadGame(callback));
	}

	/// <summary>
	/// A state load the server doesn't answer shows the kicked-from-server window.
	/// </summary>
	IEnumerator ILoadGame(Action callback)
	{
		Response response = new Response();
		yield return StartCoroutine(RequestManager.Instance.GetGameState(response));
		if (response.Code != 200)
		{
			uiModals.uiKickedFromServer.SetActive(true);
			yield break;
		}

		Game.Load(response.Data);
		UnBlockUI();
		PlayerMarchesInfo = (JSONArray)response.Data.GetValue("marches") ?? new List<object>();
		if (InitUser != null)
		{
			InitUser(Game.Instance.User);
		}

		uiScripts.uiQueue.ClearQueue();
		foreach (QueueTimer timer in Game.Instance.Timers)
		{
			uiScripts.uiQueue.DisplayTimer(timer);
		}
		uiScripts.subscriptionIndicator.CheckForActiveSubscriptions();
		AccountManager.IsFbAuthentificated = FB.IsLoggedIn;
		uiScripts.uiConnectivityButton.HandleConnectivity();

		IAPStoreManager.SetUpDeployStore();
		IAPStoreManager.Init();
		IAPStoreManager.Instance.LoadProducts(callback);
	}

	/// <summary>
	/// A purchase that the store took but the server did not validate is queued, and the next start
	/// validates it again.
	/// </summary>
	public void BuyPackage(IAPStoreProduct sp)
	{
		IAPStoreManager.Instance.PurchaseConsumableProduct(sp, (succeeded, failedAtStore, product, transaction) =>
		{
			Debug.Log("Purchase of " + product.ProductId + (succeeded ? " completed" : " failed"));
			if (!succeeded && !failedAtStore)
			{
				IAPStoreManager.Instance.AddTransactionToBeLaterValidated(transaction, product.ProductBackEndId);
			}
		});
	}

	/// <summary>
	/// The server gives the day's item and the new days in a row, then done runs.
	/// </summary>
	public void CollectDailyBonus(Action done)
	{
		StartCoroutine(ICollectDailyBonus(done));
	}

	IEnumerator ICollectDailyBonus(Action done)
	{
		Response response = new Response();
		yield return StartCoroutine(RequestManager.Instance.CollectDailyBonus(response));
		if (response.Code == 200)
		{
			Game.Instance.Items.GetItem(ConvertJson.ToString(response.Data.GetValue("itemId"))).Quantity++;
			Game.Instance.CurrentDayInARow = ConvertJson.ToInt32(response.Data.GetValue("dayInARow"));
			Game.Instance.CurrentDayInARowForDailyReward = ConvertJson.ToInt32(response.Data.GetValue("dayInARowForReward"));
			done();
		}
	}

	public void ShowDailyRewardModal()
	{
		UIWindow.Show(uiWindows.dailyRewardsModal, false);
	}

	/// <summary>
	/// Finishes the building timer being sped up when it is inside the free window: five minutes, or
	/// the VIP level's.
	/// </summary>
	public void UseFreeSpeedUp()
	{
		QueueTimer timer = UISpeedUpItems.timerPressed;
		int freeMinutes = Game.Instance.VipState.IsActive ? Game.VIPLevels[Game.Instance.VipState.Level].FreeSpeedUp : 5;
		if (timer is UpgradeBuildingTimer && timer.TimeLeft <= freeMinutes * 60)
		{
			timer.EndTime = DateTime.Now;
		}
	}

	public void GetFBUserName()
	{
		FB.API("me?fields=name", result =>
		{
			object name;
			result.ResultDictionary.TryGetValue("name", out name);
			AccountManager.FacebookUserName = ConvertJson.ToString(name);
		});
	}

	public void BlockUI()
	{
		NGUITools.SetActive(uiComponents.inputBlocker, true);
	}

	public void UnBlockUI()
	{
		NGUITools.SetActive(uiComponents.inputBlocker, false);
	}

	/// <summary>
	/// The reply is null when the id is now linked to this account, or names the other account
	/// already linked to it, for the player to choose.
	/// </summary>
	public void FacebookLinkAccount(string userId, string token, Action onFail, Action<JSONNode, bool> onDone)
	{
		Response response = new Response();
		StartCoroutine(IRequest(RequestManager.Instance.LinkAccount("facebook", userId, token, response), response, false, onFail, onDone));
	}

	public void GooglePlayLinkAccount(string id, string token, Action onFail, Action<JSONNode, bool> onDone)
	{
		Response response = new Response();
		StartCoroutine(IRequest(RequestManager.Instance.LinkAccount("googleplay", id, token, response), response, false, onFail, onDone));
	}

	/// <summary>
	/// "mobile" keeps this account; the other choice switches the device to the linked account,
	/// which the game then reloads.
	/// </summary>
	public IEnumerator IChooseFacebookLinkAccount(string choice, Action onFail, Action<JSONNode, bool> onDone)
	{
		Response response = new Response();
		return IRequest(RequestManager.Instance.ChooseLinkAccount("facebook", choice, response), response, choice != "mobile", onFail, onDone);
	}

	public IEnumerator IChooseGooglePlayLinkAccount(string choice, Action onFail, Action<JSONNode, bool> onDone)
	{
		Response response = new Response();
		return IRequest(RequestManager.Instance.ChooseLinkAccount("googleplay", choice, response), response, choice != "mobile", onFail, onDone);
	}

	IEnumerator IRequest(IEnumerator request, Response response, bool reload, Action onFail, Action<JSONNode, bool> onDone)
	{
		yield return StartCoroutine(request);
		if (response.Code == 200)
		{
			onDone(response.Data, reload);
		}
		else
		{
			onFail();
		}
	}
}
