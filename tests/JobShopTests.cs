// The shops, purchases, dozer dollars and bonus items, through the start's Main scene and its commands.
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

public class JobShopTests : IDisposable
{
	/// <summary>
	/// Data directory for this test's game process; start hands it to GameProcess.Fresh and Dispose
	/// hands it to GameProcess.End.
	/// </summary>
	readonly string m_data = GameProcess.NewDataDir("job-shop");
	/// <summary>
	/// Collects both the engine log and the command output, so count_lines can find store calls and
	/// analytics events whichever of the two wrote them.
	/// </summary>
	readonly List<string> m_lines = new List<string>();
	/// <summary>
	/// Set only by start, so run and Execute need start to have been called first.
	/// </summary>
	Commands m_commands;

	/// <summary>
	/// xUnit calls this after each test; the log goes back to the console first, so later engine
	/// output no longer lands in this instance's list.
	/// </summary>
	public void Dispose()
	{
		EngineHost.Log = Console.WriteLine;
		GameProcess.End(m_data);
	}

	// A first start of the game with these case-study picks (1 = case A, 2 = case B), then one second of play.
	void start(int iap_screen = 1, int new_player_sale = 1, bool debug = false)
	{
		GameProcess.Fresh(m_data);
		EngineHost.SetOnline(true);
		PlayerPrefs.SetInt("CaseStudy::IAPScreen", iap_screen);
		PlayerPrefs.SetInt("CaseStudy::NewPlayerSale", new_player_sale);
		// The log is captured before StartGame, so lines written during startup are counted too.
		EngineHost.Log = m_lines.Add;
		EngineHost.SetDebugBuild(debug);
		Commands.StartGame();
		// Created after StartGame, with its output going to the same list as the log.
		m_commands = new Commands { Output = m_lines.Add };
		run("run 30");
	}

	void run(params string[] lines)
	{
		// Every command must return true; the command text becomes the assertion message, so a
		// failing step names itself. "quit" returns false, which is why that test calls Execute
		// directly.
		foreach (string line in lines) Assert.True(m_commands.Execute(line), line);
	}

	static bool active(string path)
	{
		// GameObject.Find returns only active objects, so a missing object and an inactive one
		// both give false here.
		GameObject go = GameObject.Find(path);
		return go != null && go.activeInHierarchy;
	}

	static GameObject find(string path)
	{
		// Unlike active, this goes through Commands.Resolve and is used with short names such as
		// L_ShopName or BonusItemsPopup/B_PrizeBox.
		return Commands.Resolve(path);
	}

	int count_lines(string text)
	{
		// Substring match, so a text like "IABAndroid.purchaseProduct" counts every store call
		// whatever its product id or outcome.
		return m_lines.FindAll(l => l.Contains(text)).Count;
	}

	// ---- Job 1: the shops open with each tier's product

	[Fact]
	public void coin_shop_and_dozer_dollar_shop_open_with_each_tiers_product()
	{
		// Case B of the IAP screen; the old coin shop must not exist in the scene at all.
		start(iap_screen: 2);
		Assert.Null(GameObject.Find("CoinShop_Old"));

		run("click B_CoinShop");
		Assert.Equal(ScreenType.CoinShop, Menus.CurrentScreen);
		Assert.True(active("/UI Root/IapShop_New/CoinShop"));
		Assert.False(active("/UI Root/IapShop_New/DozerDollarShop"));
		Assert.Equal("Coin Shop", find("L_ShopName").GetComponent<UILabel>().text);
		foreach (string p in new[] { "CoinsTier1", "CoinsTier2", "CoinsTier3", "CoinsTier4", "RemoveAds" })
			Assert.True(active("/UI Root/IapShop_New/CoinShop/Product_" + p), p);
		// Google Play hands the game no prices: they stay hidden and the shop shows its price-less faces.
		Assert.True(string.IsNullOrEmpty(InAppPurchasing.Tier1CoinProductPrice));
		Assert.True(active("/UI Root/IapShop_New/PricesHidden"));
		Assert.False(active("/UI Root/IapShop_New/PricesShown"));

		// Switching shops hides the coin shop's products and renames the shared shop label.
		run("click B_DozerDollarShop");
		Assert.Equal(ScreenType.DozerDollarShop, Menus.CurrentScreen);
		Assert.False(active("/UI Root/IapShop_New/CoinShop"));
		Assert.Equal("Dozer Dollar Shop", find("L_ShopName").GetComponent<UILabel>().text);
		for (int tier = 1; tier <= 4; tier++)
			Assert.True(active("/UI Root/IapShop_New/DozerDollarShop/Product_DozerDollarsTier" + tier));
	}

