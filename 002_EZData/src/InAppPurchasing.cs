/*
 * Runs the game's in-app store for coin, dozer-dollar and remove-ads products on either the Google
 * Play or the Amazon billing plugin, and runs a timed coin sale. start_iap reads back the saved
 * sale dates, decides whether the sale is on, builds the product table indexed by the Product
 * enum, and starts the store SDK. Store callbacks then lead into complete_purchase or
 * purchase_failed, which credit the player, raise the static events and report to ValneRo. Prices,
 * the sale flag, the remove-ads flag and the button layout are published through static EZData
 * properties that the UI can bind to. Sale dates are saved through TimeUtility, and the purchase
 * and remove-ads flags through PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using Product = InAppPurchasing.Product;

public class InAppPurchasing : MonoBehaviour
{
	public enum ProductType
	{
		Coins = 0,
		DozerDollars,
		RemoveAds
	};

	/// <summary>
	/// These values double as indexes into m_product_data, so their order must match the table
	/// built in start_iap; Default has no slot in that table.
	/// </summary>
	public enum Product
	{
		CoinsTier1 = 0,
		CoinsTier2,
		CoinsTier3,
		CoinsTier4,
		DozerDollarsTier1,
		DozerDollarsTier2,
		DozerDollarsTier3,
		DozerDollarsTier4,
		RemoveAds,
		Default
	};
	
	/// <summary>
	/// Minimum gap between purchase attempts, checked by can_press_purchase_button against
	/// m_last_purchase_attempt_time.
	/// </summary>
	private const double PURCHASE_BUTTON_COOLDOWN_SECONDS = 5.0;
	private const int NEW_PLAYER_SALE_START_DELAY_CASE_A_IN_DAYS = 3;
	public const string REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY = "remove_ads_purchased";
	private const string INVALID_PURHCASES_BLOCKED_PLAYER_PREF_KEY = "player_had_invalid_purchase_blocked";

	[SerializeField]
	private GameObject m_iap_sale_popup_window;
	
	private static bool s_is_billing_supported = false;
	private static bool s_purchase_was_made_this_session = false;
	/// <summary>
	/// MaxValue means no sale has been activated; otherwise this is the moment the current sale
	/// began, and the sale counts as live for one day from it.
	/// </summary>
	private static DateTime s_sale_01_activation_date = DateTime.MaxValue;
	/// <summary>
	/// MaxValue means no sale is pending; otherwise this is the moment a scheduled sale should
	/// begin.
	/// </summary>
	private static DateTime s_sale_01_start_date = DateTime.MaxValue;
	private static bool s_loaded_remove_ads_purchased = false;
	/// <summary>
	/// Screen that the dozer-dollar shop's back button returns to; it is recorded whenever that
	/// shop opens.
	/// </summary>
	private static ScreenType s_return_screen = ScreenType.Main;
	
	private const float APPLY_PURCHASE_MESSAGE_DURATION = 5.0f;
	
	public static event Action<string, int> on_iap_coins_received_event = null;
	public static event Action<string> on_iap_attempt_event = null;
	public static event Action<string> on_iap_complete_event = null;
	public static event Action<bool, string> on_iap_failed_event = null;
	public static event Action<string> on_validation_code_received_event = null;
	public static event Action on_remove_ads_purchased_event = null;
	public static event Action<bool> on_iap_sale_event = null;

	/// <summary>
	/// Each public value is backed by a static EZData property so that UI can bind to it; the plain
	/// accessors read it, and only this class can write it.
	/// </summary>
	private static readonly EZData.Property<bool> _privateSaleActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> SaleActiveProperty
	{
		get
		{
			return _privateSaleActiveProperty;
		}
	}

	public static bool SaleActive
	{
		get
		{
			return SaleActiveProperty.GetValue();
		}
		// Every assignment raises on_iap_sale_event with the new value and then stores it, and the
		// event is raised before the property holds that value.
		private set
		{
			if (on_iap_sale_event != null)
			{
				on_iap_sale_event(value);
			}
			SaleActiveProperty.SetValue(value);
		}
	}

	private static readonly EZData.Property<bool> _privateRemoveAdsPurchasedProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> RemoveAdsPurchasedProperty
	{
		get
		{
			return _privateRemoveAdsPurchasedProperty;
		}
	}

	public static bool RemoveAdsPurchased
	{
		get
		{
			// The first read loads the flag from PlayerPrefs, so callers get the stored value even
			// before start_iap has run.
			if (!s_loaded_remove_ads_purchased)
			{
				load_removed_ads_purchased();
			}
			return RemoveAdsPurchasedProperty.GetValue();
		}
		private set
		{
			RemoveAdsPurchasedProperty.SetValue(value);
		}
	}

	private static readonly EZData.Property<bool> _privateCenterDozerDollarButtonProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> CenterDozerDollarButtonProperty
	{
		get
		{
			return _privateCenterDozerDollarButtonProperty;
		}
	}

	public static bool CenterDozerDollarButton
	{
		get
		{
			return CenterDozerDollarButtonProperty.GetValue();
		}
		private set
		{
			CenterDozerDollarButtonProperty.SetValue(value);
		}
	}

	private static readonly EZData.Property<string> _privateTier1CoinProductPriceProperty = new EZData.Property<string>();
	public static EZData.Property<string> Tier1CoinProductPriceProperty
	{
		get
		{
			return _privateTier1CoinProductPriceProperty;
		}
	}

	public static string Tier1CoinProductPrice
	{
		get
		{
			return Tier1CoinProductPriceProperty.GetValue();
		}
		private set
		{
			Tier1CoinProductPriceProperty.SetValue(value);
		}
	}

	private static readonly EZData.Property<string> _privateTier2CoinProductPriceProperty = new EZData.Property<string>();
	public static EZData.Property<string> Tier2CoinProductPriceProperty
	{
		get
		{
			return _privateTier2CoinProductPriceProperty;
		}
	}

	public static string Tier2CoinProductPrice
	{
		get
		{
			return Tier2CoinProductPriceProperty.GetValue();
		}
		private set
		{
			Tier2CoinProductPriceProperty.SetValue(value);
		}
	}

	private static readonly EZData.Property<string> _privateTier3CoinProductPriceProperty = new EZData.Property<string>();
	public static EZData.Property<string> Tier3CoinProductPriceProperty
	{
		get
		{
			return _privateTier3CoinProductPriceProperty;
		}
	}

	public static string Tier3CoinProductPrice
	{
		get
		{
			return Tier3CoinProductPriceProperty.GetValue();
		}
		private set
		{
			Tier3CoinProductPriceProperty.SetValue(value);
		}
	}

	private static readonly EZData.Property<string> _privateTier4CoinProductPriceProperty = new EZData.Property<string>();
	public static EZData.Property<string> Tier4CoinProductPriceProperty
	{
		get
		{
			return _privateTier4CoinProductPriceProperty;
		}
	}

	public static string Tier4CoinProductPrice
	{
		get
		{
			return Tier4CoinProductPriceProperty.GetValue();
		}
		private set
		{
			Tier4CoinProductPriceProperty.SetValue(value);
		}
	}

	private static readonly EZData.Property<string> _privateTier1DozerDollarProductPriceProperty = new EZData.Property<string>();
	public static EZData.Property<string> Tier1DozerDollarProductPriceProperty
	{
		get
		{
			return _privateTier1DozerDollarProductPriceProperty;
		}
	}

	public static string Tier1DozerDollarProductPrice
	{
		get
		{
			return Tier1DozerDollarProductPriceProperty.GetValue();
		}
		private set
		{
			Tier1DozerDollarProductPriceProperty.SetValue(value);
		}
	}

	private static readonly EZData.Property<string> _privateTier2DozerDollarProductPriceProperty = new EZData.Property<string>();
	public static EZData.Property<string> Tier2DozerDollarProductPriceProperty
	{
		get
		{
			return _privateTier2DozerDollarProductPriceProperty;
		}
	}

	public static string Tier2DozerDollarProductPrice
	{
		get
		{
			return Tier2DozerDollarProductPriceProperty.GetValue();
		}
		private set
		{
			Tier2DozerDollarProductPriceProperty.SetValue(value);
		}
	}

	private static readonly EZData.Property<string> _privateTier3DozerDollarProductPriceProperty = new EZData.Property<string>();
	public static EZData.Property<string> Tier3DozerDollarProductPriceProperty
	{
		get
		{
			return _privateTier3DozerDollarProductPriceProperty;
		}
	}

	public static string Tier3DozerDollarProductPrice
	{
		get
		{
			return Tier3DozerDollarProductPriceProperty.GetValue();
		}
		private set
		{
			Tier3DozerDollarProductPriceProperty.SetValue(value);
		}
	}

	private static readonly EZData.Property<string> _privateTier4DozerDollarProductPriceProperty = new EZData.Property<string>();
	public static EZData.Property<string> Tier4DozerDollarProductPriceProperty
	{
		get
		{
			return _privateTier4DozerDollarProductPriceProperty;
		}
	}

	public static string Tier4DozerDollarProductPrice
	{
		get
		{
			return Tier4DozerDollarProductPriceProperty.GetValue();
		}
		private set
		{
			Tier4DozerDollarProductPriceProperty.SetValue(value);
		}
	}

	private static readonly EZData.Property<string> _privateRemoveAdsProductPriceProperty = new EZData.Property<string>();
	public static EZData.Property<string> RemoveAdsProductPriceProperty
	{
		get
		{
			return _privateRemoveAdsProductPriceProperty;
		}
	}

	public static string RemoveAdsProductPrice
	{
		get
		{
			return RemoveAdsProductPriceProperty.GetValue();
		}
		private set
		{
			RemoveAdsProductPriceProperty.SetValue(value);
		}
	}

	/// <summary>
	/// Holds, for each product, the store ID and the amount it credits, plus an optional sale
	/// variant. The price strings start empty and are filled in from store responses by
	/// process_product_data_recieved.
	/// </summary>
	private class ProductData
	{
		public ProductType type;
		public bool is_consumable = true;
		public string id = string.Empty;
		public string price = string.Empty;
		public int amount;
		public string sale_id = string.Empty;
		public string sale_price = string.Empty;
		public int sale_amount;

		public ProductData(bool is_product_consumable, ProductType product_type, string product_id, int product_amount = 0, string sale_product_id = null,
			int sale_product_amount = 0)
		{
			is_consumable = is_product_consumable;
			type = product_type;
			id = product_id;
			amount = product_amount;
			// A null sale id is stored as empty, so later IsNullOrEmpty checks can tell which
			// products have no sale variant.
			sale_id = sale_product_id ?? string.Empty;
			sale_amount = sale_product_amount;
		}
	}

	/// <summary>
	/// Indexed by (int)Product; it stays null until start_iap builds it.
	/// </summary>
	private ProductData[] m_product_data;
	/// <summary>
	/// Set by handle_valnero_purchases, then resolved and cleared by complete_purchase or
	/// purchase_failed_coroutine.
	/// </summary>
	private ValneRo.Purchase m_valnero_vgp_purchase;
	private bool m_purchase_was_made = false;
	private string[] m_iap_ids;
	/// <summary>
	/// Holds the seconds counted from DateTime's year one at the last attempt. Starting at minus
	/// the cooldown lets the first press through. Resetting it to 0 after an outcome reopens the
	/// button at once, because 0 plus 5 is far below the current count.
	/// </summary>
	private double m_last_purchase_attempt_time = -PURCHASE_BUTTON_COOLDOWN_SECONDS;
	private bool m_loaded_data = false;
	/// <summary>
	/// Display names indexed by ProductType for the "+N name!" message; only Coins and DozerDollars
	/// have entries.
	/// </summary>
	private string[] PRODUCTS = { "Coins", "Dozer Dollars" };

	private void Awake()
	{
		// Registers this instance in State so that the static debug helpers can reach it. The
		// method then subscribes to session, menu and collection events, and to exactly one
		// billing plugin, chosen by Platforms.isAmazon.
		State.s_iap_script = this;

		SessionManager.on_application_resume_event += on_application_resume;
		SessionManager.on_application_pause_event += on_application_pause;
		SessionManager.on_application_quit_event += on_application_quit;
		CollectionsManager.on_dozer_dollars_unlocked_event += on_dozer_dollars_unlocked;
		Menus.on_after_screen_change_event += on_after_screen_change_event;

		if (Platforms.isAmazon == false)
		{
			IABAndroidManager.billingSupportedEvent += billing_supported_google_play_event;
			IABAndroidManager.purchaseSucceededEvent += purchase_succeeded_google_play_event;
			IABAndroidManager.purchaseCancelledEvent += purchase_cancelled_google_play_event;
			IABAndroidManager.purchaseFailedEvent += purchase_failed_google_play_event;
		}
		else
		{
			AmazonIAPManager.onSdkAvailableEvent += billing_supported_amazon_event;
			AmazonIAPManager.purchaseFailedEvent += purchase_failed_amazon_event;
			AmazonIAPManager.purchaseSuccessfulEvent += purchase_successful_amazon_event;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchase_updates_request_successful_event;
			AmazonIAPManager.itemDataRequestFailedEvent += item_data_request_failed_event;
			AmazonIAPManager.itemDataRequestFinishedEvent += item_data_request_successful_event;
		}
	}

	/// <summary>
	/// Because of Conditional("UNITY_EDITOR"), calls to this method are compiled only when that
	/// symbol is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_iap_sale_popup_window == null)
		{
			Debug.LogError("m_iap_sale_popup_window is null", this);
		}
	}

	public bool can_press_purchase_button()
	{
		// Converts local time into seconds since year one. For example, an attempt recorded at T
		// lets this return true only once the current count passes T + 5.
		return TimeSpan.FromTicks(DateTime.Now.Ticks).TotalSeconds > (m_last_purchase_attempt_time + PURCHASE_BUTTON_COOLDOWN_SECONDS);
	}

	private void setup_iap_sale()
	{
		// Decides the sale state. New players follow the case-study variant, a version update
		// starts a sale at once, and everyone else follows the saved start and activation dates.
		if (State.IsNewPlayer)
		{
			string sale_case = State.s_case_study_manager_script.get_new_player_sale_case_selected();
			DateTime sale_start_date = DateTime.Now.AddDays(NEW_PLAYER_SALE_START_DELAY_CASE_A_IN_DAYS);

			// "after_3_days" schedules the start three days from now and "on_first_day" starts it
			// immediately; any other variant is logged and leaves the dates untouched.
			if (sale_case.Equals("after_3_days"))
			{
				//delay the start of the sale
				schedule_new_sale(sale_start_date);
			}
			else if (sale_case.Equals("on_first_day"))
			{
				//start the sale right away
				activate_sale_now();
			}
			else
			{
				Debug.LogError("New Player Sale AB Test, Invalid Parameter: " + sale_case, this);
			}
		}
		else if (sGame.is_new_version())
		{
			//Just updated to a version in which the new sale was introduced
			activate_sale_now();
		}
		else
		{
			// An activated sale lasts 24 hours from its activation. For example, with activation
			// at 10:00 on day 1, a check at 09:00 on day 2 turns SaleActive back on, while a check
			// at 10:30 on day 2 deactivates the sale and clears both dates. Expiry is only checked
			// while SaleActive is false, which on_application_resume ensures at the start of a new
			// session.
			if (DateTime.Now >= s_sale_01_activation_date)
			{
				if (SaleActive == false)
				{
					//Sale only lasts for the day of activation
					if (DateTime.Now >= s_sale_01_activation_date.AddDays(1))
					{
						deactivate_current_sale();
					}
					else
					{
						SaleActive = true;
					}
				}
			}
			else if (DateTime.Now >= s_sale_01_start_date)
			{
				activate_sale_now();
			}
		}
	}

	/// <summary>
	/// Turns the sale off, clears the activation and stores the future start, then saves both dates
	/// under the keys that start_iap reads back.
	/// </summary>
	private void schedule_new_sale(DateTime date)
	{
		SaleActive = false;
		s_sale_01_activation_date = DateTime.MaxValue;
		s_sale_01_start_date = date;
		TimeUtility.save_date_with_key("sale_01_activation_time", s_sale_01_activation_date);
		TimeUtility.save_date_with_key("sale_01_start_time", s_sale_01_start_date);
	}

	/// <summary>
	/// Opens the 24-hour window now and clears any pending start, so the same start date cannot
	/// trigger the sale a second time.
	/// </summary>
	private void activate_sale_now()
	{
		SaleActive = true;
		s_sale_01_activation_date = DateTime.Now;
		s_sale_01_start_date = DateTime.MaxValue;
		TimeUtility.save_date_with_key("sale_01_activation_time", s_sale_01_activation_date);
		TimeUtility.save_date_with_key("sale_01_start_time", s_sale_01_start_date);
	}

	private void deactivate_current_sale()
	{
		// Scheduling at MaxValue leaves both dates at MaxValue, so neither date branch of
		// setup_iap_sale fires again until a new sale is scheduled or activated.
		schedule_new_sale(DateTime.MaxValue);
	}

	private void on_application_pause(bool session_ending)
	{
		save();
	}

	public void on_application_resume(bool new_session_started)
	{
		// A new session clears the flag so that setup_iap_sale derives it again from the saved
		// dates; otherwise the current sale state is kept and checked again.
		if (new_session_started)
		{
			SaleActive = false;
		}
		setup_iap_sale();
	}

	private void on_application_quit()
	{
		// On quit, saves the flag and then stops the Google billing service.
		save();
		IABAndroid.stopBillingService();
	}

	public void start_iap()
	{
		// The dates are loaded before setup_iap_sale so that its checks use the saved values
		// rather than the MaxValue defaults.
		s_sale_01_activation_date = TimeUtility.get_date_from_key("sale_01_activation_time", DateTime.MaxValue);
		s_sale_01_start_date = TimeUtility.get_date_from_key("sale_01_start_time", DateTime.MaxValue);
		setup_iap_sale();
		// Subscribed only after setup_iap_sale, because the handler indexes m_product_data, which
		// is still null at that point.
		on_iap_sale_event += on_iap_sale;
		
        // Nine slots, one for each Product value except Default; the RemoveAds slot is filled only
        // on Android_Market.
        m_product_data = new ProductData[9];
        // Each coin tier has a sale id that grants more, for example tier 2 grants 300 normally
        // and 400 during the sale; the dozer-dollar tiers have no sale variant.
        m_product_data[(int)Product.CoinsTier1] = new ProductData(true, ProductType.Coins, IAPIDs.IAPCoinsTier1ID, 50, IAPIDs.IAPCoinsTier1SaleID, 60);
		m_product_data[(int)Product.CoinsTier2] = new ProductData(true, ProductType.Coins, IAPIDs.IAPCoinsTier2ID, 300, IAPIDs.IAPCoinsTier2SaleID, 400);
		m_product_data[(int)Product.CoinsTier3] = new ProductData(true, ProductType.Coins, IAPIDs.IAPCoinsTier3ID, 750, IAPIDs.IAPCoinsTier3SaleID, 1000);
		m_product_data[(int)Product.CoinsTier4] = new ProductData(true, ProductType.Coins, IAPIDs.IAPCoinsTier4ID, 2000, IAPIDs.IAPCoinsTier4SaleID, 3000);
		m_product_data[(int)Product.DozerDollarsTier1] = new ProductData(true, ProductType.DozerDollars, IAPIDs.IAPDozerDollarsTier1ID, 5);
		m_product_data[(int)Product.DozerDollarsTier2] = new ProductData(true, ProductType.DozerDollars, IAPIDs.IAPDozerDollarsTier2ID, 15);
		m_product_data[(int)Product.DozerDollarsTier3] = new ProductData(true, ProductType.DozerDollars, IAPIDs.IAPDozerDollarsTier3ID, 30);
		m_product_data[(int)Product.DozerDollarsTier4] = new ProductData(true, ProductType.DozerDollars, IAPIDs.IAPDozerDollarsTier4ID, 100);
		
		if (Platforms.platform == Platform.Android_Market)
		{
			m_product_data[(int)Product.RemoveAds] = new ProductData(false, ProductType.RemoveAds, IAPIDs.IAPRemoveAdsID);
		}

		// An empty tier-1 id stops setup before the store starts and before load_data runs, so
		// save will refuse to write afterwards.
		if (string.IsNullOrEmpty(m_product_data[(int)Product.CoinsTier1].id))
		{
			Debug.LogError("Could not get correct platform!", this);
			return;
		}
		
		// Builds a comma-separated list with each sale id placed right after its regular id: tier
		// 1, tier-1 sale, tier 2, tier-2 sale, and so on, followed by the dozer-dollar ids.
		string ids = string.Empty;
		for (int i = 0; i < m_product_data.Length; ++i)
		{
			if (i != 0)
			{
				ids += ",";
			}
			ids += m_product_data[i].id;
			if (string.IsNullOrEmpty(m_product_data[i].sale_id) == false)
			{
				ids += ("," + m_product_data[i].sale_id);
			}
		}

		if (Platforms.platform == Platform.Android_Market || Platforms.platform == Platform.iOS_Apple || Platforms.platform == Platform.iOS_Apple_Jailbroken)
		{
			m_iap_ids = ids.Split(new char[]{','});
		}
		
		// Amazon is asked for item data on these ids. Google Play is initialised with the public
		// key and answers through billing_supported_google_play_event.
		if (Platforms.isAmazon)
		{
			AmazonIAP.initiateItemDataRequest(m_iap_ids);
		}
		else
		{
			IABAndroid.init(AppIDs.GooglePublicKey);
		}
		load_data();
		load_removed_ads_purchased();
		refresh_center_dozer_dollar_button();
	}

	private void init_store_kit_ids()
	{
		if (m_iap_ids != null)
		{
		}
	}

	/// <summary>
	/// Marks billing as available and, on Google Play, restores earlier transactions.
	/// </summary>
	private void on_billing_supported()
	{
		s_is_billing_supported = true;
		query_inventory();
	}
	
	private void query_inventory()
	{
		if (Platforms.isAmazon == false)
		{
			IABAndroid.restoreTransactions();
		}
	}
	
	private bool is_billing_supported()
	{
		// Returns false and shows a message when billing is unsupported or the device is offline;
		// it returns true only when billing is supported and the network is reachable.
		if (s_is_billing_supported == false)
		{
			StatusMessage.show_message("Billing is not supported on this device.", APPLY_PURCHASE_MESSAGE_DURATION);
		}
		else if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			StatusMessage.show_message("Internet Connection Required", 3f);
			return false;
		}
		
		return s_is_billing_supported;
	}
	
	public void complete_purchase(string purchase, bool player_is_a_cheater)
	{
		int product_num = 0;
		int amount = 0;
		// Linear search that stops at the first entry whose regular or sale id matches. For
		// example, the tier-2 coin sale id gives product_num 1 and amount 400. If nothing matches,
		// product_num ends equal to the array length.
		for (; product_num < m_product_data.Length; ++product_num)
		{
			if (purchase == m_product_data[product_num].id)
			{
				amount = m_product_data[product_num].amount;
				break;
			}
			if (purchase == m_product_data[product_num].sale_id)
			{
				amount = m_product_data[product_num].sale_amount;
				break;
			}
		}
		
		if (MathHelper.within(product_num, 0, m_product_data.Length))
		{
			ProductType product_type = m_product_data[product_num].type;
			// A positive amount covers the coin and dozer-dollar tiers; RemoveAds has amount 0 and
			// falls through to the next branch.
			if (amount > 0)
			{
				// For example "+400 Coins!", with the name taken from PRODUCTS by product type.
				string message_to_player = "+" + amount + " " + PRODUCTS[(int)product_type] + "!";
				apply_purchase(message_to_player, amount, product_type);
				
				// Purchases on non-pro builds by players not flagged as cheaters mark the spending
				// quota complete and then call show_ads.
				if (player_is_a_cheater == false && Platforms.isPro == false)
				{
					State.set_spending_quota_complete();
					State.s_ad_system_script.show_ads();
				}
				
				m_purchase_was_made = true;
				s_purchase_was_made_this_session = true;
				// Resets the cooldown so the purchase button works again immediately.
				m_last_purchase_attempt_time = 0F;
				if (product_type == ProductType.Coins)
				{
					if (on_iap_coins_received_event != null)
					{
						on_iap_coins_received_event(amount.ToString() + product_type.ToString(), amount);
					}
				}
			}
			else if (product_type == ProductType.RemoveAds)
			{
				// If remove ads is already owned, the method returns here, which skips ValneRo
				// tracking and the completion event.
				if (RemoveAdsPurchased)
				{
					//Already purchased: return here so that the ValneRo Analytic request is not fired.
					return;
				}
				else
				{
					apply_remove_ads_effect();
				}
			}
			else
			{
				Debug.LogError("IAP: Could not find a matching product ID!", this);
			}

			// If the purchase started from ValneRo, that purchase object is resolved as Buy,
			// tracked and then cleared. Otherwise a new tracking object is built from the product
			// type name with quantity 1.
			if (AdSystem.is_valnero_supported())
			{
				// Track Prefabricated IAP Transaction with ContentId
				ValneRo.Purchase purchase_to_track = null;
				if (m_valnero_vgp_purchase != null)
				{
					purchase_to_track = m_valnero_vgp_purchase;
					ValneRo.ValneRoManager.instance.ProductPurchaseResolutionRequest(ValneRo.PurchaseResolution.Buy);
					m_valnero_vgp_purchase = null;
				}
				else
				{
					purchase_to_track = new ValneRo.Purchase();
					purchase_to_track.productIdentifier = product_type.ToString();
					purchase_to_track.quantity = 1;
				}
				ValneRo.ValneRoManager.instance.ProductPurchaseTrackingRequest(purchase_to_track, ValneRo.PurchaseResolution.Buy);
			}
			
			if (on_iap_complete_event != null)
			{
				string message = string.Empty;
				// Uses the same format as on_iap_attempt_event: the type name for RemoveAds,
				// otherwise the amount followed by the type, for example "5DozerDollars".
				if (product_type == ProductType.RemoveAds)
				{
					message = product_type.ToString();
				}
				else
				{
					message = amount.ToString() + product_type.ToString();
				}
				
				on_iap_complete_event(message);
			}
		}
		else
		{
			Debug.LogError("IAP: Could not find a matching productId: " + product_num, this);
		}
	}

	public void apply_purchase(string message_to_player, int amount, ProductType purchase_type)
	{
		// Shows the message, credits the currency and plays the sell sound; for any type other
		// than Coins or DozerDollars it logs an error and returns before the sound.
		StatusMessage.show_message(message_to_player, APPLY_PURCHASE_MESSAGE_DURATION);
		
		if (purchase_type == ProductType.Coins)
		{
			State.s_pan_player_script.add_coin_to_player(amount, true);
		}
		else if (purchase_type == ProductType.DozerDollars)
		{
			// Dozer dollars are recorded as an in-app-purchase earning, with a label such as
			// "15DozerDollars".
			State.add_dozer_dollars(amount, State.DozerDollarEarnType.InAppPurchase, amount.ToString() + purchase_type.ToString());
		}
		else
		{
			Debug.LogError("Cannot complete purchase of unknown type: " + purchase_type.ToString(), this);
			return;
		}
		
		State.s_sound_script.play_sfx(Sound.SoundFX.Sell);
	}
	
	public void purchase_failed(bool failed)
	{
		// Called with false for a cancellation and true for a failure.
		StartCoroutine(purchase_failed_coroutine(failed));	
	}
	
	private IEnumerator purchase_failed_coroutine(bool failed)
	{
		yield return new WaitForSeconds(0.5F);//wait a little for the price label to change
		// When online, shows "Purchase Canceled" and, for a purchase started from ValneRo, reports
		// Error if it failed and Cancel otherwise, then clears the stored purchase. When offline,
		// only the internet message is shown.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			StatusMessage.show_message("Purchase Canceled", 3f);
			
			if (AdSystem.is_valnero_supported())
			{
				//ValneRo
				if (m_valnero_vgp_purchase != null)
				{
					ValneRo.PurchaseResolution resolution_type = failed ? ValneRo.PurchaseResolution.Error : ValneRo.PurchaseResolution.Cancel;

					ValneRo.ValneRoManager.instance.ProductPurchaseResolutionRequest(resolution_type);

					ValneRo.ValneRoManager.instance.ProductPurchaseTrackingRequest(m_valnero_vgp_purchase, resolution_type);
					m_valnero_vgp_purchase = null;
				}
			}
		}
		else
		{
			StatusMessage.show_message("Internet Connection Required", 3f);
		}
		
		// The cooldown is reset on both branches.
		m_last_purchase_attempt_time = 0f;
	}

	public void purchase_invalid()
	{
		StartCoroutine(purchase_invalid_coroutine());
	}
	
	private IEnumerator purchase_invalid_coroutine()
	{
		yield return new WaitForSeconds(0.5f);//wait a little for the price label to change
		// Shown after the same half-second delay as a failure, and the purchase button is reopened
		// afterwards.
		StatusMessage.show_message("The product receipt was invalid.", 3f);
		
		m_last_purchase_attempt_time = 0F;
		
	}
	
	public bool was_purchase_made()
	{
		return m_purchase_was_made;
	}
	
	private void save()
	{
		// Refuses to save before load_data has run, so a pause before start_iap cannot overwrite
		// the stored flag with the default false.
		if(m_loaded_data == false)
		{
			Debug.LogError("IAP: attempting to save unloaded data", this);
			return;
		}
		
		PlayerPrefs.SetInt("Made_Purchase", m_purchase_was_made ? 1 : 0);
	}
	
	private void load_data()
	{
		// A missing key reads as 0, which means false.
		m_purchase_was_made = PlayerPrefs.GetInt("Made_Purchase", 0) == 1 ? true : false;
		
		m_loaded_data = true;
	}

	public void purchase_item(Product product_num)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			StatusMessage.show_message("Internet Connection Required", 3f);
			return;
		}
		else if (can_press_purchase_button() == false)
		{
			return;
		}

		// The attempt time is recorded before the later early returns, so the button stays locked
		// for five seconds even when the billing check or an active interstitial stops the
		// purchase.
		m_last_purchase_attempt_time = TimeSpan.FromTicks(DateTime.Now.Ticks).TotalSeconds;

		ProductData product_data = m_product_data[(int)product_num];
		string product_id = product_data.id;
		int product_quantity = product_data.amount;
		// The sale id and sale amount are used only while the sale is active and the product has a
		// sale variant, which only the coin tiers do.
		if (SaleActive && string.IsNullOrEmpty(product_data.sale_id) == false)
		{
			product_id = product_data.sale_id;
			product_quantity = product_data.sale_amount;
		}

		// iOS shows a connecting message; Android_Market must also pass the billing and
		// connectivity check.
		if (Platforms.platform == Platform.iOS_Apple || Platforms.platform == Platform.iOS_Apple_Jailbroken)
		{
			StatusMessage.show_connecting_message();
		}
		else if (Platforms.platform == Platform.Android_Market && is_billing_supported() == false)
		{
			return;
		}

		// A new session on resume would make on_application_resume clear SaleActive; this call
		// asks SessionManager not to start one on the next resume.
		SessionManager.set_start_new_session_on_resume(false);

		//Clean up if required ValneRo keeps leaving this hanging
		if (AdSystem.is_interstitial_active())
		{
			return;
		}
		else
		{
			if (ValneRo.ValneRoManager.instance && AdSystem.is_valnero_supported())
			{
				ValneRo.ValneRoManager.instance.CancelAllPendingRequests();
			}
		}

		if (on_iap_attempt_event != null)
		{
			// The message is the type name for RemoveAds, otherwise the quantity followed by the
			// type, for example "60Coins" during the sale.
			string message = string.Empty;
			if (product_data.type == ProductType.RemoveAds)
			{
				message = product_data.type.ToString();
			}
			else
			{
				message = product_quantity.ToString() + product_data.type.ToString();
			}
			on_iap_attempt_event(message);
		}

		// Goes to the billing plugin that Awake subscribed to.
		if (Platforms.isAmazon)
		{
			AmazonIAP.initiatePurchaseRequest(product_id);
		}
		else
		{
			IABAndroid.purchaseProduct(product_id);
		}
	}
	
	private void billing_supported_google_play_event(bool is_supported)
	{
		if (is_supported)
		{
			on_billing_supported();
		}
	}
	
	private void purchase_succeeded_google_play_event(string product_id, string developer_payload)
	{
		complete_purchase(product_id, false);
	}
	
	/// <summary>
	/// A Google Play cancellation is passed on as failed = false and a failure as true, which
	/// selects Cancel or Error in the ValneRo report.
	/// </summary>
	private void purchase_cancelled_google_play_event(string product_id, string developer_payload)
	{
		purchase_failed(false);
	}
	
	private void purchase_failed_google_play_event(string product_id, string developer_payload)
	{
		purchase_failed(true);
	}

	/// <summary>
	/// Amazon SDK availability counts as billing support whether or not the SDK is in test mode.
	/// </summary>
	private void billing_supported_amazon_event(bool is_test_mode)
	{
		on_billing_supported();
	}

	private void purchase_successful_amazon_event(AmazonReceipt receipt)
	{
		complete_purchase(receipt.sku, false);
	}

	private void purchase_failed_amazon_event(string reason)
	{
		purchase_failed(true);
	}

	private void purchase_updates_request_successful_event(List<string> revoked_skus, List<AmazonReceipt> receipts)
	{
		// Replays through complete_purchase only the receipts whose type is "entitled", compared
		// without regard to case; revoked SKUs are ignored.
		foreach (AmazonReceipt receipt in receipts)
		{
			if (receipt.type.ToLower().Equals("entitled"))
			{
				complete_purchase(receipt.sku, false);
			}
		}
	}

	private void item_data_request_failed_event()
	{
		if (Debug.isDebugBuild)
		{
			Debug.LogWarning("IAP: Amazon item data request failed.", this);
		}
	}

	private void item_data_request_successful_event(List<string> unavailable_skus, List<AmazonItem> amazon_items)
	{
		if (amazon_items == null || amazon_items.Count < 1)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogWarning("IAP: No Amazon item data recieved.", this);
			}
			return;
		}

		// Stores the price for each non-null item, then refreshes all the labels once at the end.
		for (int i = 0; i < amazon_items.Count; ++i)
		{
			if (amazon_items[i] == null)
			{
				Debug.LogError("IAP: Invalid product data recieved!", this);
				continue;
			}

			process_product_data_recieved(amazon_items[i].sku, amazon_items[i].price);
		}
		update_product_price_labels();
	}

	private void on_after_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		// Moving from Welcome to Main shows the sale popup if a sale is active. Otherwise it tries
		// the social screen, and the launch interstitial is shown only if
		// show_social_screen_on_has_gifts returns false.
		if (screen_before_change == ScreenType.Welcome &&
			screen_after_change == ScreenType.Main)
		{
			//Only show the sale if the time is right & start the latest one.
			if (SaleActive)
			{
				State.s_popup_window_manager.show_popup_window(m_iap_sale_popup_window);
			}
			else if (!State.s_menus_script.show_social_screen_on_has_gifts())
			{
				//Only show an interstitial if the sale window is not showing
				State.s_ad_system_script.show_game_launch_interstitial();
			}
		}
		
		// Opening the coin shop clears the per-session purchase flag; opening the dozer-dollar
		// shop records the screen it came from.
		if (screen_after_change == ScreenType.CoinShop)
		{
			s_purchase_was_made_this_session = false;
		}
		else if (screen_after_change == ScreenType.DozerDollarShop)
		{
			s_return_screen = screen_before_change;
		}
	}

	public void handle_valnero_purchases(int request_id, ValneRo.Purchase purchase)
	{
		if (purchase == null)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogWarning("Purchase is null!", this);
			}
			return;
		}
		// Keeps the ValneRo purchase for later resolution and starts the matching product. Casting
		// the index to Product relies on the table order matching the enum. If no id matches,
		// nothing is bought but the purchase stays stored.
		m_valnero_vgp_purchase = purchase;
		
		//Find index in ID list
		for (int i = 0; i < m_product_data.Length; ++i)
		{
			if (purchase.productIdentifier == m_product_data[i].id || purchase.productIdentifier == m_product_data[i].sale_id)
			{
				purchase_item((InAppPurchasing.Product)i);
				break;
			}
		}
	}

	public static bool was_purchase_made_this_session()
	{
		return s_purchase_was_made_this_session;
	}

	private void connection_changed_event(bool connected)
	{
		if (connected)
		{
			if (Platforms.platform == Platform.iOS_Apple || Platforms.platform == Platform.iOS_Apple_Jailbroken)
			{
				init_store_kit_ids();
			}
		}
	}

	/// <summary>
	/// Runs once. If the saved flag is 1, goes through apply_remove_ads_effect, which also raises
	/// on_remove_ads_purchased_event.
	/// </summary>
	private static void load_removed_ads_purchased()
	{
		if (s_loaded_remove_ads_purchased)
		{
			return;//already did this
		}

		if (PlayerPrefs.GetInt(REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY, 0) == 1)
		{
			apply_remove_ads_effect();
		}

		s_loaded_remove_ads_purchased = true;
	}

	private static void apply_remove_ads_effect()
	{
		// Saves the flag first, then publishes it through the property and notifies listeners.
		PlayerPrefs.SetInt(REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY, 1);
		RemoveAdsPurchased = true;

		if (on_remove_ads_purchased_event != null)
		{
			on_remove_ads_purchased_event();
		}
	}

	public void on_tier_1_coins_button_click()
	{
		purchase_item(Product.CoinsTier1);
	}

	public void on_tier_2_coins_button_click()
	{
		purchase_item(Product.CoinsTier2);
	}

	public void on_tier_3_coins_button_click()
	{
		purchase_item(Product.CoinsTier3);
	}

	public void on_tier_4_coins_button_click()
	{
		purchase_item(Product.CoinsTier4);
	}

	public void on_remove_ads_button_click()
	{
		purchase_item(Product.RemoveAds);
	}

	public void on_get_dozer_dollars_button_click()
	{
		Menus.set_screen(ScreenType.DozerDollarShop);
	}

	public void on_coin_shop_back_button_click()
	{
		Menus.set_screen(ScreenType.Main);
	}

	public void on_dozer_dollar_shop_back_button_click()
	{
		// Returns to the screen recorded when the shop opened, which is Main by default.
		Menus.set_screen(s_return_screen);
	}

	public void on_tier_1_dozer_dollars_button_click()
	{
		purchase_item(Product.DozerDollarsTier1);
	}

	public void on_tier_2_dozer_dollars_button_click()
	{
		purchase_item(Product.DozerDollarsTier3);
	}

	public void on_tier_3_dozer_dollars_button_click()
	{
		purchase_item(Product.DozerDollarsTier4);
	}

	private void refresh_center_dozer_dollar_button()
	{
		// On iOS the button is always centered; elsewhere it is centered exactly when remove ads
		// is owned.
		if (Platforms.platform == Platform.iOS_Apple || Platforms.platform == Platform.iOS_Apple_Jailbroken)
		{
			CenterDozerDollarButton = true;
		}
		else
		{
			//If on Android then the dozer dollar button will be centered if the
			//player purchases remove ads and the player will not see the remove ads button
			CenterDozerDollarButton = RemoveAdsPurchased;
		}
	}

	private void on_dozer_dollars_unlocked()
	{
		refresh_center_dozer_dollar_button();
	}

	private void process_product_data_recieved(string product_id, string formatted_price)
	{
		// Rejects an empty id or price; otherwise assigns the price to the first entry whose
		// regular or sale id matches, and warns in debug builds when nothing matches.
		if (string.IsNullOrEmpty(product_id) || string.IsNullOrEmpty(formatted_price))
		{
			Debug.LogError("IAP: Invalid product data received!", this);
			return;
		}

		for (int i = 0; i < m_product_data.Length; ++i)
		{
			if (m_product_data[i].id == product_id)
			{
				m_product_data[i].price = formatted_price;
				return;
			}
			if (m_product_data[i].sale_id == product_id)
			{
				m_product_data[i].sale_price = formatted_price;
				return;
			}
		}

		if (Debug.isDebugBuild)
		{
			Debug.LogWarning("IAP: No internal data setup for " + product_id + " (" + formatted_price + ")!", this);
		}
	}

	private void on_iap_sale(bool sale_activated)
	{
		update_product_price_labels();
	}

	private void update_product_price_labels()
	{
		// Coin tiers show sale prices while the sale is active and regular prices otherwise.
		// Dozer-dollar tiers always show regular prices. The RemoveAds price is set only on
		// Android_Market, the only platform with that slot.
		if (SaleActive)
		{
			Tier1CoinProductPrice = m_product_data[(int)Product.CoinsTier1].sale_price;
			Tier2CoinProductPrice = m_product_data[(int)Product.CoinsTier2].sale_price;
			Tier3CoinProductPrice = m_product_data[(int)Product.CoinsTier3].sale_price;
			Tier4CoinProductPrice = m_product_data[(int)Product.CoinsTier4].sale_price;
		}
		else
		{
			Tier1CoinProductPrice = m_product_data[(int)Product.CoinsTier1].price;
			Tier2CoinProductPrice = m_product_data[(int)Product.CoinsTier2].price;
			Tier3CoinProductPrice = m_product_data[(int)Product.CoinsTier3].price;
			Tier4CoinProductPrice = m_product_data[(int)Product.CoinsTier4].price;
		}
		Tier1DozerDollarProductPrice = m_product_data[(int)Product.DozerDollarsTier1].price;
		Tier2DozerDollarProductPrice = m_product_data[(int)Product.DozerDollarsTier2].price;
		Tier3DozerDollarProductPrice = m_product_data[(int)Product.DozerDollarsTier3].price;
		Tier4DozerDollarProductPrice = m_product_data[(int)Product.DozerDollarsTier4].price;

		if (Platforms.platform == Platform.Android_Market)
		{
			RemoveAdsProductPrice = m_product_data[(int)Product.RemoveAds].price;
		}
	}

	public static void apply_remove_ads_effect_debug()
	{
		// The debug helpers do nothing outside debug builds; the sale helpers act through the
		// State.s_iap_script instance registered in Awake.
		if (!Debug.isDebugBuild)
		{
			return;//only debug supported
		}
		apply_remove_ads_effect();
	}

	public static void reset_remove_ads_player_pref_debug()
	{
		if (!Debug.isDebugBuild)
		{
			return;//only debug supported
		}
		PlayerPrefs.SetInt(REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY, 0);
		RemoveAdsPurchased = false;
	}

	public static void activate_sale_now_debug()
	{
		if (!Debug.isDebugBuild)
		{
			return;//only debug supported
		}
		State.s_iap_script.activate_sale_now();
	}

	public static void deactivate_current_sale_debug()
	{
		if (!Debug.isDebugBuild)
		{
			return;//only debug supported
		}
		State.s_iap_script.deactivate_current_sale();
	}
	
	public void ADD_DOZER_DOLLARS_CHEAT(int dollars)
	{
        // The cheats credit currency through apply_purchase, so the message and sound match a real
        // purchase, but no purchase flags or events are set.
        if (!Debug.isDebugBuild)
        {
            return;
        }

        apply_purchase("+" + dollars+ " Dozer Dollars!(Cheat)", dollars, ProductType.DozerDollars);
	}

    public void ADD_COINS_CHEAT(int coins)
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }

        apply_purchase("+" + coins + " Coins!(Cheat)", coins, ProductType.Coins);
    }
}
