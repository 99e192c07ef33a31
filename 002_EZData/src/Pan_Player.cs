using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenleRia.Leaderboards;
using ValneRo;

public class Pan_Player : MonoBehaviour
{
	#region Constants

	private const string VALNERO_REWARD_COINS = "coins";
	private const string VALNERO_REWARD_DOZER_DOLLARS = "dozer_dollars";
	private const int BASE_COIN_VALUE = 1;

	#endregion

	#region Variables

	private float m_time_of_last_coin;
	private int m_coin_bonus_count;
	private TutorialPopup m_tutorial_popup_script;
	private int m_gamecenter_objects_collected;
	private int m_got_prize_once;
	private int m_gc_obj_message_count;

	[SerializeField]
	private GameObject GC_OBJS_BACK;

	[SerializeField]
	private Renderer RENDERER_GC_OBJS_TEXT;

	[SerializeField]
	private TextMesh TEXT_GC_OBJS;

	private int m_spawned_ever;
	private int m_bonus_count;

	[SerializeField]
	private GameObject m_fx_for_giant_coin_bonus_coins;

	[SerializeField]
	private GameObject m_coin_drop_limiter;

	private int pop_up_count;
	private bool m_updating_coins_pref;
	private sGame m_s_game;
	private Progression m_progression;

	private float MAX_DELAY_BETWEEN_COINS = 1f;
	private int m_bonus_count_requirement = 90;
	private int[] a_bonus_increments = new int[] { 0, 11, 23, 36, 50, 65, 81 };
	private int MAX_TRINKETS_IN_PLAY = 2;
	private int MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY = 4;
	private int TRINKET_DROP_FREQUENCY = 3;

	public static bool s_loaded_data = false;

	#endregion

	#region Event Handling

	#region Static

	/// <summary>
	/// Event handler delegate; raised after a coin has been collected.
	/// <para>
	/// Coin.Type coin_type: the kind of coin that was collected.
	/// </para>
	/// <para>
	/// int coin_value: the coin value granted for the collected coin.
	/// </para>
	/// <para>
	/// int xp_value: the xp value granted for the collected coin.
	/// </para>
	/// <para>
	/// bool saved_from_gutter: whether the collected coin was saved using the emergency paddle
	/// </para>
	/// </summary>
	public static event Action<Coin.Type, int, int, bool> s_on_coin_collected_event = null;

	/// <summary>
	/// Event handler delegate; raised after a prize has been collected.
	/// <para>
	/// string prize_name: the name of the prize that was collected.
	/// </para>
	/// <para>
	/// int xp_value: the xp value granted for the collected prize.
	/// </para>
	/// <para>
	/// bool saved_from_gutter: whether the prize was saved using the emergency paddle
	/// </para>
	/// </summary>
	public static event Action<string, int, bool> s_on_prize_collected_event = null;

	/// <summary>
	/// Event handler delegate; raised after offline coins have been regenerated.
	/// <para>
	/// int regen_amt: the number of regenerated coins.
	/// </para>
	/// </summary>
	public static event Action<int> s_on_offline_coin_regen_event = null;

	/// <summary>
	/// Event handler delegate; raised after the player's coin total has changed.
	/// <para>
	/// int total_coins: the player's new coin total.
	/// </para>
	/// </summary>
	public static event Action<int> s_on_coin_updated_event;
	#endregion

	#endregion

	#region Bindings

	private static readonly EZData.Property<int> _privateCoinIncomeProperty = new EZData.Property<int>();
	public static EZData.Property<int> CoinIncomeProperty { get { return _privateCoinIncomeProperty; } }
	public static int CoinIncome
	{
		get { return CoinIncomeProperty.GetValue(); }
		private set { CoinIncomeProperty.SetValue(value); }
	}