	// ---- Job 2: a purchase sends the tier's id; unpaid grants nothing; a test's paid purchase grants the tier

	[Theory]
	[InlineData("CoinsTier4", "com.example.google.coins_tier_4", 2000, 0)]
	[InlineData("DozerDollarsTier2", "com.example.google.dozer_dollars_tier_2", 0, 15)]
	public void a_purchase_sends_the_tiers_id_unpaid_grants_nothing_and_paid_grants_the_tier(string product, string id, int coins, int dozer_dollars)
	{
		// Each row gives the product button, the store id it must send, and the coins and dozer
		// dollars a paid purchase adds. For example, CoinsTier4 adds 2000 coins and no dozer
		// dollars.
		start(iap_screen: 2);
		run(product.StartsWith("Coins") ? "click B_CoinShop" : "click B_DozerDollarShop");
		int coins_before = State.PlayerCoins;
		int dd_before = State.PlayerDozerDollars;

		// Not yet armed to succeed, so the store reports the purchase cancelled and neither
		// balance nor the purchase flag may change.
		run("click Product_" + product, "wait 1");
		Assert.Equal(1, count_lines("IABAndroid.purchaseProduct(" + id + "): cancelled, not paid"));
		Assert.Equal(StatusMessage.PURCHASED_CANCELLED_TEXT, StatusMessage.Text);
		Assert.Equal(coins_before, State.PlayerCoins);
		Assert.Equal(dd_before, State.PlayerDozerDollars);
		Assert.False(State.s_iap_script.was_purchase_made());

		// Arms the store so the next purchase is paid; the click below must then reach the store
		// exactly once and grant the row's amounts.
		IABAndroid.test_make_next_purchase_succeed();
		run("click Product_" + product, "wait 1");
		Assert.Equal(1, count_lines("IABAndroid.purchaseProduct(" + id + "): paid (test)"));
		Assert.Equal(coins_before + coins, State.PlayerCoins);
		Assert.Equal(dd_before + dozer_dollars, State.PlayerDozerDollars);
		Assert.True(State.s_iap_script.was_purchase_made());
		// A dozer dollar grant is also saved under total_dozer_dollars; the -1 default makes a
		// missing key fail instead of passing as 0.
		if (dozer_dollars > 0) Assert.Equal(dd_before + dozer_dollars, PlayerPrefs.GetInt("total_dozer_dollars", -1));
	}

	[Fact]
	public void during_the_sale_a_coin_tier_sells_its_sale_product_and_amount()
	{
		// new_player_sale 2 picks case B, which turns the sale on.
		start(iap_screen: 2, new_player_sale: 2);
		Assert.True(InAppPurchasing.SaleActive);
		run("click B_CoinShop");
		int coins_before = State.PlayerCoins;
		IABAndroid.test_make_next_purchase_succeed();
		run("click Product_CoinsTier2", "wait 1");
		// During the sale, tier 2 sends the _sale product id and grants 400 coins.
		Assert.Equal(1, count_lines("IABAndroid.purchaseProduct(com.example.google.coins_tier_2_sale): paid (test)"));
		Assert.Equal(coins_before + 400, State.PlayerCoins);
	}

	[Fact]
	public void a_paid_remove_ads_purchase_turns_ads_off_for_good()
	{
		start(iap_screen: 2);
		// The first Remove Ads click is unpaid, so neither the flag nor its saved pref may be set.
		run("click B_CoinShop", "click Product_RemoveAds", "wait 1");
		Assert.False(InAppPurchasing.RemoveAdsPurchased);
		Assert.Equal(0, PlayerPrefs.GetInt(InAppPurchasing.REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY, 0));

		IABAndroid.test_make_next_purchase_succeed();
		run("click Product_RemoveAds", "wait 1");
		Assert.Equal(1, count_lines("IABAndroid.purchaseProduct(com.example.google.remove_ads): paid (test)"));
		Assert.True(InAppPurchasing.RemoveAdsPurchased);
		// Execute returns false for quit, so it is called here rather than through run, which
		// would fail the test.
		Assert.False(m_commands.Execute("quit"));

		// The next start reads it back from the saved game.
		start(iap_screen: 2);
		Assert.True(InAppPurchasing.RemoveAdsPurchased);
	}

