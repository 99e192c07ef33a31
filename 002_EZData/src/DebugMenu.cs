/*
 * Builds a nested, debug-only cheat menu on one popup list, where each menu level is a dictionary
 * from item label to the action run when that label is picked. init hides the menu outside debug
 * builds, shows the top-level menu and stores the progression object that the XP and level entries
 * use. Opening a submenu pushes the current dictionary onto a stack and swaps in the new one, and
 * the [BACK] entry pops it again or closes the popup at the top level. Most entries forward to
 * game systems reached through State or singleton getters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DebugMenu : MonoBehaviour
{

	/// <summary>
	/// The popup whose items are rebuilt from each menu dictionary; its selection is put back on
	/// the blank entry after every pick.
	/// </summary>
	[SerializeField] private UIMultiPopupList m_popup_list = null;
	/// <summary>
	/// Scene references that the two bonus item entries in the effects submenu activate directly.
	/// </summary>
	[SerializeField] private PrizeBoxBonusItem m_prize_box_bonus_item = null;
	[SerializeField] private CoinBoxBonusItem m_coin_box_bonus_item = null;
	
	/// <summary>
	/// Menu currently shown: keys are the labels put in the popup, values run when picked, and a
	/// null value means the entry does nothing.
	/// </summary>
	private Dictionary<string, Action> m_function_dictionary = new Dictionary<string, Action>();
	/// <summary>
	/// Non-generic stack holding the dictionaries of the enclosing menus; its depth is how many
	/// submenus deep the popup is, and popped items are cast back to Dictionary&lt;string,
	/// Action&gt;.
	/// </summary>
	private Stack m_table_stack = new Stack();
	private Progression m_progression = null;
	/// <summary>
	/// Blank label added to every menu with a null action; it is the resting selection, so no real
	/// entry stays selected.
	/// </summary>
	private string m_default_selection = string.Empty;
	/// <summary>
	/// Label added to every menu and bound to back.
	/// </summary>
	private string m_back_selection = "[BACK]";
	/// <summary>
	/// Makes OnSelectionChange skip the action on its first call and only reset the selection.
	/// </summary>
	private bool m_first_selection_change = true;
	
	public void init(Progression progression)
	{
		// Outside a debug build the whole GameObject is deactivated, but the menu is still built.
		gameObject.SetActive(Debug.isDebugBuild);
		// The menu is built before m_progression is stored; only the XP and level entries read it,
		// and they run later, when picked.
		set_main_menu();
		m_progression = progression;
	}
	
	public void set_main_menu()
	{
		// A fresh dictionary each time; set_menu adds the blank and [BACK] entries to it.
		Dictionary<string, Action> menu = new Dictionary<string, Action>();
		menu.Add("[RESOURCES]", resources_menu);
		menu.Add("[EFFECTS]", effects_menu);
		menu.Add("[PUZZLE]", puzzle_menu);
		menu.Add("[GIFTS]", gifts_menu);
		menu.Add("[IAP]", iap_menu);
		menu.Add("[PLUGINS]", plugins_menu);
		menu.Add("[SETTINGS]", device_settings);
		
		set_menu(menu);
	}
	
	public void OnSelectionChange(string selected_item_name)
	{
		// The first notification runs no action; it only clears the flag and puts the selection
		// back on the blank entry.
		if (m_first_selection_change)
		{
			m_first_selection_change = false;
			m_popup_list.selection = m_default_selection;
			return;
		}
		// Unknown labels and the blank entry, whose action is null, are ignored.
		if (m_function_dictionary.ContainsKey(selected_item_name) && m_function_dictionary[selected_item_name] != null)
		{
			// The action may itself swap m_function_dictionary by opening or leaving a submenu,
			// and the selection reset below then applies to the new menu.
			m_function_dictionary[selected_item_name]();
		}
		m_popup_list.selection = m_default_selection;
	}
	
	private void back()
	{
		// At depth zero [BACK] closes the popup; otherwise it goes up one level. Example: from the
		// main menu pick [SETTINGS], so the stack depth is 1, then pick [BACK], and the main menu
		// dictionary is popped and shown again.
		if (m_table_stack.Count > 0)
		{
			previous_menu();
		}
		else
		{
			close_menu();
		}
	}
	
	private void previous_menu()
	{
		close_menu();
		if (m_table_stack.Count > 0)
		{
			// The cast yields null for anything that is not a menu dictionary, and in that case
			// the current menu stays.
			Dictionary<string, Action> temp_dictionary = m_table_stack.Pop() as Dictionary<string, Action>;
			if (temp_dictionary != null)
			{
				set_menu(temp_dictionary);
			}
		}
		// The popup is reopened whether or not a menu was popped.
		open_menu();
	}
	
	private void open_menu(Dictionary<string, Action> function_dictionary)
	{
		close_menu();
		// Saves the menu being left so previous_menu can restore it; the saved dictionary still
		// has its blank and [BACK] entries.
		m_table_stack.Push(m_function_dictionary);
		set_menu(function_dictionary);
		open_menu();
	}
	
	private void set_menu(Dictionary<string, Action> function_dictionary)
	{
		m_function_dictionary = function_dictionary;
		// These checks keep Add from throwing on a dictionary that already has these keys, which
		// happens when a popped menu is shown again.
		if (!m_function_dictionary.ContainsKey(m_default_selection))
		{
			function_dictionary.Add(m_default_selection, null);
		}
		
		if (!m_function_dictionary.ContainsKey(m_back_selection))
		{
			function_dictionary.Add(m_back_selection, back);
		}
		
		// Popup items are rebuilt from the dictionary keys, so labels must be unique within one
		// menu; Dictionary.Add already throws on a duplicate.
		m_popup_list.items.Clear();
		
		foreach (string key in function_dictionary.Keys)
		{
			m_popup_list.items.Add(key);
		}
		
		m_popup_list.selection = m_default_selection;
	}
	
	private void open_menu()
	{
		m_popup_list.Open();
	}
	
	private void close_menu()
	{
		m_popup_list.Close();
	}
	
	private void device_settings()
	{
		// Settings submenu: the FPS toggle plus six entries that call
		// QualitySettings.SetQualityLevel with indices 0 to 5, passing true so expensive changes
		// are applied as well.
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("Toggle FPS Counter", toggle_fps_counter);
		dictionary.Add("Quality: Fastest", () => { QualitySettings.SetQualityLevel(0,true); });
		dictionary.Add("Quality: Fast", () => { QualitySettings.SetQualityLevel(1,true); });
		dictionary.Add("Quality: Simple", () => { QualitySettings.SetQualityLevel(2,true); });
		dictionary.Add("Quality: Good", () => { QualitySettings.SetQualityLevel(3,true); });
		dictionary.Add("Quality: Beautiful", () => { QualitySettings.SetQualityLevel(4,true); });
		dictionary.Add("Quality: Fantastic!", () => { QualitySettings.SetQualityLevel(5,true); });
		open_menu(dictionary);
	}
	
	private static void toggle_fps_counter()
	{
		// Looks up the object tagged DebugSystem on each use; if that object or its DebugSystem
		// component is absent, the toggle does nothing. The second check uses Unity's bool
		// conversion, which is also false for a destroyed component.
		GameObject debug_helper_go = GameObject.FindGameObjectWithTag("DebugSystem");
		if (debug_helper_go != null) {
			DebugSystem debug_helper = debug_helper_go.GetComponent<DebugSystem>();
			if (debug_helper) {
				debug_helper.FPSCounterVisible = !debug_helper.FPSCounterVisible;
			}
		}
	}
	
	private void resources_menu()
	{
		// The amounts are fixed in the called methods; for example, +100 Coin passes 100 to
		// ADD_COINS_CHEAT.
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("+1 All Prizes", add_1_all_prizes);
		dictionary.Add("+100 XP", add_100_xp);
		dictionary.Add("+1 Level", increase_level_1);
		dictionary.Add("+10 Levels", increase_level_10);
		dictionary.Add("+1 Dozer$", add_dozer_dollar);
		dictionary.Add("+50 Dozer$", add_50_dozer_dollars);
		dictionary.Add("+1 Shake Points", add_shake_point);
		dictionary.Add("+50 Shake Points", add_50_shake_points);
		dictionary.Add("+1 Coin", add_1_coin);
		dictionary.Add("+100 Coin", add_100_coins);
		dictionary.Add("+1000 Coin", add_1000_coins);
		dictionary.Add("Force 1 Coin", force_1_coin);
		open_menu(dictionary);
	}
	
	private void effects_menu()
	{
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("Gutter Field", gutter_field);
		dictionary.Add("Collect Field", collect_field);
		dictionary.Add("Random Prize", random_prize);
		dictionary.Add("Random Coin", random_coin);
		dictionary.Add("Coin Shower", coin_shower);
		dictionary.Add("Spawn Giant Coin", spawn_giant_coin);
		dictionary.Add("Earthquake", earthquake);
		dictionary.Add("Coin Walls", coin_walls);
		dictionary.Add("Gift Coin Effect", gift_coin_effect);
		dictionary.Add("Prize Box Bonus Item", prize_box_bonus_item);
		dictionary.Add("Coin Box Bonus Item", coin_box_bonus_item);
		open_menu(dictionary);
	}

	private void puzzle_menu()
	{
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("Collect Puzzles On Field", collect_puzzle_on_field);
		dictionary.Add("Spawn Puzzle", spawn_puzzle);
		dictionary.Add("Spawn Ride Piece", spawn_ride_piece);
		dictionary.Add("Unlock Puzzle Screen", unlock_puzzle_screen);
		open_menu(dictionary);
	}
	
	private void gifts_menu()
	{
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("+1 Inbox Gift", add_gift);
		dictionary.Add("Unlimited Gifting", unlimited_gifting);
		dictionary.Add("+1 Gift Coin", add_1_gift_coin);
		dictionary.Add("Force 1 Gift Coin", force_1_gift_coin);
		dictionary.Add("+10 Gift Coins", add_10_gift_coins);
		open_menu(dictionary);
	}
	
	private void iap_menu()
	{
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("Purchase Remove Ads", purchase_remove_ads);
		dictionary.Add("Reset Remove Ads PPref", reset_remove_ads_player_pref);
		dictionary.Add("Activate Coin Sale", activate_coin_sale);
		dictionary.Add("Deactivate Coin Sale", deactivate_coin_sale);
		dictionary.Add("Show Bonus Items popup", show_bonus_items_popup);
		open_menu(dictionary);
	}
	
	private void plugins_menu()
	{
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("Ping", ping);
		dictionary.Add("ValneRo Interstitial", valnero_interstitial);
		dictionary.Add("Chartboost Interstitial", chartboost_interstitial);
		dictionary.Add("Idle Interstitial", idle_interstitial);
		dictionary.Add("Init Admob", init_admob);
		dictionary.Add("Create Banner", create_banner);
		// These method-group entries bind to the object State.s_ad_system_script holds when this
		// submenu is built, not when the entry is picked.
		dictionary.Add("Destroy Banner", AdMobScript.destroy_banner);
		dictionary.Add("Show Ads", State.s_ad_system_script.show_ads);
		dictionary.Add("Hide Ads", State.s_ad_system_script.hide_ads);
		dictionary.Add("Rate Us", rate_us);
		open_menu(dictionary);
	}

	private static void idle_interstitial()
	{
		State.s_ad_system_script.show_idle_interstitial();
	}

	private static void init_admob()
	{
		State.s_admob_script.init_admob_debug();
	}

	private static void create_banner()
	{
		AdMobScript.create_banner_debug();
	}	
	
	private static void add_1_coin()
	{
		State.s_iap_script.ADD_COINS_CHEAT(1);
	}
	
	private static void add_100_coins()
	{
		State.s_iap_script.ADD_COINS_CHEAT(100);
	}
	
	private static void add_1000_coins()
	{
		State.s_iap_script.ADD_COINS_CHEAT(1000);
	}
	
	/// <summary>
	/// This method and the two level entries below use the Progression passed to init.
	/// </summary>
	private void add_100_xp()
	{
		m_progression.Add_XP(100, false);
	}
	
	private void increase_level_1()
	{
		m_progression.INCREASE_LEVEL_CHEAT(1);
	}
	
	private void increase_level_10()
	{
		m_progression.INCREASE_LEVEL_CHEAT(10);
	}
	
	private static void add_dozer_dollar()
	{
		State.s_iap_script.ADD_DOZER_DOLLARS_CHEAT(1);
	}
	
	private static void add_50_dozer_dollars()
	{
		State.s_iap_script.ADD_DOZER_DOLLARS_CHEAT(50);
	}
	
	private static void gutter_field()
	{
		State.s_pan_carnie_script.GUTTER_FIELD_CHEAT();
	}
	
	private static void collect_field()
	{
		State.s_pan_player_script.collect_all_gameplay_objects_on_field_debug();
	}
	
	private static void random_prize()
	{
		State.s_collections_manager_script.spawn_random_prize(CollectionsManager.PrizeSpawnType.DebugCheat);
	}
	
	private static void random_coin()
	{
		State.s_spawner_script.convert_random_coin_to_random_special(Spawner.SpecialCoinSpawnType.DebugCheat);
	}
	
	private static void collect_puzzle_on_field()
	{
		State.s_pan_player_script.collect_puzzle_on_field_debug();
	}
	
	private static void spawn_puzzle()
	{
		State.s_puzzle_manager_script.SPAWN_PUZZLE_CHEAT();
	}
	
	private static void spawn_ride_piece()
	{
		State.s_puzzle_manager_script.SPAWN_RIDE_PUZZLE_CHEAT();
	}
	
	private static void spawn_giant_coin()
	{
		State.s_spawner_script.spawn_giant_coin();
	}
	
	private static void coin_shower()
	{
		State.s_spawner_script.coin_shower();
	}
	
	private static void earthquake()
	{
		State.s_spawner_script.do_earthquake();
	}
	
	private static void add_shake_point()
	{
		State.s_spawner_script.ADD_SHAKE_POINTS_CHEAT(1);
	}
	
	private static void add_50_shake_points()
	{
		State.s_spawner_script.ADD_SHAKE_POINTS_CHEAT(50);
	}
	
	private static void force_1_coin()
	{
		State.s_pan_player_script.FORCE_1_COIN_CHEAT();
	}
	
	private static void add_1_all_prizes()
	{
		State.s_collections_manager_script.GIVE_MYSELF_ALL_PRIZES_CHEAT(1);
	}
	
	private static void unlock_puzzle_screen()
	{
		PuzzleManager.UNLOCK_PUZZLE_SCREEN_CHEAT();
	}
	
	private static void ping()
	{
		NetworkStateManager network_manager = NetworkStateManager.get_instance();
		if (network_manager != null)
		{
			network_manager.ping(null);
		}
	}
	
	private static void valnero_interstitial()
	{
		State.s_ad_system_script.show_valnero_content_internal_debug();
	}
	
	private static void chartboost_interstitial()
	{
		State.s_ad_system_script.show_chartboost_interstitial_debug();
	}
	
	private static void rate_us()
	{
		State.s_ad_system_script.show_rate_us_dialog();
	}
	
	private static void coin_walls()
	{
		sGame.FILL_HOLES_CHEAT();
	}
	
	private static void gift_coin_effect()
	{
		State.s_spawner_script.apply_gift_coin_effect();
	}
	
	private static void add_gift()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		gift_manager.add_gift_debug();
	}
	
	private static void unlimited_gifting()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		gift_manager.CHEAT_ENABLE_UNLIMITED_GIFTING();
	}
	
	private static void force_1_gift_coin()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		// The gift-coin entries do nothing when get_instance returns null.
		if (gift_manager != null)
		{
			gift_manager.update_gift_amount(GiftManager.GiftType.FriendCoin, 1);
		}
	}
	
	private static void add_1_gift_coin()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		if (gift_manager != null)
		{
			gift_manager.record_gift_received(GiftManager.GiftType.FriendCoin, 1);
		}
	}
	
	private static void add_10_gift_coins()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		if (gift_manager != null)
		{
			gift_manager.record_gift_received(GiftManager.GiftType.FriendCoin, 10);
		}
	}

	private void prize_box_bonus_item()
	{
		// Uses the serialized scene reference instead of a State lookup.
		m_prize_box_bonus_item.activate();
	}
	
	private void coin_box_bonus_item()
	{
		m_coin_box_bonus_item.activate();
	}
	
	private void purchase_remove_ads()
	{
		InAppPurchasing.apply_remove_ads_effect_debug();
	}
	
	private void reset_remove_ads_player_pref()
	{
		InAppPurchasing.reset_remove_ads_player_pref_debug();
	}
	
	private void activate_coin_sale()
	{
		InAppPurchasing.activate_sale_now_debug();
	}
	
	private void deactivate_coin_sale()
	{
		InAppPurchasing.deactivate_current_sale_debug();
	}
	
	private void show_bonus_items_popup()
	{
		// GameObject.Find searches only active objects by name, so the popup object must be active
		// for this entry to reach it.
		GameObject bonus_items_go = GameObject.Find("BonusItemsPopup");
		BonusItemsPopup bonus_item_popup = bonus_items_go.GetComponent<BonusItemsPopup>();
		bonus_item_popup.show_popup();
	}
}
