/*
 * Builds the game's scene as a GameObject tree and returns its root while it is still inactive, so
 * all the wiring done here is in place before any component's Awake runs. Node and Add make
 * children, Button attaches click callbacks, and Set writes fields by reflection. Window,
 * PackView, Promo, ItemRow, Toggle, QueueTimerView and LinkViews assemble the pieces that recur.
 * Fill gives each serialized reference that is still null a placeholder child named after its
 * field. Build therefore assigns the references that matter first and calls Fill after them,
 * because Fill never replaces a set reference.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's scene, built in code as Unity would load it: the GameManager, the HUD, the windows, the
/// modals, the city and the prefabs under an inactive holder. Engine scenes are not written; art is
/// names only. Build returns the scene's root, inactive; activating it starts the game.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Makes the GameManager the hub: each UI piece it uses goes into its uiWindows, uiScripts,
	/// uiComponents and uiModals holders, which already exist through their field initializers.
	/// </summary>
	public static GameObject Build()
	{
		GameObject root = new GameObject("Scene");
		// The root is made inactive before anything is added, so no component's Awake or Start
		// runs while building; Program activates it afterwards.
		root.SetActive(false);
		GameManager gm = Add<GameManager>(root, "GameManager");
		Add<IAPStoreManager>(root, "IAPStoreManager");
		GameObject ui = Node(root, "UIRoot");
		GameObject hud = Node(ui, "HUD");
		GameObject windows = Node(ui, "Windows");
		GameObject prefabs = Node(root, "Prefabs");
		// Prefabs is a child of the root and is inactive itself, so the templates under it stay
		// inactive when the root is activated.
		prefabs.SetActive(false);

		// Prefabs
		GameObject rewardRow = Node(prefabs, "RewardRow", typeof(UIWidget));
		Add<UILabel>(rewardRow, "Name");
		Add<UILabel>(rewardRow, "Value");
		Add<UISprite>(rewardRow, "Icon");
		GameObject moreButton = Node(prefabs, "MoreButton", typeof(UIWidget), typeof(UIButton));
		Add<UILabel>(moreButton, "Label");
		// The three store templates differ only in name; each is capped, so each gets a sorted
		// reward grid.
		GameObject normalPack = PackView<UIStoreIAPProduct>(prefabs, "NormalPack", rewardRow, true).gameObject;
		GameObject specialPack = PackView<UIStoreIAPProduct>(prefabs, "SpecialPack", rewardRow, true).gameObject;
		GameObject subscriptionPack = PackView<UIStoreIAPProduct>(prefabs, "SubscriptionPack", rewardRow, true).gameObject;
		GameObject promoPack = Promo(prefabs, "PromoPack", rewardRow).gameObject;

		// Windows
		GameObject storeWindow = Window(windows, "Store");
		UIStore store = storeWindow.AddComponent<UIStore>();
		store.products = Add<UIStoreProducts>(storeWindow, "products");
		store.products.grid = Add<UITable>(store.products.gameObject, "grid");
		store.products.moreButton = moreButton;
		// scrollView and the pack templates are written through Set, which also reaches non-public
		// fields.
		Set(store.products, "scrollView", Node(store.products.gameObject, "scrollView", typeof(UIPanel), typeof(UIScrollView)).GetComponent<UIScrollView>());
		Set(store.products, "storePackNormalPrefab", normalPack);
		Set(store.products, "storePackSpecialPrefab", specialPack);
		Set(store.products, "storePackSubscription", subscriptionPack);
		Set(store.products, "promoPackPrefab", promoPack);
		store.productDetails = Add<UIIAPDetails>(storeWindow, "productDetails");
		store.productDetails.gameObject.AddComponent<UIPanel>();
		// The details view gets the uncapped layout, so it lists its rewards in a plain grid.
		store.productDetails.view = PackView<UIStoreIAPProduct>(store.productDetails.gameObject, "view", rewardRow, false);

		gm.uiScripts.store = store;
		GameObject dailyWindow = Window(windows, "DailyRewards");
		UIDailyRewardsModal daily = dailyWindow.AddComponent<UIDailyRewardsModal>();
		// The daily reward template gets its button and scale tween before UIDailyReward is
		// filled. prefab and collectButton are assigned before Fill(daily), so Fill leaves them
		// alone.
		daily.prefab = Node(prefabs, "DailyReward", typeof(UIButton), typeof(TweenScale));
		Fill(daily.prefab.AddComponent<UIDailyReward>());
		daily.collectButton = Button(dailyWindow, "collectButton", daily.CollectDailyReward);
		Fill(daily);
		// The manager holds the panel that Window added, not the window object;
		// ShowDailyRewardModal hands this panel to UIWindow.Show.
		gm.uiWindows.dailyRewardsModal = dailyWindow.GetComponent<UIPanel>();
		// Only the empty connectivity window is made here; its options and buttons are added
		// further down, once the Facebook and Google Play modals they point to exist.
		gm.uiScripts.uiMoreWindows.windows.connectivity = Window(windows, "Connectivity");

		GameObject itemsWindow = Window(windows, "Items");
		UIResourcesItems items = itemsWindow.AddComponent<UIResourcesItems>();
		items.myItemPrefab = ItemRow(prefabs, "MyItem");
		// useButton is in the skip list, so it stays null on the store item row.
		items.storeItemPrefab = ItemRow(prefabs, "StoreItem", "useButton");
		gm.uiWindows.resourcesItems = itemsWindow;
		gm.uiScripts.uiItems.anchorObject = Node(itemsWindow, "anchor");
		GameObject speedUpWindow = Window(windows, "SpeedUp");
		UISpeedUpItems speedUp = speedUpWindow.AddComponent<UISpeedUpItems>();
		speedUp.scrollView = speedUpWindow.AddComponent<UIScrollView>();
		// These speed-up rows leave nameLabel and quantityLabel null.
		speedUp.freeSpeedUpitemPrefab = ItemRow(prefabs, "FreeSpeedUp", "nameLabel", "quantityLabel");
		speedUp.videoItemPrefab = ItemRow(prefabs, "Video", "nameLabel", "quantityLabel");
		speedUp.timeDisplayHolder = Node(speedUpWindow, "timeDisplayHolder", typeof(UIWidget), typeof(UIProgressBar));
		// timeDisplayHolder already carries the UIProgressBar that QueueTimerView picks up.
		speedUp.timerDisplay = QueueTimerView(speedUp.timeDisplayHolder);
		// myItemPrefab and storeItemPrefab are skipped, so Fill makes no placeholder for them on
		// the speed-up window.
		Fill(speedUp, null, "myItemPrefab", "storeItemPrefab");
		gm.uiWindows.speedUpItems = speedUpWindow.GetComponent<UIPanel>();

		// Promo popup
		UIPromoDisplay promoDisplay = Add<UIPromoDisplay>(ui, "PromoDisplay");
		promoDisplay.gameObject.AddComponent<UIPanel>();
		// The promo pack is made before Fill(promoDisplay), so uiPromoPack keeps this one. It
		// starts hidden.
		promoDisplay.uiPromoPack = Promo(promoDisplay.gameObject, "uiPromoPack", rewardRow);
		promoDisplay.uiPromoPack.gameObject.SetActive(false);
		Fill(promoDisplay);
		// With a null name, Button puts the click on the pack's own close button, which is the
		// object Promo hid.
		Button(promoDisplay.uiPromoPack.view.closeButton, null, promoDisplay.Hide);
		gm.uiScripts.uiPromoDisplay = promoDisplay;

		// HUD
		Button(hud, "StoreButton", () => UIWindow.Show(storeWindow.GetComponent<UIPanel>(), true));
		Button(hud, "DailyRewardsButton", gm.ShowDailyRewardModal);
		Fill(Add<UIPowerDisplay>(hud, "Power"));
		GameObject settingsWindow = Window(windows, "Options");
		UIOptions settings = settingsWindow.AddComponent<UIOptions>();
		settings.soundOptions = new SoundOptions { musicToggle = Toggle(settingsWindow, "musicToggle"), soundFxToggle = Toggle(settingsWindow, "soundFxToggle") };
		// Snow is on by default, and the saved scene holds its toggle on.
		UIToggleButtons snowFXToggle = Toggle(settingsWindow, "snowFXToggle");
		snowFXToggle.toggle.value = true;
		snowFXToggle.CheckState();
		settings.miscOptions = new MiscOptions { snowFXToggle = snowFXToggle };
		Fill(settings);
		Button(hud, "OptionsButton", () => UIWindow.Show(settingsWindow.GetComponent<UIPanel>(), true));
		// Button returns the UIButton, so its gameObject is taken to carry UIConnectivityButton as
		// well.
		GameObject connectivityButton = Button(hud, "ConnectivityButton", () => UIWindow.Show(gm.uiScripts.uiMoreWindows.windows.connectivity.GetComponent<UIPanel>(), true)).gameObject;
		gm.uiScripts.uiConnectivityButton = connectivityButton.AddComponent<UIConnectivityButton>();
		gm.uiScripts.subscriptionIndicator = Add<UISubscriptionIndicator>(hud, "SubscriptionIndicator");
		gm.uiScripts.subscriptionIndicator.gameObject.SetActive(false);

		GameObject queuePanel = Node(hud, "QueuePanel", typeof(UIPanel));
		UIQueue queue = Add<UIQueue>(queuePanel, "Queue");
		// The grid sits on the queue object itself, and that object's transform is also where
		// timers are displayed.
		queue.queueGrid = queue.gameObject.AddComponent<UIGrid>();
		queue.queueDisplayTransform = queue.transform;
		queue.progressBarPanel = queuePanel.GetComponent<UIPanel>();
		queue.heightModifier = Add<UIWidget>(queuePanel, "Background");
		// MoreBars toggles the progress bar display. It is filled and then hidden.
		queue.progressBarGroupButton = Button(queuePanel, "MoreBars", queue.ToggleProgressBarsDisplay).gameObject;
		Fill(queue.progressBarGroupButton.AddComponent<UIProgressBarGroupButton>());
		queue.progressBarGroupButton.SetActive(false);
		// QueueBar is the timer bar template. Its UIProgressBar has to be added here, before
		// QueueTimerView reads it.
		GameObject bar = Node(prefabs, "QueueBar", typeof(UIWidget), typeof(UIProgressBar));
		UIQueueTimer barTimer = QueueTimerView(bar);
		// Button gets a null callback, which adds nothing. The click is then bound by an
		// EventDelegate naming barTimer and its SpeedUp method.
		Button(bar, "speedUpButton", null).onClick.Add(new EventDelegate(barTimer, "SpeedUp"));
		queue.queueTimerPrefab = bar;
		gm.uiScripts.uiQueue = queue;

		// Modals
		GameObject modals = Node(ui, "Modals");
		// The close buttons made by LinkViews reach UIModal.Instance only when clicked, not while
		// building.
		modals.AddComponent<UIModal>();
		gm.uiComponents.uiModalHolder = modals;
		GameObject kicked = Node(modals, "KickedFromServer");
		// The kicked window stays hidden until GameManager's state load gets a non-200 reply and
		// activates it.
		Button(kicked, "tryAgainButton", kicked.AddComponent<UIKickedFromServer>().TryAgain);
		kicked.SetActive(false);
		gm.uiModals.uiKickedFromServer = kicked;


		UIFacebookModal fb = Add<UIFacebookModal>(modals, "FacebookModal");
		fb.container = Node(fb.gameObject, "container");
		// The views holder is new and is filled under container, so its view objects become
		// container's children; the assignment's value is what Fill receives.
		Fill(fb.views = new UIFacebookConnectModalView(), fb.container);
		Button(fb.views.introView, "connectButton", fb.IntroButtonOnClick);
		// The label holders are created inside the call, assigned to the modal's fields, and
		// filled under the select and confirm views.
		LinkViews(fb.gameObject, fb.views.selectAccountView, fb.views.confirmView, fb.fbSelectAccountView = new FBSelectAccountView(), fb.fbConfirmView = new FBConfirmView(), fb.SelectMobileAccountOnClick, fb.SelectFacebookAccountOnClick, fb.ConfirmOnClick);
		UIGooglePlayModal gp = Add<UIGooglePlayModal>(modals, "GooglePlayModal");
		gp.container = Node(gp.gameObject, "container");
		Fill(gp.views = new UIGooglePlayConnectModalView(), gp.container);
		LinkViews(gp.gameObject, gp.views.selectAccountView, gp.views.confirmView, gp.gpSelectAccountView = new GPSelectAccountView(), gp.gpConfirmView = new GPConfirmView(), gp.SelectMobileAccountOnClick, gp.SelectGooglePlayAccountOnClick, gp.ConfirmOnClick);

		gm.uiModals.confirmationModal = Fill(Add<UIGeneralModalWithConfirmation>(modals, "ConfirmationModal"));
		gm.uiModals.confirmationModal.gameObject.SetActive(false);
		// Each node name drops the type name's first two letters, so UIGeneralModal gives
		// GeneralModal. Fill walks the runtime type, so the added component's own fields are
		// filled even though AddComponent returns it as Component.
		foreach (Type type in new[] { typeof(UIGeneralModal), typeof(UIHeroLevelUpModal), typeof(UILandmarkTileModal), typeof(UIPopUp) })
			Fill(Node(modals, type.Name.Substring(2)).AddComponent(type)).gameObject.SetActive(false);

		// The connectivity window made earlier now gets its options, which refer to both link
		// modals.
		GameObject connectivity = gm.uiScripts.uiMoreWindows.windows.connectivity;
		UIConnectivityOptions options = connectivity.AddComponent<UIConnectivityOptions>();
		options.facebookModal = fb.gameObject;
		options.googlePlayModal = gp;
		Fill(options);
		Button(connectivity, "facebookButton", options.FacebookOnClick);
		Button(connectivity, "googlePlayButton", options.GooglePlayOnClick);

		GameObject notification = Node(ui, "Notification", typeof(UIWidget));
		UINotification banner = notification.AddComponent<UINotification>();
		banner.banner = Node(notification, "banner");
		// The banner's references are created under banner rather than under Notification, and the
		// banner starts hidden.
		Fill(banner, banner.banner);
		banner.banner.SetActive(false);
		gm.uiComponents.notificationHolder = notification;
		gm.uiComponents.overlayHolder = Node(ui, "Overlay", typeof(UIWidget));
		// The input blocker starts inactive; GameManager's BlockUI and UnBlockUI switch it on and
		// off.
		gm.uiComponents.inputBlocker = Node(ui, "InputBlocker", typeof(UIWidget), typeof(BoxCollider));
		gm.uiComponents.inputBlocker.SetActive(false);

		// City
		GameObject city = Node(root, "City");
		// The pinch scaler sits on the camera and gets the city scroll view through Set on its
		// scrollView field.
		UIPinchToScale pinch = Node(city, "Camera", typeof(Camera)).AddComponent<UIPinchToScale>();
		GameObject cityView = Node(city, "ScrollView", typeof(UIPanel), typeof(UIScrollView), typeof(UICenterOnChild));
		Set(pinch, "scrollView", cityView.GetComponent<UIScrollView>());
		gm.uiScripts.cityViewPinchZoom = pinch;
		gm.uiComponents.cityScrollView = cityView;
		foreach (string building in new[] { "Lumber Camp", "University", "Quarry", "IronMine", "House", "Barracks" })
		{
			GameObject go = Node(cityView, building, typeof(PlayMakerFSM), typeof(UIOnboardingBuild));
			// Each building's UIOnboardingBuild points at the PlayMakerFSM on the same object.
			go.GetComponent<UIOnboardingBuild>().fsm = go.GetComponent<PlayMakerFSM>();
		}
		UIRecommendedQuest quest = Fill(Add<UIRecommendedQuest>(city, "RecommendedQuest"));
		// highlight is created by Fill and then hidden.
		quest.highlight.SetActive(false);
		gm.uiComponents.highlightRecommendedQuest = quest.gameObject;
		return root;
	}

	/// <summary>
	/// A store pack view: with a rewards grid of at most five rows and a "more" button, or a plain
	/// grid of every reward.
	/// </summary>
	static T PackView<T>(GameObject parent, string name, GameObject rewardRow, bool capped) where T : UIStoreIAPProduct
	{
		T view = Add<T>(parent, name);
		view.gameObject.AddComponent<UIWidget>();
		view.addedRewardRow = rewardRow;
		// The timer label sits one level down, inside a timer node.
		view.timerLabel = Add<UILabel>(Node(view.gameObject, "timer"), "timerLabel");
		// capped decides which grid exists. Both grid names are in Fill's skip list, so the other
		// grid stays null.
		if (capped)
			view.rewardsGrid = Add<UICustomGridList>(view.gameObject, "rewardsGrid");
		else
			view.trueRewardsGrid = Add<UIGrid>(view.gameObject, "trueRewardsGrid");
		// Only a capped view has rewardsGrid at this point, so only that grid is marked sorted.
		if (view.rewardsGrid != null)
			view.rewardsGrid.sorted = true;
		// The remaining placeholders go on the view's own object. The skipped names stay null
		// unless they were set above.
		return Fill(view, view.gameObject, "moreButtonScript", "rewardsGrid", "trueRewardsGrid", "secondTitle", "scrollView", "grid", "innerScrollViewCollider");
	}

	/// <summary>
	/// The account choice and confirm views of a link modal, with their buttons, and its close button.
	/// </summary>
	static void LinkViews(GameObject modal, GameObject select, GameObject confirm, object selectLabels, object confirmLabels, EventDelegate.Callback mobile, EventDelegate.Callback social, EventDelegate.Callback ok)
	{
		// The label holders are filled under their own views, so their fields become children of
		// the select and confirm objects.
		Fill(selectLabels, select);
		Fill(confirmLabels, confirm);
		Button(select, "mobileButton", mobile);
		Button(select, "socialButton", social);
		Button(confirm, "confirmButton", ok);
		// The close lambda hides the modal captured here, looking up UIModal.Instance at click
		// time.
		Button(modal, "closeButton", () => UIModal.Instance.Hide(modal, 0f));
		modal.SetActive(false);
	}

	static UIPromoPack Promo(GameObject parent, string name, GameObject rewardRow)
	{
		UIStoreIAPProductAssetBundle view = PackView<UIStoreIAPProductAssetBundle>(parent, name, rewardRow, true);
		// closeButton was created by PackView's Fill; promo views start with it hidden.
		view.closeButton.SetActive(false);
		UIPromoPack pack = view.gameObject.AddComponent<UIPromoPack>();
		pack.view = view;
		// view is set before Fill(pack), so Fill keeps it.
		return Fill(pack);
	}

	/// <summary>
	/// A toggle whose on and off looks follow it.
	/// </summary>
	static UIToggleButtons Toggle(GameObject parent, string name)
	{
		GameObject go = Node(parent, name);
		UIToggle toggle = go.AddComponent<UIToggle>();
		// toggle is skipped by Fill, so no child toggle is made; the UIToggle on the same object
		// is assigned instead.
		UIToggleButtons buttons = Fill(go.AddComponent<UIToggleButtons>(), null, "toggle");
		buttons.toggle = toggle;
		return buttons;
	}

	static GameObject ItemRow(GameObject parent, string name, params string[] skip)
	{
		UIItem row = Add<UIItem>(parent, name);
		row.gameObject.AddComponent<UIWidget>();
		// The skip names the caller gives stay null on the row.
		return Fill(row, null, skip).gameObject;
	}

	static GameObject Window(GameObject parent, string name)
	{
		GameObject window = Node(parent, name, typeof(UIPanel));
		window.SetActive(false);
		return window;
	}

	static UIQueueTimer QueueTimerView(GameObject go)
	{
		UIQueueTimer timer = go.AddComponent<UIQueueTimer>();
		// go must already carry a UIProgressBar; otherwise GetComponent gives null.
		timer.progressBar = go.GetComponent<UIProgressBar>();
		Fill(timer);
		// videoIndicator is made by Fill and starts hidden.
		timer.videoIndicator.SetActive(false);
		return timer;
	}

	public static GameObject Node(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		// Under an inactive parent the new object is inactive in the hierarchy, even though its
		// own active flag is on.
		go.transform.parent = parent.transform;
		foreach (Type type in components)
			go.AddComponent(type);
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Node(parent, name).AddComponent<T>();
	}

	/// <summary>
	/// A button under parent, or the button on parent itself when name is null.
	/// </summary>
	public static UIButton Button(GameObject parent, string name, EventDelegate.Callback onClick)
	{
		GameObject go = name == null ? parent : Node(parent, name);
		// A UIButton already on the object is reused, so a second one is never added.
		UIButton button = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
		if (onClick != null)
			EventDelegate.Add(button.onClick, onClick);
		return button;
	}

	static void Set(object target, string field, object value)
	{
		// GetField gives null for a name that matches no field, and the SetValue call then throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	/// <summary>
	/// Fills the target's empty serialized references with new child objects named after the fields,
	/// under the given object (the component's own by default). Plain serializable holders are filled
	/// in the same way.
	/// </summary>
	public static T Fill<T>(T target, GameObject under = null, params string[] skip)
	{
		// Without under, target is cast to Component to find its object, so a plain holder must be
		// given under.
		under = under ?? (target as Component).gameObject;
		// Walks from the runtime type up through its bases, stopping before MonoBehaviour or
		// object, so inherited fields of the game's own classes are filled too. DeclaredOnly keeps
		// each field to a single visit.
		for (Type type = target.GetType(); type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
		{
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				object value = f.GetValue(target);
				// Only public fields and fields marked SerializeField count. Skipped names are
				// left as they are.
				if (skip.Contains(f.Name) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
					continue;
				// Only null references are replaced, so anything assigned before Fill survives. A
				// GameObject field gets a bare child; a component field gets a child carrying that
				// type.
				if (value == null && f.FieldType == typeof(GameObject))
					f.SetValue(target, Node(under, f.Name));
				else if (value == null && typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
					f.SetValue(target, Node(under, f.Name).AddComponent(f.FieldType));
				else if (f.FieldType.IsClass && !f.FieldType.IsArray && f.FieldType.Namespace == null && f.FieldType.IsDefined(typeof(SerializableAttribute), false))
				{
					value = value ?? Activator.CreateInstance(f.FieldType);
					f.SetValue(target, value);
					Fill(value, under);
				}
			}
		}
		return target;
	}
}