	[Fact]
	public void offline_a_purchase_is_refused_before_the_store_is_asked()
	{
		start(iap_screen: 2);
		// The shop is opened online and the connection is then cut, so the purchase click is the
		// first step that meets the offline state.
		run("click B_CoinShop", "offline");
		// The purchase is armed to succeed, so only the offline check can stop it; zero
		// purchaseProduct lines show the store was never asked.
		IABAndroid.test_make_next_purchase_succeed();
		int coins_before = State.PlayerCoins;
		run("click Product_CoinsTier1", "wait 1");
		Assert.Equal(0, count_lines("IABAndroid.purchaseProduct"));
		Assert.Equal(StatusMessage.NO_INTERNET_MESSAGE, StatusMessage.Text);
		Assert.Equal(coins_before, State.PlayerCoins);
	}

	// ---- Job 3: the sale popup opens when its case says, and leads to the coin shop

	[Theory]
	[InlineData(2, true)]
	[InlineData(1, false)]
	public void the_sale_popup_opens_when_its_case_says_and_leads_to_the_coin_shop(int new_player_sale, bool sale)
	{
		// Rows: case B (2) turns the sale on and opens the popup; case A (1) does neither. The IAP
		// screen stays at its default of case A.
		start(new_player_sale: new_player_sale);
		Assert.Equal(sale, InAppPurchasing.SaleActive);
		run("click CoinCountPrompt", "run 5");
		// The popup is an instantiated copy, so it is looked up by its (Clone) name.
		Assert.Equal(sale, GameObject.Find("Popup_IAPSale(Clone)") != null);
		if (!sale) return;

		Assert.True(PopupWindowIAPSale.IsActive);
		// The popup's Yes is pressed with touch rather than click; after 30 frames the coin shop
		// is current and the popup is gone.
		run("touch Popup_IAPSale(Clone)/Yes", "run 30");
		Assert.Equal(ScreenType.CoinShop, Menus.CurrentScreen);
		Assert.Null(GameObject.Find("Popup_IAPSale(Clone)"));
	}

	// ---- Job 4: bonus items

	[Fact]
	public void the_prize_box_spends_its_dozer_dollars_and_gives_a_prize_and_when_short_leads_to_the_dozer_dollar_shop()
	{
		start();
		BonusItemsPopup popup = find("BonusItemsPopup").GetComponent<BonusItemsPopup>();
		// Prize objects are counted before the purchase, so the check below needs exactly one new
		// prize.
		int prizes_before = GameObject.FindGameObjectsWithTag(CollectionsManager.PRIZE_GAMEOBJECT_TAG).Length;

		run("click B_BonusItems");
		Assert.True(popup.Visible);
		Assert.True(popup.HasEnoughDDForPrizeBox);
		run("click BonusItemsPopup/B_PrizeBox");
		Assert.False(popup.Visible);
		// A new player's dozer dollars pay for exactly one prize box: afterwards both the balance
		// and the saved total are 0.
		Assert.Equal(0, State.PlayerDozerDollars);
		Assert.Equal(0, PlayerPrefs.GetInt("total_dozer_dollars", -1));
		// The box finishes opening within the wait: one more prize exists and the box is no longer
		// in progress.
		run("wait 3");
		Assert.Equal(prizes_before + 1, GameObject.FindGameObjectsWithTag(CollectionsManager.PRIZE_GAMEOBJECT_TAG).Length);
		Assert.False(find("PrizeBox").GetComponent<PrizeBoxBonusItem>().is_in_progress());

		run("click B_BonusItems");
		// With the balance at 0, the second press opens the not-enough dialog and spends nothing.
		Assert.False(popup.HasEnoughDDForPrizeBox);
		run("click BonusItemsPopup/B_PrizeBox");
		BonusItemNotEnoughDDDialog not_enough = find("BonusItemNotEnoughDDDialog").GetComponent<BonusItemNotEnoughDDDialog>();
		Assert.True(not_enough.Visible);
		Assert.Equal(0, State.PlayerDozerDollars);
		// The dialog's Get Dozer Dollars button closes it and opens the dozer dollar shop.
		run("click BonusItemNotEnoughDDDialog/B_GetDozerDollars");
		Assert.False(not_enough.Visible);
		Assert.Equal(ScreenType.DozerDollarShop, Menus.CurrentScreen);
	}

