/*
 * Tests the store modal and the video reward modal end to end. Each store test boots through
 * BootAndLoadStore, which registers SKU details for every coin, gem and special product, builds
 * the "Store" scene on demand through Application.RegisterScene, loads it into the main menu and
 * stores it in the scene's private storeModal field. OpenStore also requires that the products
 * were already fetched at boot, so the tiles show as soon as the modal opens. Purchases are
 * started by clicking tile buttons and finished with GoogleIABManager.CompletePurchaseForTest,
 * using the developer payload recorded in GoogleIAB.PurchaseRequests; stepping the player loop
 * then lets the grant run. The current culture is set to en-US for each boot and restored by
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The "Store" modal (SystemStoreController with its tiles and tabs) over the billing stand-in, and the video
// reward modal (SystemRewardMessageBox). The store is loaded into the main menu scene as the scenes that hold
// it do in InitScene (LoadModal, InitLastLoadedModal) and opened with BaseScene.OpenStoreModal.
public class StoreTests : IDisposable
{
	/// <summary>
	/// Prefix joined to each short id to form the full product id, both when registering SKU
	/// details and when checking requests and completions.
	/// </summary>
	const string P = "com.syvilia.macguffinquest.";
	/// <summary>
	/// Ids ending in "1" get the $0.99 price in BootAndLoadStore, and coins1 and gems1 are the
	/// comparators for the best-value marks.
	/// </summary>
	static readonly string[] Coins = { "coins1", "coins2", "coins3", "coins4", "coins5", "coins6" };
	static readonly string[] Gems = { "gems1", "gems2", "gems3", "gems4", "gems5", "gems6" };
	static readonly string[] Specials = { "combo1", "combo2", "knight", "archer", "wizard", "coindoubler" };

	/// <summary>
	/// Captured when xUnit constructs the class, before BootAndLoadStore switches to en-US; xUnit
	/// builds a new instance for each test, so each test restores its own starting culture.
	/// </summary>
	readonly CultureInfo culture = CultureInfo.CurrentCulture;

	public void Dispose() { CultureInfo.CurrentCulture = culture; }

	[Fact]
	public void OpeningTheStoreRequestsTheProductsAndShowsTheTabOfItsParameter()
	{
		// With billing unavailable at boot, the engine's first product request fails, so the store
		// starts unloaded and opening it must request the products itself.
		Store store = BootAndLoadStore(billingAtBoot: false);
		Assert.False(MainEngine.StoreHelper.IsLoaded);

		MainMenuScene.Instance.OpenStoreModal(StoreTabs.SoftCurrency, "Test Entry");

		Assert.True(store.Modal.IsOpen);
		// Tiles are listed in hideOnLoading, so they stay hidden until the product request
		// answers.
		Assert.False(store.Tiles.activeSelf);
		Assert.True(store.Controller.coinsContainer.activeSelf);
		Assert.False(store.Controller.specialsContainer.activeSelf);
		Assert.Equal(2, store.Controller.tabGroup.SelectedIndex);
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.StoreEntryPoint && e.Parameters["Point of Entry"] == "Test Entry");
		Assert.Equal(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString(), store.Controller.coinsLabel.Text);

		// Gives the product request up to 10 steps to finish and reveal the tiles.
		TestGame.StepUntil(() => store.Tiles.activeSelf, 10);
		Assert.True(MainEngine.StoreHelper.IsLoaded);
		Assert.Equal("coins2 pack", store.Tile("coins2").title.text);
	}

	[Fact]
	public void AFailedProductRequestShowsTheMessageBoxAndClosesTheStore()
	{
		Store store = BootAndLoadStore(billingAtBoot: false);
		// Billing is made unavailable again after the boot, so the request made on opening fails
		// as well.
		GoogleIAB.Unavailable = true;
		int shown = NativeDialogs.Instance.Shown.Count;

		MainMenuScene.Instance.OpenStoreModal(StoreTabs.HardCurrency, "Test Entry");
		Assert.True(store.Modal.IsOpen);
		PlayerLoop.Step(3);

		Assert.False(store.Modal.IsOpen);
		Assert.False(store.Modal.gameObject.activeSelf);
		Assert.Equal(shown + 1, NativeDialogs.Instance.Shown.Count);
		Assert.Equal("Store unavailable", NativeDialogs.Instance.Shown.Last().Title);
		Assert.False(MainEngine.StoreHelper.IsLoaded);
	}

	[Fact]
	public void TilesShowTheirProductPricesAmountsAndMarks()
	{
		// OpenStore opens with the products already loaded, so tile texts come straight from the
		// registered SKU details.
		Store store = OpenStore(StoreTabs.Specials);

		StoreItemData coins3 = store.Tile("coins3");
		// The registered title carries a parenthesised suffix after two spaces, and the tile shows
		// only the part before it.
		Assert.Equal("coins3 pack", coins3.title.text);
		Assert.Equal("About coins3", coins3.description.text);
		// coins3 gets $4.99 from the price rule because it neither ends in "1" nor is coins6 or
		// gems6.
		Assert.Equal("$4.99", coins3.cost.text);
		Assert.Equal("2400", coins3.coinAmount.text);
		Assert.True(coins3.mostPopularToken.activeSelf);
		Assert.False(coins3.bestValueToken.activeSelf);

		// coins6: 24000 coins for $19.99 against coins1's 500 for $0.99: 24000 / (500 × 20) − 1 = +140%.
		StoreItemData coins6 = store.Tile("coins6");
		Assert.True(coins6.bestValueToken.activeSelf);
		Assert.False(coins6.mostPopularToken.activeSelf);
		Assert.Equal("+140%", coins6.bestValueText.text);
		// gems6: 1050 gems for $24.99 against gems1's 20 for $0.99: 1050 / (20 × 25) − 1 = +110%.
		Assert.Equal("+110%", store.Tile("gems6").bestValueText.text);

		StoreItemData combo2 = store.Tile("combo2");
		Assert.Equal("6000", combo2.coinAmount.text);
		Assert.Equal("120", combo2.gemAmount.text);
		Assert.Equal("1000", store.Tile("knight").coinAmount.text);
	}

	[Fact]
	public void ATestCompletedPurchaseOfAStarterPackGrantsItsMacGuffinsAndCoinsSaved()
	{
		Store store = OpenStore(StoreTabs.Specials);
		int coins = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard);
		int tank = MacGuffins(100), tankRare = MacGuffins(200);

		// The click only starts the purchase and records a request; nothing is granted until it is
		// completed below.
		Assert.True(store.Buttons["knight"].SimulateClick());
		var request = Assert.Single(GoogleIAB.PurchaseRequests);
		Assert.Equal(P + "knight", request.ProductId);
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.PurchaseStarted && e.Parameters["ProductIdentifier"] == P + "knight"
			&& e.Parameters["StorePointOfEntry"] == "Test Entry");

		// The completion echoes the payload recorded with the request, which the grant is checked
		// against.
		GoogleIABManager.CompletePurchaseForTest(new GooglePurchase(P + "knight", "order-1", request.DeveloperPayload));
		PlayerLoop.Step(3);

		Assert.Equal(coins + 1000, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard));
		Assert.Equal(tank + 2, MacGuffins(100));
		Assert.Equal(tankRare + 1, MacGuffins(200));
		// Currency is persisted to PlayerPrefs under the currency type's name.
		Assert.Equal(coins + 1000, PlayerPrefs.GetInt("Standard"));
		Assert.Equal((coins + 1000).ToString(), store.Controller.coinsLabel.Text);
		// A fresh PlayerProgress loaded from storage shows the MacGuffins were saved, not only
		// held in memory.
		PlayerProgress saved = new PlayerProgress();
		Assert.True(saved.Load());
		Assert.Equal(tank + 2, saved.MacGuffins[100]);
	}

	[Fact]
	public void APurchaseIsGrantedOnlyWhenPaidWithItsOwnPayloadAndOnlyOnce()
	{
		Store store = OpenStore(StoreTabs.HardCurrency);
		int gems = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium);

		store.Buttons["gems2"].SimulateClick();
		// Stepping without any completion grants nothing.
		PlayerLoop.Step(3);
		Assert.Equal(gems, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium));

		string payload = GoogleIAB.PurchaseRequests.Single().DeveloperPayload;
		// A payload that differs from the request's by one trailing character is not granted.
		GoogleIABManager.CompletePurchaseForTest(new GooglePurchase(P + "gems2", "order-1", payload + "x"));
		PlayerLoop.Step(3);
		Assert.Equal(gems, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium));

		GoogleIABManager.CompletePurchaseForTest(new GooglePurchase(P + "gems2", "order-2", payload));
		// The same order id completed twice is granted once: 45 gems, not 90.
		GoogleIABManager.CompletePurchaseForTest(new GooglePurchase(P + "gems2", "order-2", payload));
		PlayerLoop.Step(3);
		Assert.Equal(gems + 45, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium));
		Assert.Equal(gems + 45, PlayerPrefs.GetInt("Premium"));
	}

	[Fact]
	public void TheCoinDoublerSetsDoubleCoinsAndSkipAdsAndMarksItsTilePurchased()
	{
		Store store = OpenStore(StoreTabs.Specials);
		Assert.False(store.Badge.activeSelf);

		store.Buttons["coindoubler"].SimulateClick();
		GoogleIABManager.CompletePurchaseForTest(new GooglePurchase(P + "coindoubler", "order-1", GoogleIAB.PurchaseRequests.Single().DeveloperPayload));
		PlayerLoop.Step(3);

		Assert.True(MainEngine.CurrencyManager.HasDoubleCoins);
		Assert.True(MainEngine.CurrencyManager.SkipAds);
		Assert.Equal(1, PlayerPrefs.GetInt("DoubleCoins"));
		Assert.Equal(1, PlayerPrefs.GetInt("SkipAds"));
		Assert.True(store.Badge.activeSelf);
		// Once the doubler is owned, its button refuses further clicks.
		Assert.False(store.Buttons["coindoubler"].SimulateClick());
	}

	[Fact]
	public void TheBackButtonAndTheBackKeyCloseTheStore()
	{
		Store store = OpenStore(StoreTabs.Specials);
		Assert.True(store.Controller.backButton.SimulateClick());
		Assert.False(store.Modal.IsOpen);

		// Reopened to check the back key separately from the back button.
		MainMenuScene.Instance.OpenStoreModal(StoreTabs.Specials, "Test Entry");
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.Step();
		Assert.False(store.Modal.IsOpen);
		Assert.False(store.Modal.gameObject.activeSelf);
	}

	[Fact]
	public void TheVideoRewardShowsTheDrawnPrizeAndItsOkButtonAppliesIt()
	{
		// A plain boot is enough here: the reward box is built directly under the main menu rather
		// than loaded as a modal scene.
		TestGame.Boot();
		GameObject root = new GameObject("RewardMessageBox");
		root.transform.parent = MainMenuScene.Instance.transform;
		ModalData modal = root.AddComponent<ModalData>();
		RandomPrizeGeneratorData prize = root.AddComponent<RandomPrizeGeneratorData>();
		// No consumable and no gems: the soft currency prize between 47 and 47, rounded down to 45.
		prize.prizeSettings = new TreasureCategoryDescription { consumableDropRate = 0, hardCurrencyDropRate = 0, minimumSoftCurrencyDrop = 47, maximumSoftCurrencyDrop = 47 };
		SystemRewardMessageBox box = root.AddComponent<SystemRewardMessageBox>();
		box.rewardSprite = Child(root.transform, "Sprite").AddComponent<tk2dSprite>();
		// The collection holds the sprite names the box picks among; with gems and consumables at
		// zero, the coin stack is expected.
		box.rewardSprite.Collection = tk2dSpriteCollectionData.Create("Rewards", "propDropHardCurrency", "coinStackGold003", "gameSceneItemPickup001");
		box.rewardAmount = Text(root.transform, "Amount");
		box.rewardOKButton = Child(root.transform, "OK").AddComponent<tk2dUIItem>();
		// Two steps let the new components run their start-up before the modal is opened.
		PlayerLoop.Step(2);
		int coins = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard);

		modal.OpenModal(string.Empty);
		prize.GeneratePrize();
		box.UpdateInterface();
		Assert.Equal("coinStackGold003", box.rewardSprite.CurrentSprite.name);
		Assert.Equal("45", box.rewardAmount.text);

		Assert.True(box.rewardOKButton.SimulateClick());
		Assert.Equal(coins + 45, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard));
		Assert.False(modal.IsOpen);
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.MenuVideoRewardCompleted && e.Parameters["Reward Quantity"] == "45");
	}

	// ---- builders ----

	public class Store
	{
		/// <summary>
		/// These handles are filled by BuildStore only when the boot loads the "Store" scene, so
		/// they are null before BootAndLoadStore runs.
		/// </summary>
		public ModalData Modal;
		public SystemStoreController Controller;
		public GameObject Tiles;
		public GameObject Badge;
		/// <summary>
		/// Keyed by short id as Tile registers them; Tile(id) reads the StoreItemData on that
		/// button and throws for an id that was never built.
		/// </summary>
		public readonly Dictionary<string, tk2dUIItem> Buttons = new Dictionary<string, tk2dUIItem>();
		public StoreItemData Tile(string id) { return Buttons[id].GetComponent<StoreItemData>(); }
	}

	// Boots with the store's products registered in the billing stand-in (a device in the US), then opens the store.
	Store OpenStore(StoreTabs tab)
	{
		Store store = BootAndLoadStore(billingAtBoot: true);
		Assert.True(MainEngine.StoreHelper.IsLoaded);
		MainMenuScene.Instance.OpenStoreModal(tab, "Test Entry");
		Assert.True(store.Tiles.activeSelf);
		return store;
	}

	// Boots (with or without billing at boot, so the engine's first product request succeeds or fails), then
	// loads the "Store" modal scene into the main menu as the scenes that hold the store do in InitScene.
	Store BootAndLoadStore(bool billingAtBoot)
	{
		// Set before the boot so price and number formatting follow en-US whatever the machine's
		// culture is.
		CultureInfo.CurrentCulture = new CultureInfo("en-US");
		Store store = new Store();
		TestGame.Start();
		foreach (string id in Coins.Concat(Gems).Concat(Specials))
		{
			// Price rule: ids ending in "1" cost $0.99, coins6 $19.99, gems6 $24.99 and all others
			// $4.99; the +140% and +110% best-value checks depend on these.
			string price = id.EndsWith("1") ? "$0.99" : id == "coins6" ? "$19.99" : id == "gems6" ? "$24.99" : "$4.99";
			GoogleIAB.SkuDetails[P + id] = new GoogleSkuInfo(P + id, id + " pack  (MacGuffin Quest)", "About " + id, price);
		}
		// This flag during the boot decides whether the engine's first product request succeeds;
		// it is cleared right after so later requests and purchases can go through.
		GoogleIAB.Unavailable = !billingAtBoot;
		// The builder runs only when the "Store" scene is loaded, and that run fills the Store
		// handles.
		Application.RegisterScene("Store", () => BuildStore(store));
		Assert.True(GamePlayer.Boot(600), "the main menu did not become active");
		GoogleIAB.Unavailable = false;

		BaseScene scene = MainMenuScene.Instance;
		scene.LoadModal(ModalId.Store);
		// Two steps give the modal scene time to load before its modal is initialised.
		PlayerLoop.Step(2);
		// storeModal is private in BaseScene, so the result of InitLastLoadedModal is stored there
		// by reflection.
		typeof(BaseScene).GetField("storeModal", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(scene, scene.InitLastLoadedModal());
		PlayerLoop.Step();
		Assert.False(store.Modal.gameObject.activeSelf);
		// Requests made during boot and loading are cleared so tests can take the single request
		// their click made.
		GoogleIAB.PurchaseRequests.Clear();
		return store;
	}

	// The "Store" scene: the loader root, the modal with its controller, labels, tabs and the three tab containers of tiles.
	static void BuildStore(Store store)
	{
		GameObject root = new GameObject("Store");
		ModalLoader loader = root.AddComponent<ModalLoader>();
		GameObject modalObject = Child(root.transform, "StoreModal");
		store.Modal = modalObject.AddComponent<ModalData>();
		// ModalLoader's serialized fields are set by name, as saved scene values would be.
		SetField(loader, "modalId", ModalId.Store);
		SetField(loader, "modal", store.Modal);
		SetField(loader, "testSceneNameToLoad", "MainMenu");

		SystemStoreController c = modalObject.AddComponent<SystemStoreController>();
		store.Controller = c;
		Transform t = modalObject.transform;
		c.backButton = Button(t, "Back");
		c.buttonRestore = Button(t, "Restore");
		c.freeCurrencyButton = Button(t, "FreeCurrency");
		c.tabGroup = Child(t, "Tabs").AddComponent<tk2dUIToggleButtonGroup>();
		c.tabSpecials = Button(c.tabGroup.transform, "TabSpecials");
		c.tabGems = Button(c.tabGroup.transform, "TabGems");
		c.tabCoins = Button(c.tabGroup.transform, "TabCoins");
		c.coinsLabel = Text(t, "CoinsLabel").gameObject.AddComponent<UIButtonHelper>();
		c.gemsLabel = Text(t, "GemsLabel").gameObject.AddComponent<UIButtonHelper>();

		store.Tiles = Child(t, "Tiles");
		// The tiles object is the one that is hidden while products load and shown once they
		// arrive.
		c.hideOnLoading = new GameObject[] { store.Tiles };
		c.coinsContainer = Child(store.Tiles.transform, "Coins");
		c.gemsContainer = Child(store.Tiles.transform, "Gems");
		c.specialsContainer = Child(store.Tiles.transform, "Specials");
		// Coin tiles compare against coins1 and gem tiles against gems1, coins1 and gems1
		// included; the specials pass null and compare nothing.
		c.coinsPackButtons = Coins.Select(id => Tile(store, c.coinsContainer.transform, id, true, false, P + "coins1")).ToArray();
		c.gemsPackButtons = Gems.Select(id => Tile(store, c.gemsContainer.transform, id, false, true, P + "gems1")).ToArray();
		Transform s = c.specialsContainer.transform;
		c.comboPack1Button = Tile(store, s, "combo1", true, true, null);
		c.comboPack2Button = Tile(store, s, "combo2", true, true, null);
		c.starterPackKnight = Tile(store, s, "knight", true, false, null);
		c.starterPackArcher = Tile(store, s, "archer", true, false, null);
		c.starterPackWizard = Tile(store, s, "wizard", true, false, null);
		c.coinDoublerButton = Tile(store, s, "coindoubler", false, false, null);
		c.coinDoublerButton.gameObject.AddComponent<tk2dSlicedSprite>();
		c.coinDoublerPurchasedBadge = c.coinDoublerButton.gameObject.AddComponent<PurchasedBadgeUpdateData>();
		// The badge object is kept so tests can check that it turns on after the doubler purchase.
		store.Badge = c.coinDoublerPurchasedBadge.badge = Child(c.coinDoublerButton.transform, "Purchased");
	}

	// A tile: its buy button with StoreItemData and the labels and marks it fills.
	static tk2dUIItem Tile(Store store, Transform parent, string id, bool coins, bool gems, string comparator)
	{
		tk2dUIItem button = Button(parent, id);
		Transform t = button.transform;
		StoreItemData data = button.gameObject.AddComponent<StoreItemData>();
		data.title = Text(t, "Title");
		data.description = Text(t, "Description");
		data.cost = Text(t, "Cost");
		data.coinAmount = coins ? Text(t, "Coins") : null;
		data.gemAmount = gems ? Text(t, "Gems") : null;
		data.mostPopularToken = Child(t, "MostPopular");
		data.bestValueToken = Child(t, "BestValue");
		data.bestValueText = Text(data.bestValueToken.transform, "Percent");
		data.baseValueComparator = comparator;
		// Comparing is turned on only for an amount the tile shows and only when a comparator id
		// is given.
		data.compareCoins = coins && comparator != null;
		data.compareGems = gems && comparator != null;
		store.Buttons[id] = button;
		return button;
	}

	static int MacGuffins(int id)
	{
		int count;
		// Kinds not yet in the dictionary count as 0, so before-and-after differences work for
		// MacGuffins never collected.
		return MainEngine.PlayerProgress.MacGuffins.TryGetValue(id, out count) ? count : 0;
	}

	static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	static tk2dUIItem Button(Transform parent, string name) { return Child(parent, name).AddComponent<tk2dUIItem>(); }

	static tk2dTextMesh Text(Transform parent, string name) { return Child(parent, name).AddComponent<tk2dTextMesh>(); }

	// Sets a serialized field as the scene file would.
	static void SetField(object target, string field, object value)
	{
		// An unknown field name makes GetField return null, so the call throws rather than
		// silently doing nothing.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