	private static readonly EZData.Property<int> _privateGiftCoinAmountProperty = new EZData.Property<int>();
	public static EZData.Property<int> GiftCoinAmountProperty { get { return _privateGiftCoinAmountProperty; } }
	public static int GiftCoinAmount
	{
		get { return GiftCoinAmountProperty.GetValue(); }
		private set { GiftCoinAmountProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateOutOfCoinsEffectActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> OutOfCoinsEffectActiveProperty { get { return _privateOutOfCoinsEffectActiveProperty; } }
	public static bool OutOfCoinsEffectActive
	{
		get { return OutOfCoinsEffectActiveProperty.GetValue(); }
		private set { OutOfCoinsEffectActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateCoinIncomeParticlesActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> CoinIncomeParticlesActiveProperty { get { return _privateCoinIncomeParticlesActiveProperty; } }
	public static bool CoinIncomeParticlesActive
	{
		get { return CoinIncomeParticlesActiveProperty.GetValue(); }
		private set { CoinIncomeParticlesActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateCoinShopButtonParticlesActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> CoinShopButtonParticlesActiveProperty { get { return _privateCoinShopButtonParticlesActiveProperty; } }
	public static bool CoinShopButtonParticlesActive
	{
		get { return CoinShopButtonParticlesActiveProperty.GetValue(); }
		private set { CoinShopButtonParticlesActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateDozerDollarShopButtonParticlesActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> DozerDollarShopButtonParticlesActiveProperty { get { return _privateDozerDollarShopButtonParticlesActiveProperty; } }
	public static bool DozerDollarShopButtonParticlesActive
	{
		get { return DozerDollarShopButtonParticlesActiveProperty.GetValue(); }
		private set { DozerDollarShopButtonParticlesActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privatePrizePopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> PrizePopupActiveProperty { get { return _privatePrizePopupActiveProperty; } }
	public static bool PrizePopupActive
	{
		get { return PrizePopupActiveProperty.GetValue(); }
		private set { PrizePopupActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateCoinPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> CoinPopupActiveProperty { get { return _privateCoinPopupActiveProperty; } }
	public static bool CoinPopupActive
	{
		get { return CoinPopupActiveProperty.GetValue(); }
		private set { CoinPopupActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateDoubleCoinPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> DoubleCoinPopupActiveProperty { get { return _privateDoubleCoinPopupActiveProperty; } }
	public static bool DoubleCoinPopupActive
	{
		get { return DoubleCoinPopupActiveProperty.GetValue(); }
		private set { DoubleCoinPopupActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateTripleCoinPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> TripleCoinPopupActiveProperty { get { return _privateTripleCoinPopupActiveProperty; } }
	public static bool TripleCoinPopupActive
	{
		get { return TripleCoinPopupActiveProperty.GetValue(); }
		private set { TripleCoinPopupActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateCoinAttackPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> CoinAttackPopupActiveProperty { get { return _privateCoinAttackPopupActiveProperty; } }
	public static bool CoinAttackPopupActive
	{
		get { return CoinAttackPopupActiveProperty.GetValue(); }
		private set { CoinAttackPopupActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateBlueCoinPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> BlueCoinPopupActiveProperty { get { return _privateBlueCoinPopupActiveProperty; } }
	public static bool BlueCoinPopupActive
	{
		get { return BlueCoinPopupActiveProperty.GetValue(); }
		private set { BlueCoinPopupActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateRedCoinPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> RedCoinPopupActiveProperty { get { return _privateRedCoinPopupActiveProperty; } }
	public static bool RedCoinPopupActive
	{
		get { return RedCoinPopupActiveProperty.GetValue(); }
		private set { RedCoinPopupActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateOrangeCoinPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> OrangeCoinPopupActiveProperty { get { return _privateOrangeCoinPopupActiveProperty; } }
	public static bool OrangeCoinPopupActive
	{
		get { return OrangeCoinPopupActiveProperty.GetValue(); }
		private set { OrangeCoinPopupActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateSilverCoinPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> SilverCoinPopupActiveProperty { get { return _privateSilverCoinPopupActiveProperty; } }
	public static bool SilverCoinPopupActive
	{
		get { return SilverCoinPopupActiveProperty.GetValue(); }
		private set { SilverCoinPopupActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateTealCoinPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> TealCoinPopupActiveProperty { get { return _privateTealCoinPopupActiveProperty; } }
	public static bool TealCoinPopupActive
	{
		get { return TealCoinPopupActiveProperty.GetValue(); }
		private set { TealCoinPopupActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateGameCenterPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> GameCenterPopupActiveProperty { get { return _privateGameCenterPopupActiveProperty; } }
	public static bool GameCenterPopupActive
	{
		get { return GameCenterPopupActiveProperty.GetValue(); }
		private set { GameCenterPopupActiveProperty.SetValue(value); }
	}

	private static readonly EZData.Property<bool> _privateBonusXPPopupActiveProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> BonusXPPopupActiveProperty { get { return _privateBonusXPPopupActiveProperty; } }
	public static bool BonusXPPopupActive
	{
		get { return BonusXPPopupActiveProperty.GetValue(); }
		private set { BonusXPPopupActiveProperty.SetValue(value); }
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Checks whether the script is set up properly.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{


		if (m_tutorial_popup_script == null)
		{
			Debug.LogError("Tutorial popup script not hooked up.", this);
		}

		if (GC_OBJS_BACK == null)
		{
			Debug.LogError("GC objects not hooked up.", this);
		}

		if (RENDERER_GC_OBJS_TEXT == null)
		{
			Debug.LogError("GC objects text renderer not hooked up.", this);
		}

		if (TEXT_GC_OBJS == null)
		{
			Debug.LogError("GC objects text not hooked up.", this);
		}

		if (m_coin_drop_limiter == null)
		{
			Debug.LogError("Coin drop limiter not hooked up.", this);
		}

	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Initializes the script.
	/// </summary>
	public void init(sGame s_game, Progression progression)
	{
		m_s_game = s_game;
		m_progression = progression;

		// This registration must happen before any resume event, because the static offline regen
		// adds coins through State.s_pan_player_script.
		State.s_pan_player_script = this;

		// Every resume runs an offline regen pass. The welcome screen appears only when that pass
		// actually paid coins.
		SessionManager.on_application_resume_event += on_application_resume;
		m_tutorial_popup_script = gameObject.GetComponent<TutorialPopup>();

		GiftManager.on_gift_amounts_updated_event += update_ui_gift_coin_amount;
		update_ui_gift_coin_amount();

		if (Platforms.platform == Platform.Android || Platforms.platform == Platform.Amazon)
		{
			m_got_prize_once = PlayerPrefs.GetInt("got_prize_once", 0);
		}
		else if (Platforms.platform == Platform.IPad)
		{
			m_spawned_ever = PlayerPrefs.GetInt("m_spawned_ever", 0);
		}

		// The requirement depends on the persisted flags loaded just above, so it is set after
		// them.
		set_bonus_count_requirement();



		if (Platforms.platform == Platform.IPad)
		{
			m_gamecenter_objects_collected = PlayerPrefs.GetInt("gc_obj_collected", 0);
		}

		// Reward handling is only hooked up where ValneRo is supported. Otherwise rewards are
		// never applied here.
		if (AdSystem.is_valnero_supported())
		{
			ValneRoManager.instance.OnRewardGiven += handle_valnero_reward;
		}
	}

	/// <summary>
	/// Is called by the session manager when the application has been resumed (eg. via alttabbing, coming back from quit).
	/// </summary>
	private void on_application_resume(bool start_new_session)
	{
		offline_coin_regen();
		if (did_player_get_offline_regen_coins())
		{
			State.s_welcome_screen_script.show_welcome_screen();
		}
	}

	/// <summary>
	/// Should hooked up so that PanPlayer knows it has spawned its first prize (triggers setting of a new threshold value for a special).
	/// </summary>
	public void spawned_first_prize()
	{
		// On iPad the counter stops at 2, and that value is enough to switch to the normal
		// requirement. Other platforms use a one-time flag instead.
		if (Platforms.platform == Platform.IPad)
		{
			if (m_spawned_ever < 2)
			{
				m_spawned_ever++;
				PlayerPrefs.SetInt("m_spawned_ever", m_spawned_ever);
			}
		}
		else if (m_got_prize_once == 0)
		{
			m_got_prize_once = 1;
			PlayerPrefs.SetInt("got_prize_once", 1);
		}

		set_bonus_count_requirement();
	}

	/// <summary>
	/// Setter for bonus count requirement.
	/// </summary>
	private void set_bonus_count_requirement()
	{
		// First-time players need fewer streak points for their first special drop: 48 on iPad, or
		// 40 on Android and Amazon. After that the requirement is 90. Other platforms keep the
		// field's current value.
		if (Platforms.platform == Platform.IPad)
		{
			if (m_spawned_ever < 2)
			{
				m_bonus_count_requirement = 48;
			}
			else
			{
				m_bonus_count_requirement = 90;
			}
		}
		else if (Platforms.platform == Platform.Android || Platforms.platform == Platform.Amazon)
		{
			if (m_got_prize_once == 0)
			{
				m_bonus_count_requirement = 40;
			}
			else
			{
				m_bonus_count_requirement = 90;
			}
		}
	}


	/// <summary>
	/// Getter for gconline coins.
	/// </summary>
	/// <returns>amount of gamecenter coins collected.</returns>
	public int Get_GC_Objects_Collected()
	{
		return m_gamecenter_objects_collected;
	}

	/// <summary>
	/// Event handler for unity - on the first frame where the colliders of two gameObjects are overlapped.
	/// </summary>
	/// <param name="other_collider">
	/// A <see cref="Collider"/>
	/// </param>
	private void OnTriggerEnter(Collider other_collider)
	{
		// Coins are checked first. An object that has a Coin component is handled as a coin
		// whatever its tag, and Extras are reached only when no other match applies.
		if (other_collider == null)
		{
			return;
		}

		GameObject collidedWithObject = other_collider.gameObject;

		//Generic code to check if coin and return type
		Coin coin_script = collidedWithObject.GetComponent<Coin>();

		Extra extra_script = collidedWithObject.GetComponent<Extra>();

		// Coin script was found; process a collected coin.
		if (coin_script != null)
		{
			process_coin_collected(coin_script);
		}
		else if (collidedWithObject.tag == "Trinket")
		{
			process_prize_collected(collidedWithObject);
		}
		else if (collidedWithObject.tag == "Puzzle")
		{
			process_puzzle_piece_collected(collidedWithObject);
		}
		else if (extra_script != null)
		{
			extra_script.collect();
		}
	}

	/// <summary>
	/// Adds xp and player collect sounds; informs listeners that a prize was processed in a game-over scenario.
	/// </summary>
	/// <param name="prize_gameobject">Prize GameObject that could save the day.</param>
	public void process_saved_prize_from_gutter(GameObject prize_gameobject)
	{
		process_prize_collected(prize_gameobject, true);
	}

	/// <summary>
	/// Adds xp and player collect sounds.
	/// </summary>
	private void process_prize_collected(GameObject prize_gameobject, bool saved_from_gutter = false)
	{
		if (prize_gameobject == null)
		{
			return;
		}

		int xp = 0;

		// Reward prizes with the prize coin XP.
		xp += Progression.prize_coin_xp;

		// Prize XP adds the global bonus only when that bonus is above 0.
		if (State.get_xp_bonus() > 0)
		{
			xp += State.get_xp_bonus() + 1; //Add +1 to get the actual xp value because the gloabal value starts at 0.
		}


		// The collections manager records the prize before the counts display is refreshed below.
		State.s_collections_manager_script.trinket_recieved(prize_gameobject);
		State.s_sound_script.play_sfx(Sound.SoundFX.PrizeReceived);
		prize_message_start();


		State.s_collections_manager_script.set_collectable_counts_display();

		if (xp > 0)
		{
			m_progression.Add_XP(xp, false);
		}

		GameplayItem g_item = prize_gameobject.GetComponent<GameplayItem>();
		// Prizes without a GameplayItem still grant XP, but no listener is told about them.
		if (g_item != null && s_on_prize_collected_event != null)
		{
			s_on_prize_collected_event(g_item.get_name(), xp, saved_from_gutter);
		}
	}

	/// <summary>
	/// Shows the puzzle piece collected.
	/// </summary>
	/// <param name="puzzle_piece_gameobject">Puzzle piece gameobject.</param>
	private void process_puzzle_piece_collected(GameObject puzzle_piece_gameobject)
	{
		if (puzzle_piece_gameobject == null)
		{
			return;
		}

		State.s_puzzle_manager_script.score_puzzle_piece(puzzle_piece_gameobject);
	}

	/// <summary>
	/// Shows the coin income text when player collects a coin.
	/// </summary>
	private void pop_up_coin_income(int amount)
	{
		StartCoroutine(pop_up_coin_income_coroutine(amount));
	}

	/// <summary>
	/// Coroutine that shows the coin income text when player collects a coin.
	/// </summary>
	private IEnumerator pop_up_coin_income_coroutine(int amount)
	{
		//If there are gift coins available, do not show the particles.
		GiftManager gm = GiftManager.get_instance();
		// While friend gift coins are waiting, no income popup is shown. The amount is then not
		// added to CoinIncome at all.
		if (gm != null && gm.get_gift_count_by_type(GiftManager.GiftType.FriendCoin) > 0)
		{
			yield break;
		}

		// Overlapping popups share one running total. Each coroutine adds its amount, and only the
		// last one to expire, when the count drops to zero, clears the total and hides the
		// particles.
		++pop_up_count;
		CoinIncome += amount;
		CoinIncomeParticlesActive = true;

		yield return new WaitForSeconds(3f);

		--pop_up_count;

		if (pop_up_count <= 0)
		{
			CoinIncome = 0;
			CoinIncomeParticlesActive = false;
		}
	}

	/// <summary>
	/// Adds a coin value to how many coins the player has.
	/// </summary>
	public void add_coin_to_player(int amount, bool update_pref_now)
	{
		StartCoroutine(add_coin_to_player_coroutine(amount, update_pref_now));
	}

	/// <summary>
	/// Adds a coin value to how many coins the player has.
	/// NOTE: This is private so that, when calling add_coin_to_player and passing in false for update_pref_now,
	/// it is guaranteed the coroutine finished executing.
	/// </summary>
	private IEnumerator add_coin_to_player_coroutine(int amount, bool update_pref_now)
	{
		// A zero amount changes nothing and raises no event. Negative amounts are not rejected and
		// lower the total.
		if (amount == 0)
		{
			yield break;
		}

		State.PlayerCoins += amount;

		if (s_on_coin_updated_event != null)
			s_on_coin_updated_event(State.PlayerCoins);

		CoinDropLimiter coin_drop_limiter = m_coin_drop_limiter.GetComponent<CoinDropLimiter>();
		if (coin_drop_limiter != null)
		{
			coin_drop_limiter.update_indicator_limit();
		}

		CoinShopButtonParticlesActive = false;

		if (update_pref_now)
		{
			// An immediate save writes the total at once and does not touch m_updating_coins_pref.
			// A pending deferred write will still run later with the then-current total.
			PlayerPrefs.SetInt("total_coins", State.PlayerCoins);
		}
		else
		{
			// Deferred saves are coalesced. The first deferred call waits 1.5 seconds and then
			// writes whatever the total is at that moment, while later calls in that window skip
			// their own write. Their amounts were already added to State.PlayerCoins above, so the
			// single write still includes them.
			if (m_updating_coins_pref)
			{
				yield break;
			}

			m_updating_coins_pref = true;

			yield return new WaitForSeconds(1.5f);

			m_updating_coins_pref = false;

			PlayerPrefs.SetInt("total_coins", State.PlayerCoins);
		}
	}

	/// <summary>
	/// Adds gift coins from pan player.
	/// </summary>
	public void add_gift_coin_to_player(int amount)
	{
		if (amount <= 0)
		{
			return;
		}

		GiftManager gift_manager = GiftManager.get_instance();
		if (gift_manager != null)
		{
			gift_manager.record_gift_received(GiftManager.GiftType.FriendCoin, amount);
		}
	}

	/// <summary>
	/// Subtracts the gift coins from pan player.
	/// </summary>
	/// <param name='amount'>
	/// The amount of gift coins to subtract; nothing happens if it is not positive.
	/// </param>
	public void subtract_gift_coin_from_player(int amount)
	{
		if (amount <= 0)
		{
			return;
		}

		GiftManager gift_manager = GiftManager.get_instance();
		if (gift_manager != null)
		{
			gift_manager.consume_gift_by_type(GiftManager.GiftType.FriendCoin, amount);
		}
	}

	/// <summary>
	/// Refreshes the ui with the new gift coin amount.
	/// </summary>
	private void update_ui_gift_coin_amount()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		if (gift_manager != null)
		{
			GiftCoinAmount = gift_manager.get_gift_count_by_type(GiftManager.GiftType.FriendCoin);
		}
	}

	/// <summary>
	/// Shows that the player has no coins left to spend.
	/// </summary>
	public void no_coins_effect()
	{
		CoinShopButtonParticlesActive = true;
		OutOfCoinsEffectActive = true;
	}

	/// <summary>
	/// Handles how to display the bonus related to a streak of coins being collected.
	/// </summary>
	private void coin_drop_bonus(Coin.Type coin_type)
	{
		m_time_of_last_coin = Time.time;
		m_coin_bonus_count++;

		display_coin_bonus(m_coin_bonus_count,coin_type);
	}

	/// <summary>
	/// Displays the type of coin in the popup and activates a corresponding animation.
	/// </summary>
	private void display_coin_bonus(int count, Coin.Type coin_type)
	{
		// Streak popups only change on the main screen. All four are cleared first so that at most
		// one is active.
		if (Menus.CurrentScreen != ScreenType.Main)
		{
			return;
		}

		CoinPopupActive = false;
		DoubleCoinPopupActive = false;
		TripleCoinPopupActive = false;
		CoinAttackPopupActive = false;

		if (count > 0)
		{
			// A single coin shows a popup only for basic coins. Two, three, and four or more coins
			// map to the double, triple and attack popups.
			if (count == 1)
			{
				//Don't do coin popup check when special coin
				if (Coin.is_category_basic_coin(coin_type))
				{
					CoinPopupActive = true;
				}
			}
			else if (count == 2)
			{
				DoubleCoinPopupActive = true;
			}
			else if (count == 3)
			{
				TripleCoinPopupActive = true;
			}
			else
			{
				CoinAttackPopupActive = true;
			}
		}
	}
	
	/// <summary>
	/// Shows a due tutorial popup and pauses the game while it is shown.
	/// </summary>
	public void pause_and_show_tip()
	{
		// The game is frozen by zeroing the time scale whenever a tutorial is due. Something else
		// must restore it.
		if (m_tutorial_popup_script.check_tutorial(m_coin_bonus_count, 0))
		{
			Time.timeScale = 0;
		}

	}

	/// <summary>
	/// Displays special coin type specific messages.
	/// </summary>
	/// <param name="coin_type">
	/// The type of coin: info passed to this function must go through the first if statement in process_coin_collected(int)
	/// and must not be a gold coin.
	/// </param>
	private void display_special_message(Coin.Type coin_type)
	{
		// The special popups are cleared together so only the one for this coin type shows. Types
		// not listed leave them all off.
		if (Menus.CurrentScreen != ScreenType.Main)
		{
			return;
		}

		BlueCoinPopupActive = false;
		RedCoinPopupActive = false;
		OrangeCoinPopupActive = false;
		SilverCoinPopupActive = false;
		TealCoinPopupActive = false;
		BonusXPPopupActive = false;
		GameCenterPopupActive = false;

		switch (coin_type)
		{
		case Coin.Type.Blue:
			BlueCoinPopupActive = true;
			break;
		case Coin.Type.Red:
			RedCoinPopupActive = true;
			break;
		case Coin.Type.Orange:
			OrangeCoinPopupActive = true;
			break;
		case Coin.Type.Silver:
		// Giant coins reuse the silver popup.
		case Coin.Type.Giant:
			SilverCoinPopupActive = true;
			break;
		case Coin.Type.Teal:
			TealCoinPopupActive = true;
			break;
		case Coin.Type.XP15:
		case Coin.Type.XP30:
		case Coin.Type.XP50:
		case Coin.Type.XP75:
		case Coin.Type.XP100:
			BonusXPPopupActive = true;
			break;
		case Coin.Type.GameCenter:
			GameCenterPopupActive = true;
			break;
		}
	}

	/// <summary>
	/// Applies the bonus related to a streak of coins being collected.
	/// </summary>
	/// <param name="count">
	/// A <see cref="System.Int32"/>
	/// </param>
	private void apply_coin_bonus(int count)
	{
		// The streak length indexes a_bonus_increments, so it is clamped to 0..6. A streak of 5
		// coins adds 65 points, and any streak of 6 or more coins adds 81.
		count = Mathf.Clamp(count, 0, a_bonus_increments.Length - 1);

		m_bonus_count += a_bonus_increments[count];

		// Silver coins spawn periodically if the player is on a coin frenzy.
		if (count > 3)
		{
			State.s_spawner_script.convert_random_coin_to_specific_special(Coin.Type.Silver, true, Spawner.SpecialCoinSpawnType.Normal);
		}

		// A special drop fires once the accumulated streak points reach the requirement minus the
		// drop-frequency upgrade modifier. For example, with a requirement of 90 and a modifier of
		// 10, it fires at 80 points. The points then restart from zero, and any surplus is dropped
		// rather than carried over.
		if (m_bonus_count >= m_bonus_count_requirement - State.BONUS_SPECIAL_DROP_FREQUENCY_MODIFIER[State.s_drop_frequency_bonus_index])
		{
			m_bonus_count = 0;
			determine_bonus_type();
		}

	}

	public void determine_bonus_type()
	{
		// There has to be trinkets to spawn.
		bool trinket_spawn_available = State.s_collections_manager_script.a_obj_trinkets_in_play_area.Count < MAX_TRINKETS_IN_PLAY;

		// There has to be specials to spawn.
		int specials_in_play_area = 0;
		int red_coin_count = 0;

		// This counts only the special_coins, which also include Silver.
		foreach (GameObject special_coin in State.s_spawner_script.get_special_coins_in_game())
		{
			Coin special_coin_script = special_coin.GetComponent<Coin>();

			if (!special_coin_script.is_coin_type(Coin.Type.Silver))
			{
				specials_in_play_area += 1;
			}

			if (special_coin_script.is_coin_type(Coin.Type.Red))
			{
				red_coin_count += 1;
			}
		}

		bool special_spawn_available = specials_in_play_area < MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY;

		// The counter cycles 0, 1, 2 and is persisted between sessions. It defaults to
		// TRINKET_DROP_FREQUENCY - 1 (2), so a player's very first bonus falls into the trinket
		// slot.
		int bonus_counter = PlayerPrefs.GetInt("special_drop_counter", TRINKET_DROP_FREQUENCY - 1); // Offset the drop with value

		// If chance, spawn a special, if it is not silver and not time to spawn a trinket, the first time they collect 60 coins spawn a red special.
		if (special_spawn_available && bonus_counter != TRINKET_DROP_FREQUENCY - 1)
		{
			// If the numbber of gold coins is high, spawn a red coin if there aren't any red coins spawning in.
			int coin_count = State.s_spawner_script.get_total_coins();
			int coin_spawn_threshold = 0;

			if (Platforms.platform == Platform.IPad)
			{
				coin_spawn_threshold = 70;
			}
			else
			{
				coin_spawn_threshold = 60;
			}

			// A red coin is forced only when the field holds more coins than the threshold (70 on
			// iPad, 60 elsewhere) and no red coin is already present. Otherwise the special type
			// is random.
			if (coin_count > coin_spawn_threshold && red_coin_count <= 0)
			{
				State.s_spawner_script.convert_random_coin_to_specific_special(Coin.Type.Red, true, Spawner.SpecialCoinSpawnType.Normal);
			}
			else
			{
				State.s_spawner_script.convert_random_coin_to_random_special(Spawner.SpecialCoinSpawnType.Normal);
			}

			bonus_counter += 1;
		}
		// If not chance, spawn a trinket, unless not chance, spawn a silver coin (which counts as the missing special spawn case.
		else if (trinket_spawn_available && bonus_counter == TRINKET_DROP_FREQUENCY - 1)
		{
			State.s_collections_manager_script.spawn_random_prize(CollectionsManager.PrizeSpawnType.Normal);
			bonus_counter += 1;
		}
		else
		{
			State.s_spawner_script.convert_random_coin_to_specific_special(Coin.Type.Silver, true, Spawner.SpecialCoinSpawnType.Normal);
			bonus_counter += 1;
		}

		// Every branch advances the counter by one, and the modulo wraps it back into 0..2. For
		// example, 2 + 1 = 3 becomes 0, so every third bonus is a trinket attempt.
		bonus_counter = bonus_counter % TRINKET_DROP_FREQUENCY;

		PlayerPrefs.SetInt("special_drop_counter", bonus_counter);  // Save off bonus counter
	}

	/// <summary>
	/// Adds xp and player collect sounds; informs listeners that a coin was processed in a game-over scenario.
	/// </summary>
	/// <param name="coin_script">Coin script that could save the day.</param>
	public void process_saved_coin_from_gutter(Coin coin_script)
	{
		process_coin_collected(coin_script, true);
	}

	/// <summary>
	/// Adds coin value, xp, and player collect sounds.
	/// </summary>
	/// <param name="coin_script">
	/// A <see cref="Coin"/>
	/// </param>
	private void process_coin_collected(Coin coin_script, bool saved_from_gutter = false)
	{
		if (coin_script == null)
		{
			return;
		}

		Coin.Type coin_type = coin_script.CoinType;
		int coin_value = BASE_COIN_VALUE;
		int xp_value = 0;

		// Every non-gold coin gets a base special XP plus the global XP bonus. XP coins take the
		// base uncapped, while all other specials pass through the XP cap.
		if (coin_type != Coin.Type.Gold)
		{
			if (coin_script.CoinType == Coin.Type.Silver)
			{
				xp_value += m_progression.apply_xp_cap(Progression.silver_coin_xp);
			}
			else if (coin_script.IsCategoryXpCoin)
			{
				xp_value += Progression.special_non_silver_coin_xp;
			}
			else
			{
				xp_value += m_progression.apply_xp_cap(Progression.special_non_silver_coin_xp);
			}

			if (State.get_xp_bonus() > 0)
			{
				// The +1 matches the prize path, since the global bonus starts at 0.
				xp_value += m_progression.apply_xp_cap(State.get_xp_bonus() + 1);
			}
		}

		switch (coin_type)
		{
			case Coin.Type.Gold:
			xp_value += m_progression.apply_xp_cap(Progression.basic_coin_xp);
				break;

			case Coin.Type.Blue:
				coin_value += State.BONUS_BLUE_COIN_VALUE_INCREASE[State.s_special_coin_value_bonus_index];
				State.s_spawner_script.coin_shower();
				display_special_message(coin_type);
				break;

			case Coin.Type.Red:
				coin_value += State.BONUS_RED_COIN_VALUE_INCREASE[State.s_special_coin_value_bonus_index];
				m_s_game.drop_giant_coin();
				display_special_message(coin_type);
				break;

			case Coin.Type.Teal:
				coin_value += State.BONUS_LIGHTBLUE_COIN_VALUE_INCREASE[State.s_special_coin_value_bonus_index]; ;
				GameObject coin_wall_gameobject = GameObject.Find(CoinWall.COIN_WALL_ID);

				if (coin_wall_gameobject != null)
				{
					CoinWall coin_wall_script = coin_wall_gameobject.GetComponent<CoinWall>();
					if (coin_wall_script != null)
					{
						coin_wall_script.activate();
					}
				}

				display_special_message(coin_type);

				break;

			case Coin.Type.Silver:
				// Silver gets one coin more than its bonus-table entry, on top of the base value
				// of 1.
				coin_value += State.BONUS_SILVER_COIN_VALUE_INCREASE[State.s_special_coin_value_bonus_index] + 1;
				State.s_sound_script.play_sfx(Sound.SoundFX.Sell);

				display_special_message(coin_type);

				break;

			case Coin.Type.Orange:
				coin_value += State.BONUS_GC_COIN_VALUE_INCREASE[State.s_special_coin_value_bonus_index];
				State.s_spawner_script.apply_gift_coin_effect();
				display_special_message(coin_type);
				
				break;

			case Coin.Type.GameCenter:
				// GameCenter coins use the same bonus table as orange coins plus two extra coins.
				coin_value += State.BONUS_GC_COIN_VALUE_INCREASE[State.s_special_coin_value_bonus_index] + 2;
				game_center_object_recieved();
				display_special_message(coin_type);

				break;
		case Coin.Type.XP15:
			coin_value += State.BONUS_XP_COIN_VALUE_INCREASE[State.s_special_coin_value_bonus_index];
			State.s_sound_script.play_sfx(Sound.SoundFX.Sell);
			display_special_message(coin_type);
			xp_value += 15;
			// On Android and Amazon, XP15, XP30 and XP50 coins pay one extra coin. XP75 and XP100
			// never do.
			if (Platforms.platform == Platform.Android || Platforms.platform == Platform.Amazon)
			{
				coin_value += 1;
			}
			break;
		case Coin.Type.XP30:
			coin_value += State.BONUS_XP_COIN_VALUE_INCREASE[State.s_special_coin_value_bonus_index];
			State.s_sound_script.play_sfx(Sound.SoundFX.Sell);
			display_special_message(coin_type);
			xp_value += 30;
			if (Platforms.platform == Platform.Android || Platforms.platform == Platform.Amazon)
			{
				coin_value += 1;
			}
			break;
		case Coin.Type.XP50:
			coin_value += State.BONUS_XP_COIN_VALUE_INCREASE[State.s_special_coin_value_bonus_index];
			State.s_sound_script.play_sfx(Sound.SoundFX.Sell);
			display_special_message(coin_type);
			xp_value += 50;
			if (Platforms.platform == Platform.Android || Platforms.platform == Platform.Amazon)
			{
				coin_value += 1;
			}
			break;
		case Coin.Type.XP75:
			coin_value += State.BONUS_XP_COIN_VALUE_INCREASE[State.s_special_coin_value_bonus_index];
			State.s_sound_script.play_sfx(Sound.SoundFX.Sell);
			display_special_message(coin_type);
			xp_value += 75;
			break;
		case Coin.Type.XP100:
			coin_value += State.BONUS_XP_COIN_VALUE_INCREASE[State.s_special_coin_value_bonus_index];
			State.s_sound_script.play_sfx(Sound.SoundFX.Sell);
			display_special_message(coin_type);
			xp_value += 100;
			break;
			
		case Coin.Type.Giant:
			coin_value += State.BONUS_GIANT_COIN_VALUE_INCREASE[State.s_special_coin_value_bonus_index];
			// Giant coins pay 4 extra on Android and iPad and 7 on Amazon. Any other platform gets
			// only the table value and a warning.
			if (Platforms.platform == Platform.Android || Platforms.platform == Platform.IPad)
			{
				coin_value += 4;
			}
			else if (Platforms.platform == Platform.Amazon)
			{
				coin_value += 7;
			}
			else
			{
				Debug.LogWarning("Could not find platform.", this);
			}
			
			State.s_sound_script.play_sfx(Sound.SoundFX.Sell);
			display_special_message(coin_type);

			if (UnityHelper.get_random_chance_from_percentage(State.CHANCE_TO_SPAWN_PRIZE_WHEN_COLLECTING_GIANT_COIN[State.s_giant_coin_prize_bonus_index]))
			{
				GameObject prize = State.s_collections_manager_script.spawn_random_prize(CollectionsManager.PrizeSpawnType.GiantCoinPrizeLineBonus);
				attach_special_fx_to_parent(prize, m_fx_for_giant_coin_bonus_coins);
			}

			// The spawner fills this list with the specials the giant coin awarded, and each one
			// gets the bonus effect attached. If there is no spawner, the list stays empty.
			List<GameObject> special_coins_collected_by_the_giant_coin = new List<GameObject>();
			if (State.s_spawner_script)
			{
				State.s_spawner_script.bonus_special_coins_from_giant_coin (special_coins_collected_by_the_giant_coin);
			}
			
			foreach (GameObject special_coin_collected_by_the_giant_coin in special_coins_collected_by_the_giant_coin)
			{
				attach_special_fx_to_parent(special_coin_collected_by_the_giant_coin, m_fx_for_giant_coin_bonus_coins);
			}
			
			break;
		}
		
		if (coin_value > 0)
		{
			
			// The leaderboard receives the coin value of each collected coin, not the running
			// total.
			Leaderboards.Instance.post_score(coin_value, SocialScreen.BOARD_ID_LEADERBOARD);
			add_coin_to_player(coin_value, true);
			pop_up_coin_income(coin_value);
		}
		
		if (xp_value > 0)
		{
			m_progression.Add_XP(xp_value, false);
		}
		
		State.s_sound_script.play_random_coin_drop_sound();

		// The coin is removed before listeners hear about it, so handlers see it already gone from
		// the spawner.
		State.s_spawner_script.remove_coin(coin_script.gameObject);

		// Streaks only build on the main screen. Coins collected on other screens still pay coins
		// and XP but never count toward a special drop.
		if (Menus.CurrentScreen == ScreenType.Main)
		{
			coin_drop_bonus(coin_type);
		}

		if (s_on_coin_collected_event != null)
		{
			s_on_coin_collected_event(coin_type, coin_value, xp_value, saved_from_gutter);
		}
	}

	/// <summary>
	/// Attaches a fx (prefab) as a child to the parent.
	/// </summary>
	/// <param name="parent">
	/// A <see cref="GameObject"/> The parent for the fx.
	/// </param>
	/// <param name="prefab">
	/// A <see cref="GameObject"/> The prefab to instatiate for the fx. A reference.
	/// </param>
	private void attach_special_fx_to_parent(GameObject parent, GameObject prefab)
	{
		// With no effect prefab assigned, or no object to attach to, no effect is shown.
		if (prefab == null || parent == null)
		{
			return;
		}
		
		GameObject new_prefab = Instantiate(prefab) as GameObject; // Make an instantiated copy of the prefab reference.
		Transform new_prefab_transform = new_prefab.transform; // Get its transform.
		new_prefab_transform.parent = parent.transform; // Set its parent.
		// The effect is reset to the parent's origin and orientation, so it follows the object it
		// decorates.
		new_prefab_transform.localPosition = Vector3.zero; // Zero out any offsets that may have come from the prefab.
		new_prefab_transform.localRotation = Quaternion.identity; // Zero out any rotations that may have come from the prefab.
	}

	#region Game Center

	/// <summary>
	/// Tracks the game center coins collected when awarding player a game center object (currency).
	/// </summary>
	private void game_center_object_recieved()
	{
		StartCoroutine(game_center_object_recieved_coroutine());
	}

	/// <summary>
	/// Ncreases the number of objects sent to game center awarding player additional currency.
	/// </summary>
	private IEnumerator game_center_object_recieved_coroutine()
	{
		// The count is saved on every coin, although it is loaded back only on iPad.
		m_gamecenter_objects_collected++;
		PlayerPrefs.SetInt("gc_obj_collected", m_gamecenter_objects_collected);

		GC_OBJS_BACK.SetActive(true);
		TEXT_GC_OBJS.text = m_gamecenter_objects_collected.ToString() + " GC Coins Collected";
		State.s_sound_script.play_random_coin_drop_sound();

		// We send our progress here and each time coins are collected.
		State.s_game_center_script.updateCoinAchievements(m_gamecenter_objects_collected, false);

		//Figure out if we got an achievement and store it for now.
		bool gc_achievement_achieved = GC_coin_achievement_reached();

		// The counter starts at 6 and the loop ends once it reaches 2. That is four passes of 0.4
		// seconds, about 1.6 seconds, before the banner closes, or about 3 seconds more when an
		// achievement is also shown.
		m_gc_obj_message_count = 6;

		if (m_gc_obj_message_count <= 6)
		{
			while (m_gc_obj_message_count > 1)
			{
				GC_OBJS_BACK.renderer.material.renderQueue = 10000;
				RENDERER_GC_OBJS_TEXT.material.color = Color.black;
				RENDERER_GC_OBJS_TEXT.material.renderQueue = 10001;

				m_gc_obj_message_count--;

				yield return new WaitForSeconds(0.4f);

				if (m_gc_obj_message_count <= 2)
				{
					if (gc_achievement_achieved)
					{
						State.s_sound_script.play_sfx(Sound.SoundFX.PrizeReceived);
						TEXT_GC_OBJS.text = "Achievement Unlocked!";

						yield return new WaitForSeconds(2f);

						// Reaching a milestone grants 10 coins through the purchase path, after a
						// 2-second pause that lets the banner read first.
						State.s_iap_script.apply_purchase("+10 Coins!", 10, InAppPurchasing.ProductType.Coins);

						yield return new WaitForSeconds(1.0f);
					}

					m_gc_obj_message_count = 0;
					GC_OBJS_BACK.SetActive(false);
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// Determines whether a gc-coin achievement reached.
	/// </summary>
	/// <returns>
	/// <c>true</c> if an achievement is reached for GameCenterCoins; otherwise, <c>false</c>.
	/// </returns>
	private bool GC_coin_achievement_reached()
	{
		// These are exact matches. Because the count rises by one per coin, each milestone
		// triggers only once.
		return (
			m_gamecenter_objects_collected == 5 ||
			m_gamecenter_objects_collected == 10 ||
			m_gamecenter_objects_collected == 50 ||
			m_gamecenter_objects_collected == 100 ||
			m_gamecenter_objects_collected == 200 ||
			m_gamecenter_objects_collected == 300 ||
			m_gamecenter_objects_collected == 400 ||
			m_gamecenter_objects_collected == 500
		);
	}
	#endregion

	/// <summary>
	/// Pan player shows a message saying a prize was collected.
	/// </summary>
	private void prize_message_start()
	{
		if (Menus.CurrentScreen != ScreenType.Main)
		{
			return;
		}

		PrizePopupActive = true;
	}

	/// <summary>
	/// Event handler called every frame for unity.
	/// </summary>
	private void Update()
	{
		// A streak ends once more than MAX_DELAY_BETWEEN_COINS (1 second) passes without a
		// collected coin. Only then are its points applied and the count reset.
		if (m_coin_bonus_count > 0 && Time.time - m_time_of_last_coin > MAX_DELAY_BETWEEN_COINS)
		{
			apply_coin_bonus(m_coin_bonus_count);
			m_coin_bonus_count = 0;
		}
	}

	#endregion

	#region cheat code
	/// <summary>
	/// This forces the balance to 1 and saves it at once, bypassing the coin-updated event.
	/// </summary>
	public void FORCE_1_COIN_CHEAT()
	{
		State.PlayerCoins = 1;
		PlayerPrefs.SetInt("total_coins", State.PlayerCoins);
	}
	#endregion

	#region ValneRo

	/// <summary>
	/// Applies a reward given by ValneRo.
	/// </summary>
	/// <param name="request_id">Request identifier.</param>
	/// <param name="reward">Reward.</param>
	public void handle_valnero_reward(int request_id, Reward reward)
	{
		if (reward == null)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogWarning("Reward is null.", this);
			}

			return;
		}

		// Only the two known reward names do anything. Any other name is ignored.
		switch (reward.name)
		{
			case VALNERO_REWARD_COINS:
			// Rewarded coins are saved immediately rather than through the deferred write.
			add_coin_to_player(reward.quantity, true);
			break;
			case VALNERO_REWARD_DOZER_DOLLARS:
			State.add_dozer_dollars(reward.quantity, State.DozerDollarEarnType.ValneRo, "Valnero");
			break;
			default:
			break;
		}
	}
	#endregion

	#region Offline Coin Regen

	#region variables
	private static int s_offline_coins_regenerated = 0; // Number of coins received back.
	private static int s_coins_before_offline_regen = 0; // The number of coins the player has before this thing does its thing.
	#endregion

	#region getters

	/// <summary>
	/// Getter for offline_coins_regenerated.
	/// </summary>
	public static int get_offline_coins_regenerated()
	{
		return s_offline_coins_regenerated;
	}

	/// <summary>
	/// Getter for is_offline_regen_blocked_by_limit.
	/// </summary>
	public static bool is_offline_regen_blocked_by_limit()
	{
		// This compares against the balance captured by the last offline_coin_regen call, not the
		// current balance.
		return s_coins_before_offline_regen >= State.get_regen_limit();
	}

	/// <summary>
	/// Getter for did_player_get_offline_regen_coins.
	/// </summary>
	public static bool did_player_get_offline_regen_coins()
	{
		return s_offline_coins_regenerated > 0;
	}
	#endregion

	/// <summary>
	/// Regens coins if player is offline.
	/// </summary>
	public static void offline_coin_regen()
	{
		int regen_limit = State.get_regen_limit();
		// These statics are reset on every call, and the welcome screen and limit checks read them
		// afterwards. They describe only the most recent regen pass.
		s_coins_before_offline_regen = State.PlayerCoins; // Save off the number of available coins before this regen bonus.
		s_offline_coins_regenerated = 0;

		// Creates a cap so the player doesn't get above the max regen threshold via offline coins bonus.
		if (s_coins_before_offline_regen >= regen_limit)
		{
			// s_offline_coins_regenerated is already 0 on this path, so
			// did_player_get_offline_regen_coins reports false. The regen event is also not raised
			// here.
			return; // The player has a number of coins above the regen limit, so leave before doing anything with regen coins.
		}

		// If there are no coins, calculate the amount of coins, based off the prefs, time, and flat out play time (to not punish the newer models).
		System.DateTime logoff_time = TimeUtility.get_date_from_key("logoff_time", System.DateTime.Now);

		float minutes_since_last_logoff = (float)System.DateTime.Now.Subtract(logoff_time).TotalMinutes;
		// Offline coins are the whole minutes away divided by the minutes-per-coin rate,
		// truncated. For example, 90 minutes at 5 minutes per coin gives 18 coins. A logoff time
		// in the future gives a negative span, which Max clamps to 0.
		s_offline_coins_regenerated = (int)Mathf.Max(((minutes_since_last_logoff / State.get_bonus_offline_minutes_per_coin()) * 1), 0); // Give the player coins based on how long he has been offline.

		// If there are an above 0 number of coins to add back, prep for adding all the coins together at once.
		if (s_offline_coins_regenerated > 0)
		{
			// Don't let the player have more coins after getting an offline bonus than the defined regen limit.
			if ((s_coins_before_offline_regen + s_offline_coins_regenerated) > regen_limit)
			{
				// The payout is trimmed so the total lands exactly on the limit. For example, with
				// a limit of 40, a balance of 30 and 18 regenerated coins, only 10 are paid.
				s_offline_coins_regenerated = regen_limit - s_coins_before_offline_regen; // Doing it this way makes the regen bonus sum equal to the total regen limit.
			}

			// This relies on init having already set State.s_pan_player_script, because the method
			// is static.
			State.s_pan_player_script.add_coin_to_player(s_offline_coins_regenerated, true); // Add the number of coins with immediate commiting to the prefs.
		}

		if (s_on_offline_coin_regen_event != null)
		{
			s_on_offline_coin_regen_event(s_offline_coins_regenerated);
		}
	}
	#endregion

	#region cheat code

	/// <summary>
	/// Cheat simulates the player collecting and having everything that they have on the gameplay field at the moment.
	/// </summary>
	public void collect_all_gameplay_objects_on_field_debug()
	{
		if (!Debug.isDebugBuild)
		{
			return;
		}

		List<GameObject> game_play_objects_on_field;
		game_play_objects_on_field = get_all_coins();
		game_play_objects_on_field.AddRange(get_all_prizes());
		game_play_objects_on_field.AddRange(get_all_puzzles());

		StartCoroutine(delayed_collision_debug_coroutine(game_play_objects_on_field, OnTriggerEnter));
	}

	/// <summary>
	/// Cheat simulates the player collecting and having all the pieces of the puzzle.
	/// </summary>
	public void collect_puzzle_on_field_debug()
	{
		if (!Debug.isDebugBuild)
		{
			return;
		}

		StartCoroutine(delayed_collision_debug_coroutine(get_all_puzzles(), OnTriggerEnter));
	}

	/// <summary>
	/// Coroutine called by collect_all_gameplay_objects_on_field_debug/collect_puzzle_on_field_debug to delay how fast the collect occurs.
	/// </summary>
	public static IEnumerator delayed_collision_debug_coroutine(List<GameObject> game_play_objects_on_field, Action<Collider> on_trigger_enter)
	{
		// Outside debug builds this does nothing, even when it is called directly.
		if (!Debug.isDebugBuild)
		{
			yield break;
		}

		int loop_counter;
		for (loop_counter = 0; loop_counter < game_play_objects_on_field.Count; loop_counter++)
		{
			// Objects destroyed by an earlier collect in the same run are skipped because of these
			// null checks.
			if (game_play_objects_on_field[loop_counter] != null && game_play_objects_on_field[loop_counter].collider != null)
			{
				on_trigger_enter(game_play_objects_on_field[loop_counter].collider);

				//Limit the wait to every 5 coins
				if (loop_counter % 5 == 0)
				{
					yield return new WaitForEndOfFrame();
				}
			}
		}
	}

	/// <summary>
	/// Getter for the present coins on the field.
	/// </summary>
	public static List<GameObject> get_all_coins()
	{
		List<GameObject> list_coins_on_field = new List<GameObject>();
		Coin[] coin_scripts = FindObjectsOfType(typeof(Coin)) as Coin[];
		int loop_counter;

		//Get all coins script and validate before getting its game object and appending to list
		for (loop_counter = 0; loop_counter < coin_scripts.Length; loop_counter++)
		{
			if (coin_scripts[loop_counter] != null && coin_scripts[loop_counter].gameObject != null)
			{
				list_coins_on_field.Add(coin_scripts[loop_counter].gameObject);
			}
		}

		return list_coins_on_field;
	}

	/// <summary>
	/// Getter for the present prizes on the field.
	/// </summary>
	public static List<GameObject> get_all_prizes()
	{
		List<GameObject> list_prizes_on_field = new List<GameObject>();
		GameObject[] game_objects = GameObject.FindGameObjectsWithTag("Trinket");
		int loop_counter;

		//just add the game_objects agregate
		for (loop_counter = 0; loop_counter < game_objects.Length; loop_counter++)
		{
			if (game_objects[loop_counter] != null)
			{
				list_prizes_on_field.Add(game_objects[loop_counter]);
			}
		}

		return list_prizes_on_field;
	}

	/// <summary>
	/// Getter for the present puzzles on the field.
	/// </summary>
	public static List<GameObject> get_all_puzzles()
	{
		List<GameObject> list_puzzles_on_field = new List<GameObject>();
		GameObject[] game_objects = GameObject.FindGameObjectsWithTag("Puzzle");
		int loop_counter;

		//just add the game_objects agregate
		for (loop_counter = 0; loop_counter < game_objects.Length; loop_counter++)
		{
			if (game_objects[loop_counter] != null)
			{
				list_puzzles_on_field.Add(game_objects[loop_counter]);
			}
		}

		return list_puzzles_on_field;
	}
	#endregion
}