	// The popup's coin-box button opens the confirmation dialog with the box's cost (back closes it); Confirm buys the box.
	[Theory]
	[InlineData(5, 3, 1)]
	[InlineData(1, 1, 0)]
	public void the_coin_box_button_asks_to_confirm_its_cost_and_confirm_spends_and_lands_a_box_or_is_refused_when_short(int dd, int dd_after, int boxes)
	{
		// Rows: with 5 dozer dollars, confirming the cost-2 box leaves 5 - 2 = 3 and lands one
		// CoinBox. With 1 dozer dollar the purchase is refused, the balance stays 1 and no box
		// appears.
		start();
		// Set after start, so it replaces the starting balance.
		State.PlayerDozerDollars = dd;
		BonusItemConfirmationDialog dialog = find("BonusItemConfirmationDialog").GetComponent<BonusItemConfirmationDialog>();
		run("click B_BonusItems", "click BonusItemsPopup/B_CoinBox");
		Assert.True(dialog.Visible);
		Assert.Equal(2, dialog.Cost);
		// Back closes the dialog without spending, so the balance still equals the row's starting
		// value.
		run("key back");
		Assert.False(dialog.Visible);
		Assert.Equal(dd, State.PlayerDozerDollars);
		run("click B_BonusItems", "click BonusItemsPopup/B_CoinBox", "click BonusItemConfirmationDialog/B_Confirm", "wait 1");
		Assert.Equal(dd_after, State.PlayerDozerDollars);
		// Counts CoinBox objects in the scene: 1 after a paid confirm, 0 when refused.
		Assert.Equal(boxes, UnityEngine.Object.FindObjectsOfType<CoinBox>().Length);
	}

	// ---- Slips mended

	// PrizeBoxBonusItem: activating while a box is opening must not spend (it did: purchase came before the check).
	[Fact]
	public void a_prize_box_asked_for_again_while_one_is_opening_spends_nothing()
	{
		// A debug build, whose debug menu is driven below by sending it OnSelectionChange
		// messages: first the effects category, then the prize box item.
		start(debug: true);
		State.PlayerDozerDollars = 10;
		GameObject debug_menu = find("DebugMenu");
		debug_menu.SendMessage("OnSelectionChange", "[EFFECTS]");
		debug_menu.SendMessage("OnSelectionChange", "Prize Box Bonus Item");
		// The first selection starts a box opening, so the second arrives while one is in
		// progress.
		Assert.True(find("PrizeBox").GetComponent<PrizeBoxBonusItem>().is_in_progress());
		debug_menu.SendMessage("OnSelectionChange", "Prize Box Bonus Item");
		// 10 - 5 = 5: only the first selection paid for a box; the repeated one spent nothing.
		Assert.Equal(5, State.PlayerDozerDollars);
	}

	// BonusItem: a bonus item's spend is reported as a bonus item, not as a spawned puzzle piece.
	[Fact]
	public void a_prize_box_spend_is_reported_as_a_bonus_item()
	{
		start();
		run("click B_BonusItems", "click BonusItemsPopup/B_PrizeBox", "wait 1");
		// Exactly one PrizeBox_Used event is logged, with st3 set to BonusItem, and no event
		// carries st3=SpawnPuzzlePiece.
		Assert.Equal(1, count_lines("customEvent(PrizeBox_Used, {st1=DozerDollarEconomy, st2=DozerDollarsSpent, st3=BonusItem"));
		Assert.Equal(0, count_lines("st3=SpawnPuzzlePiece"));
	}
}
