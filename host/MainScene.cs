// The start's "Main" scene: every object of the game's main scene that the code reaches, wired as the inspector would.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
	/// <summary>
	/// Builds the game's main scene from the project's own classes. The values set here are the scene's data (what a
	/// scene file holds: names, keys, prefabs, lists, tuning numbers of the inspector); every rule stays in the code.
	/// References left unset get the engine's placeholders.
	/// </summary>
	public static class MainScene
	{
		// The collections' prize lines, in CollectionsManager.PrizeLineIndex order: the player-pref key each line's
		// tier is kept under (State reads them), the line's name and its four prizes.
		static readonly string[][] PRIZE_LINES =
		{
			new[] { "bears_cbonus", "Bears", "Bear", "Brown Bear", "Panda Bear", "Polar Bear", "Pink Bear" },
			new[] { "dice_cbonus", "Dice", "Die", "Red Die", "Blue Die", "Green Die", "Gold Die" },
			new[] { "gems_cbonus", "Gems", "Gem", "Ruby", "Sapphire", "Emerald", "Diamond" },
			new[] { "hearts_cbonus", "Hearts", "Heart", "Red Heart", "Pink Heart", "Purple Heart", "Gold Heart" },
			new[] { "whistles_cbonus", "Whistles", "Whistle", "Red Whistle", "Blue Whistle", "Green Whistle", "Gold Whistle" },
			new[] { "yoyos_cbonus", "Yoyos", "Yoyo", "Red Yoyo", "Blue Yoyo", "Green Yoyo", "Gold Yoyo" },
			new[] { "umbrellas_cbonus", "Umbrellas", "Umbrella", "Red Umbrella", "Blue Umbrella", "Green Umbrella", "Gold Umbrella" },
			new[] { "sunglasses_cbonus", "Sunglasses", "Pair of Sunglasses", "Red Sunglasses", "Blue Sunglasses", "Green Sunglasses", "Gold Sunglasses" },
			new[] { "fish_cbonus", "Fish", "Fish", "Goldfish", "Clownfish", "Angelfish", "Pufferfish" },
			new[] { "puppies_cbonus", "Puppies", "Puppy", "Beagle", "Poodle", "Dalmatian", "Terrier" },
			new[] { "cars_cbonus", "Cars", "Car", "Red Car", "Blue Car", "Green Car", "Gold Car" },
		};

		// What each line's bonus does (the prize screen's text).
		static readonly string[] PRIZE_LINE_BONUS =
		{
			"Faster coin regeneration", "Longer coin walls", "More coins from special coins", "More special coin drops",
			"Saves coins from the sides", "Higher coin regeneration limit", "Bigger coin showers", "More XP from prizes",
			"Prizes from giant coins", "More silver coins", "Extra coins after a shake",
		};

		const int PRIZE_SELL_VALUE = 10;

		/// <summary>
		/// Builds the scene in one pass, and the order of steps matters wherever a step needs
		/// objects made by an earlier one. Prefabs come first because the machine, spawner, screens
		/// and puzzles point at them. The interface is built after the screens and before the
		/// hardware buttons and debug menu are wired to its parts. Main is wired last because it
		/// holds a reference to nearly every system.
		/// </summary>
		public static void Build()
		{
			// ---- Camera (the Spawner shakes the transform it sits on: the camera), input
			GameObject main_camera = Root("Main Camera", new Vector3(0f, 4.5f, 3.5f));
			// The MainCamera tag is what Unity's Camera.main lookup searches for, so code that
			// reaches the camera that way finds this object.
			main_camera.tag = "MainCamera";
			// The 180 degree turn about y makes the camera face negative z, toward the pan and
			// coin walls near z -3. The 55 degree pitch tilts it down onto the machine from its
			// place at height 4.5.
			main_camera.transform.rotation = Quaternion.Euler(55f, 180f, 0f);
			Add<Camera>(main_camera);

			GameObject input = Root("Input");
			Add<InputManager>(input);
			// Kept in a local because its social-screen and bonus-dialog fields can only be filled
			// after BuildInterface has created those objects, near the end of Build.
			HardwareButtonInputManager hardware_buttons = Add<HardwareButtonInputManager>(input);

			// ---- The session (pause, resume and quit events), the SDK and the services that keep themselves
			Add<SessionManager>(Root("SessionManager"));
			Add<RenleRiaStarter>(Root("RenleRia"));
			GameObject network = Root("NetworkStateManager");
			Add<NetworkStateManager>(network);
			GameObject metrics = Root("Metrics");
			// Kept so Main's m_metrics can point at it at the end of Build. Metrics and the other
			// components added after it all share this one GameObject.
			Metrics metrics_script = Add<Metrics>(metrics);
			Add<MetricsManager>(metrics);
			Add<Kontagent>(metrics);
			Add<FlurryData>(metrics);
			Add<URLData>(Root("URLData"));
			Add<SystemInfoHelper>(Root("SystemInfoHelper"));

			// ---- Prefabs the code instantiates
			Prefabs prefabs = BuildPrefabs();

			// ---- The machine
			Machine machine = BuildMachine(prefabs);

			// ---- The spawner (on the camera: its shakes move the camera)
			Spawner spawner = Add<Spawner>(main_camera);
			// All three gold coin variants come from BuildPrefabs. sGame receives the same gold
			// and boxed gold prefab objects, so a change to either prefab affects both systems.
			Set(spawner, "PREFAB_GOLD_COIN", prefabs.gold_coin);
			Set(spawner, "PREFAB_GOLD_COIN_W_BOX", prefabs.gold_coin_w_box);
			Set(spawner, "PREFAB_SPARKLING_GOLD_COIN_W_BOX", prefabs.sparkling_gold_coin_w_box);
			// A public array assigned directly, indexed by Coin.type_to_index. Its slot for Gold
			// holds the same object as PREFAB_GOLD_COIN, because BuildPrefabs reuses that prefab
			// for the slot.
			spawner.PREFAB_SPECIAL_COINS = prefabs.special_coins;
			Set(spawner, "TRANS_GIANT_COIN_SPAWN", machine.giant_coin_spawn.transform);
			Set(spawner, "TRANS_MACHINE", machine.root.transform);
			Set(spawner, "TRANS_COIN_SPAWN", machine.coin_spawn.transform);
			// Four placeholder textures for each shake meter part, named ShakeBar0 to ShakeBar3
			// and ShakeBottom0 to ShakeBottom3 by Textures.
			Set(spawner, "TEXTURE_SHAKE_BAR_LVL", Textures("ShakeBar", 4));
			Set(spawner, "TEXTURE_SHAKE_BOTTOM_LVL", Textures("ShakeBottom", 4));
			Set(spawner, "COLLIDER_FLOOR", machine.floor.GetComponent<BoxCollider>());
			// Spawner's tuning numbers are kept here as scene data; what they control is decided
			// inside Spawner.
			Set(spawner, "m_max_non_flat", 3);
			Set(spawner, "m_flat_multiplier", 1.2f);
			// Only the PlatformFloat's m_default is given, as 1. Any other fields of that value
			// keep whatever defaults the type itself has.
			spawner.SPECIAL_COIN_SCALE_MODIFIER = Value<PlatformFloat>("m_default", 1f);
			// The spawnable special types come in three lists: four base colours, GameCenter in
			// the iPad-only list, and an empty non-iPad-only list.
			Set(spawner, "m_spawnable_base_special_coin_types", List(Coin.Type.Blue, Coin.Type.Red, Coin.Type.Teal, Coin.Type.Orange));
			Set(spawner, "m_spawnable_special_coin_types_ipad_only", List(Coin.Type.GameCenter));
			Set(spawner, "m_spawnable_special_coin_types_non_ipad_only", List<Coin.Type>());
			// One Extra.Prefab entry. It pairs the CoinBox type's name, as Type.ToString gives it
			// (the full type name), with the coin box prefab.
			Set(spawner, "m_extra_prefabs", List(Value<Extra.Prefab>("type_name", typeof(CoinBox).ToString(), "prefab", prefabs.coin_box)));

			// ---- The game's systems
			GameObject main = Root("Main");
			// Main's fields are set at the end of Build, once every system it references exists.
			Main main_script = Add<Main>(main);
			// Started after Main (which loads the state): a fired notification's dozer dollar is paid to a loaded State.
			BuildNotifications(Add<NotificationsManager>(Root("NotificationsManager")));

			// State gets no settings here. Main receives it through m_state at the end of Build.
			State state = Add<State>(Root("State"));

			// The level bonuses and case studies get their child objects in their own builders.
			// Progression has no settings in this scene.
			LevelBonusManager level_bonus_manager = BuildLevelBonuses();
			Progression progression = Add<Progression>(Root("Progression"));
			CaseStudyManager case_studies = BuildCaseStudies();

			GameObject sound = Root("Sound");
			Add<AudioSource>(sound);
			Sound sound_script = Add<Sound>(sound);
			// Reflection gives every non-public instance AudioClip field that GetFields returns
			// for Sound a new empty clip named after its field. A new clip field added to Sound is
			// therefore filled without being listed here. Fields whose type is a subclass of
			// AudioClip are skipped, because the type test is exact.
			foreach (System.Reflection.FieldInfo f in typeof(Sound).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
				if (f.FieldType == typeof(AudioClip)) { AudioClip clip = new AudioClip(); clip.name = f.Name; f.SetValue(sound_script, clip); }

			Add<GameCenterScript>(Root("GameCenter"));

			GameObject advertising = Root("Advertising");
			Add<AdvertisingConfiguration>(advertising);
			AdvertisingManager ad_manager = Add<AdvertisingManager>(advertising);
			// This fetches the AdvertisingConfiguration that was added without being kept, so the
			// two configuration fields below go onto that same component.
			AdvertisingConfiguration ad_config = advertising.GetComponent<AdvertisingConfiguration>();
			// The two field names in the array get identical settings. Value runs once per pass,
			// so each field receives its own object rather than one shared object.
			foreach (string cfg in new[] { "tapjoy_google_config", "tapjoy_amazon_config" })
				Set(ad_config, cfg, Value<TapJoyConfiguration>("enabled", true, "application_id", "tapjoy-app-id", "application_secret_key", "tapjoy-secret-key"));
			AdSystem ad_system = Add<AdSystem>(advertising);
			Set(ad_system, "m_rate_us_dialog_title", "Rate this game");
			Set(ad_system, "m_rate_us_dialog_question", "Enjoying the game? Please take a moment to rate it.");
			// The internal banner cycle time is given only as a PlatformInt default of 20; its
			// unit is whatever AdSystem uses.
			Set(ad_system, "m_internal_banner_cycle_time", Value<PlatformInt>("m_default", 20));
			Add<AdMobScript>(advertising);

			GameObject iap = Root("InAppPurchasing");
			InAppPurchasing iap_script = Add<InAppPurchasing>(iap);
			// The sale popup prefab is shared. InAppPurchasing, Menus and both HUDs' coin count
			// prompts all point at the same prefabs.popup_iap_sale.
			Set(iap_script, "m_iap_sale_popup_window", prefabs.popup_iap_sale);

			DebugMenu debug_menu = Add<DebugMenu>(Root("DebugMenu"));
			// UIMultiPopupList sits on the debug menu's own object. DebugMenu's m_popup_list is
			// pointed at it after the interface has been built.
			Add<UIMultiPopupList>(debug_menu.gameObject);
			GameObject debug_system = Root("DebugSystem");
			debug_system.tag = "DebugSystem";
			Add<DebugSystem>(debug_system);

			GameObject popups = Root("PopupWindows");
			PopupWindowManager popup_manager = Add<PopupWindowManager>(popups);
			// Popups are shown at this point, 3 units above PopupWindows.
			GameObject center = Child(popups, "Center", new Vector3(0f, 3f, 0f));
			// The background blocker starts inactive. Its 20 by 20 box, a hundredth of a unit
			// deep, spans the view behind a popup once it is shown.
			GameObject blocker = Child(popups, "BackgroundBlocker", Vector3.zero, false);
			Renderer(blocker);
			Box(blocker, new Vector3(20f, 20f, 0.01f));
			Set(popup_manager, "m_display_location_center", center.transform);
			Set(popup_manager, "m_background_blocker", blocker);

			// ---- The screens (3D): the menus' transform slides them into view
			Screens screens = BuildScreens(prefabs, machine);

			// ---- The NGUI interface: HUDs, prompts, shops, social, options, bonus items
			Interface ui = BuildInterface(prefabs, machine, screens, case_studies, iap_script, ad_system);

			// These four fields hold objects that exist only after BuildInterface, which is why
			// they are set here and not when the input object was made.
			Set(hardware_buttons, "m_social_screen", ui.social);
			Set(hardware_buttons, "m_bonus_items_popup", ui.bonus_items);
			Set(hardware_buttons, "m_bonus_item_confirmation_dialog", ui.bonus_confirmation);
			Set(hardware_buttons, "m_bonus_item_not_enough_dd_dialog", ui.bonus_not_enough);

			// The popup list and the prize box and coin box bonus items are also set only after
			// the interface has created them.
			Set(debug_menu, "m_popup_list", debug_menu.GetComponent<UIMultiPopupList>());
			Set(debug_menu, "m_prize_box_bonus_item", ui.prize_box);
			Set(debug_menu, "m_coin_box_bonus_item", ui.coin_box);

			// ---- sGame: the coin drops
			GameObject game = Root("Game");
			// sGame gets the same coin-spawn transform and gold prefabs as the Spawner. Its gift
			// coin is the Orange special coin prefab, because BuildPrefabs aliases gift_coin to
			// that slot.
			sGame s_game = Add<sGame>(game);
			Set(s_game, "TRANS_COIN_SPAWNER", machine.coin_spawn.transform);
			Set(s_game, "m_prefab_gold_coin", prefabs.gold_coin);
			Set(s_game, "m_prefab_gold_coin_w_box", prefabs.gold_coin_w_box);
			Set(s_game, "m_prefab_gift_coin", prefabs.gift_coin);
			Set(s_game, "OBJ_FLOOR_BUTTON", machine.floor_button);
			Set(s_game, "OBJ_PLOW", machine.plow);
			// The drop locations, in this order: the field behind the plow, the plow itself, and
			// the floor button. The plow and the floor button are also set on their own fields
			// above.
			Set(s_game, "COIN_DROP_LOCATION_OBJECTS", Arr(machine.drop_area, machine.plow, machine.floor_button));
			Set(s_game, "OBJ_T_TAP_HERE_LARGE", machine.tap_here);
			Set(s_game, "m_coin_drop_limiter", machine.coin_drop_limiter);
			Set(s_game, "TRANS_PIT_COLLIDER_LEFT", machine.pit_left.transform);
			Set(s_game, "TRANS_PIT_COLLIDER_RIGHT", machine.pit_right.transform);
			// The TutorialPopup is fetched from the player's pan, where BuildMachine added it next
			// to Pan_Player.
			Set(s_game, "S_TUTORIAL_POPUP", machine.pan.GetComponent<TutorialPopup>());
			// The two out-of-coins prefabs differ only in whether their Free button starts active.
			// The first one has it active.
			Set(s_game, "m_out_of_coins_dialog", prefabs.popup_out_of_coins);
			Set(s_game, "m_out_of_coins_dialog_no_free_button", prefabs.popup_out_of_coins_no_free);

			// ---- The puzzles
			PuzzleManager puzzle_manager = BuildPuzzles(prefabs, machine, screens);

			// ---- Main, wired to each system it starts
			Set(main_script, "m_state", state);
			Set(main_script, "m_s_game", s_game);
			Set(main_script, "m_level_bonus_manager", level_bonus_manager);
			Set(main_script, "m_progression", progression);
			Set(main_script, "m_pan_player", machine.pan.GetComponent<Pan_Player>());
			Set(main_script, "m_puzzle_manager", puzzle_manager);
			Set(main_script, "m_debug_menu", debug_menu);
			// OriginalMachine is fetched from the machine root, which is where BuildMachine added
			// it.
			Set(main_script, "m_machine", machine.root.GetComponent<OriginalMachine>());
			Set(main_script, "m_case_study_manager", case_studies);
			Set(main_script, "m_menus", screens.menus);
			Set(main_script, "m_metrics", metrics_script);
			Set(main_script, "m_ad_manager", ad_manager);
		}

		// =====================================================================================================
		// Prefabs
		// =====================================================================================================

		class Prefabs
		{
			/// <summary>
			/// Filled once by BuildPrefabs and passed to every builder that needs a prefab.
			/// gift_coin is not a separate object; it refers to an entry of special_coins.
			/// </summary>
			public GameObject gold_coin, gold_coin_w_box, sparkling_gold_coin_w_box, gift_coin;
			public GameObject[] special_coins;
			public GameObject coin_box, prize_sparkle, puzzle_piece_fx, giant_coin_fx;
			/// <summary>
			/// prizes[line][i] holds prize i (0 to 3) of a line, with lines in PRIZE_LINES order.
			/// </summary>
			public GameObject[][] prizes;
			public ParticleSystem prize_box_particles;
			public GameObject popup_out_of_coins, popup_out_of_coins_no_free, popup_iap_sale;
			public GameObject popup_prize_tier_upgrade, popup_puzzle_screen_locked, popup_insufficient_dd;
			public GameObject popup_piece_collected, popup_piece_uncollected, popup_ride_piece_collected;
			public GameObject popup_puzzle_locked, popup_pay_to_unlock;
			public GameObject popup_timer_locked, popup_timer_unlocked, popup_pay_to_spawn;
		}

		// Shake points a coin of each kind gives when it falls off the sides (the prefabs' inspector value).
		static int shake_points_of(Coin.Type type)
		{
			// Gold gives 10, Silver 15 and Giant 60. Every other type falls to the default of 20,
			// so a Blue or Orange coin gets 20. CoinPrefab wraps the result as a PlatformInt's
			// default.
			switch (type)
			{
				case Coin.Type.Gold: return 10;
				case Coin.Type.Silver: return 15;
				case Coin.Type.Giant: return 60;
				default: return 20;
			}
		}

		/// <summary>
		/// Popups that refer to other popups are created after them. The not-enough-dozer-dollars
		/// popup comes first, pay-to-unlock comes before timer-locked, and pay-to-spawn comes
		/// before timer-unlocked.
		/// </summary>
		static Prefabs BuildPrefabs()
		{
			Prefabs p = new Prefabs();
			// Only the boxed variants get a box collider. The boxed and the sparkling boxed gold
			// coins are set up the same way and differ only in their names.
			p.gold_coin = CoinPrefab("Coin_Gold", Coin.Type.Gold, false);
			p.gold_coin_w_box = CoinPrefab("Coin_Gold_Box", Coin.Type.Gold, true);
			p.sparkling_gold_coin_w_box = CoinPrefab("Coin_Gold_Box_Sparkling", Coin.Type.Gold, true);
			// The special coin array is sized to the largest index Coin.type_to_index returns over
			// all enum values, plus one. If the largest index is 7, the array has 8 slots. A slot
			// that no type maps to stays null.
			Array types = Enum.GetValues(typeof(Coin.Type));
			int max_index = 0;
			foreach (Coin.Type t in types) max_index = Math.Max(max_index, Coin.type_to_index(t));
			p.special_coins = new GameObject[max_index + 1];
			foreach (Coin.Type t in types)
			{
				int i = Coin.type_to_index(t);
				// A negative index means the type has no slot. A slot that is already filled keeps
				// its first prefab, so when two types share an index, the prefab made for the
				// first of them in enum order is kept.
				if (i < 0 || p.special_coins[i] != null) continue;
				// The Gold slot reuses p.gold_coin instead of making a second gold coin. Every
				// other slot gets a new prefab named "Coin_" plus the type, such as "Coin_Blue".
				p.special_coins[i] = t == Coin.Type.Gold ? p.gold_coin : CoinPrefab("Coin_" + t, t, false);
			}
			// Runs after the loop, so it overrides the uniform scale of 1 that CoinPrefab gave the
			// Giant coin's prefab. The result is a coin three times wider, with half that increase
			// in depth.
			p.special_coins[Coin.type_to_index(Coin.Type.Giant)].transform.localScale = new Vector3(3f, 3f, 1.5f);
			// The gift coin is the Orange special coin's prefab itself, not a copy.
			p.gift_coin = p.special_coins[Coin.type_to_index(Coin.Type.Orange)];

			// The coin box has a physics body, a 0.4 cube collider, a renderer, and a "Lid" child
			// holding an "Open" clip. Its opening particles live on a child, which CoinBox
			// receives.
			p.coin_box = Prefab("CoinBox");
			Add<Rigidbody>(p.coin_box);
			Box(p.coin_box, new Vector3(0.4f, 0.4f, 0.4f));
			Renderer(p.coin_box);
			CoinBox coin_box = Add<CoinBox>(p.coin_box);
			GameObject lid = Child(p.coin_box, "Lid");
			Animation(lid, "Open");
			Set(coin_box, "m_open_particle_system", Particles(Child(p.coin_box, "OpenParticles")));

			// Of the effect prefabs, the prize sparkle uses the emitter component and the other
			// three use a ParticleSystem. For the prize box, only its ParticleSystem is kept in
			// Prefabs.
			p.prize_sparkle = Prefab("FX_NewPrizeSparkle");
			Emitter(p.prize_sparkle);
			p.puzzle_piece_fx = Prefab("FX_PuzzlePiece");
			Particles(p.puzzle_piece_fx);
			p.giant_coin_fx = Prefab("FX_GiantCoinBonusCoins");
			Particles(p.giant_coin_fx);
			GameObject prize_box_particles = Prefab("FX_PrizeBox");
			p.prize_box_particles = Particles(prize_box_particles);

			// Prizes: each line's four prefabs (tag Trinket), as the collections hold them
			p.prizes = new GameObject[PRIZE_LINES.Length][];
			// Builds one row of four prize prefabs for each entry in PRIZE_LINES, so the rows
			// follow that array's order.
			for (int line = 0; line < PRIZE_LINES.Length; line++)
			{
				p.prizes[line] = new GameObject[4];
				for (int i = 0; i < 4; i++)
				{
					// Columns 0 to 2 of a row hold the pref key, the line name and the singular
					// name, so prize i sits at column 3 + i. For the Bears row, i = 1 gives "Panda
					// Bear".
					string prize_name = PRIZE_LINES[line][3 + i];
					// Spaces are removed from the prefab name, so "Panda Bear" becomes
					// "PandaBear". The GameplayItem's m_name keeps the spaced name.
					GameObject prize = Prefab(prize_name.Replace(" ", string.Empty));
					prize.tag = CollectionsManager.PRIZE_GAMEOBJECT_TAG;
					Rigidbody rb = Add<Rigidbody>(prize);
					rb.mass = 1f;
					// With mass 1, a drag of 4 damps the prize's motion through the air more than
					// a coin's, since the coins set no drag.
					rb.drag = 4f;
					Box(prize, new Vector3(0.4f, 0.4f, 0.4f));
					Renderer(prize);
					Set(Add<GameplayItem>(prize), "m_name", prize_name);
					Add<DisplayTransformModifiers>(prize);
					Add<IsNew>(prize);
					// This comparison is right only while PRIZE_LINES keeps PrizeLineIndex order.
					// Prizes of the Yoyos and Umbrellas lines get one extra child renderer each.
					if (line == (int)CollectionsManager.PrizeLineIndex.Yoyos) Renderer(Child(prize, "YoYo"));
					if (line == (int)CollectionsManager.PrizeLineIndex.Umbrellas) Renderer(Child(prize, "Umbrella"));
					p.prizes[line][i] = prize;
				}
			}

			// Popup windows (instantiated at the popup manager's center)
			p.popup_insufficient_dd = Popup<PopupWindowBuyDozerDollars>("Popup_NotEnoughDozerDollars", "Yes", "No");
			// Not given any named buttons; OutOfCoinsButtons adds its Close, Buy and Free children
			// instead.
			p.popup_out_of_coins = Popup<PopupWindowOutOfCoins>("Popup_OutOfCoins");
			OutOfCoinsButtons(p.popup_out_of_coins, true);
			p.popup_out_of_coins_no_free = Popup<PopupWindowOutOfCoins>("Popup_OutOfCoinsNoFree");
			OutOfCoinsButtons(p.popup_out_of_coins_no_free, false);
			p.popup_iap_sale = Popup<PopupWindowIAPSale>("Popup_IAPSale", "Yes", "No");
			p.popup_prize_tier_upgrade = Popup<PopupWindowPrizeTierUpgrade>("Popup_PrizeTierUpgrade", "Yes", "No");
			{
				// The tier upgrade window's display area is the "Display" child that Popup already
				// created. AfterUpgrade starts inactive and BeforeUpgrade starts active.
				PopupWindowPrizeTierUpgrade c = p.popup_prize_tier_upgrade.GetComponent<PopupWindowPrizeTierUpgrade>();
				Set(c, "m_display_area_texture", p.popup_prize_tier_upgrade.transform.Find("Display").gameObject);
				Set(c, "m_before_upgrade", Renderer(Child(p.popup_prize_tier_upgrade, "BeforeUpgrade")));
				Set(c, "m_after_upgrade", Renderer(Child(p.popup_prize_tier_upgrade, "AfterUpgrade", Vector3.zero, false)));
				Set(c, "m_popup_window_insufficient_dd", p.popup_insufficient_dd);
			}
			p.popup_puzzle_screen_locked = Popup<PopupWindowWithDismissButton>("Popup_PuzzleScreenLocked", "Ok");
			p.popup_piece_collected = Popup<PopupWindowWithDismissButton>("Popup_PieceCollected", "Ok");
			p.popup_piece_uncollected = Popup<PopupWindowWithDismissButton>("Popup_PieceUncollected", "Ok");
			p.popup_puzzle_locked = Popup<PopupWindowWithDismissButton>("Popup_PuzzleLocked", "Ok");
			p.popup_ride_piece_collected = Popup<PopupWindowRidePieceCollected>("Popup_RidePieceCollected", "Ok");
			{
				PopupWindowRidePieceCollected c = p.popup_ride_piece_collected.GetComponent<PopupWindowRidePieceCollected>();
				GameObject rewards = Child(p.popup_ride_piece_collected, "Rewards");
				Set(c, "m_reward_parent_object", rewards);
				// One icon per ride tier, named Icon0 up to RIDE_PUZZLE_MAX_TIERS minus one. The
				// two material arrays are fixed at four each, whatever that constant's value.
				Renderer[] icons = new Renderer[PuzzleManager.RIDE_PUZZLE_MAX_TIERS];
				for (int i = 0; i < icons.Length; i++) icons[i] = Renderer(Child(rewards, "Icon" + i));
				Set(c, "m_ride_piece_icons", icons);
				Set(c, "m_ride_piece_collected_textures", Materials("RidePieceCollected", 4));
				Set(c, "m_ride_piece_uncollected_textures", Materials("RidePieceUncollected", 4));
			}
			p.popup_pay_to_unlock = Popup<PopupWindowPayToUnlockPuzzle>("Popup_PayToUnlockPuzzle", "Yes", "No");
			{
				PopupWindowPayToUnlockPuzzle c = p.popup_pay_to_unlock.GetComponent<PopupWindowPayToUnlockPuzzle>();
				Set(c, "m_popup_window_insufficient_dd", p.popup_insufficient_dd);
				// The cost text is a child of the popup; its number is filled in by the window
				// component.
				Set(c, "m_cost_textmesh", TextChild(p.popup_pay_to_unlock, "Cost"));
			}
			p.popup_pay_to_spawn = Popup<PopupWindowPayToSpawnPuzzlePiece>("Popup_PayToSpawnPuzzlePiece", "Yes", "No");
			{
				PopupWindowPayToSpawnPuzzlePiece c = p.popup_pay_to_spawn.GetComponent<PopupWindowPayToSpawnPuzzlePiece>();
				Set(c, "m_popup_window_insufficient_dd", p.popup_insufficient_dd);
				Set(c, "m_display_area_texture", p.popup_pay_to_spawn.transform.Find("Display").gameObject);
				Set(c, "m_cost_textmesh", TextChild(p.popup_pay_to_spawn, "Cost"));
			}
			p.popup_timer_locked = Popup<PopupWindowTimerPuzzleLocked>("Popup_TimerPuzzleLocked", "Yes", "No");
			{
				PopupWindowTimerPuzzleLocked c = p.popup_timer_locked.GetComponent<PopupWindowTimerPuzzleLocked>();
				// Points at the pay-to-unlock popup, which is why that popup is built earlier in
				// this method.
				Set(c, "pay_to_unlock_popup", p.popup_pay_to_unlock);
				Set(c, "m_play_now_button", TouchChild(p.popup_timer_locked, "PlayNow"));
			}
			p.popup_timer_unlocked = Popup<PopupWindowTimerPuzzleUnlocked>("Popup_TimerPuzzleUnlocked", "Yes", "No");
			{
				GameObject w = p.popup_timer_unlocked;
				PopupWindowTimerPuzzleUnlocked c = w.GetComponent<PopupWindowTimerPuzzleUnlocked>();
				// The timer-unlocked window has its own PlayNow, OpenPuzzle and Ok touch children
				// beside the Yes and No buttons that Popup made. The Timer child parents the timer
				// text.
				Set(c, "m_play_now_button", TouchChild(w, "PlayNow"));
				Set(c, "m_open_puzzle_button", TouchChild(w, "OpenPuzzle"));
				GameObject timer = Child(w, "Timer");
				Set(c, "m_timer_parent_gameobject", timer);
				Set(c, "m_timer_textmesh", TextChild(timer, "TimerText"));
				GameObject spawn_now = Child(w, "SpawnNow");
				Set(c, "m_spawn_now_button_setup_parent_gameobject", spawn_now);
				Set(c, "m_ok_button", TouchChild(w, "Ok"));
				Set(c, "m_percent_complete_textmesh", TextChild(w, "PercentComplete"));
				Set(c, "m_display_area_texture", w.transform.Find("Display").gameObject);
				// Points at the pay-to-spawn popup, which is built just before this one.
				Set(c, "m_popup_window_pay_to_spawn_puzzle", p.popup_pay_to_spawn);
			}
			// Each popup made here is a template; the comment above the popups says they are
			// instantiated at the popup manager's center.
			return p;
		}

		/// <summary>
		/// Builds one coin prefab with a uniform scale of 1, a mass 1 body, a collider chosen by
		/// box, a renderer and a Coin. The Coin receives its type, its collider, its shake points
		/// and an idle sparkle emitter.
		/// </summary>
		static GameObject CoinPrefab(string name, Coin.Type type, bool box)
		{
			GameObject go = Prefab(name);
			go.transform.localScale = new Vector3(1f, 1f, 1f);
			Rigidbody rb = Add<Rigidbody>(go);
			rb.mass = 1f;
			// Boxed coins get a 0.3 by 0.3 by 0.06 box. Others get a sphere of radius 0.15. The
			// cast makes both branches of the conditional Collider.
			Collider collider = box ? (Collider)Box(go, new Vector3(0.3f, 0.3f, 0.06f)) : Sphere(go, 0.15f);
			// Each coin gets its own new PhysicMaterial, so editing one prefab's material leaves
			// the others unchanged.
			collider.material = new PhysicMaterial();
			Renderer(go);
			Coin coin = Add<Coin>(go);
			Set(coin, "m_coin_type", type);
			Set(coin, "m_collider", collider);
			Set(coin, "m_shake_points", Value<PlatformInt>("m_default", shake_points_of(type)));
			ParticleEmitter emitter = Emitter(Child(go, "Sparkle"));
			// The sparkle emitter starts with emit off, so it shows nothing until Coin's code
			// turns it on.
			emitter.emit = false;
			Set(coin, "m_emitter_fx", emitter);
			return go;
		}

		static Collider Sphere(GameObject go, float radius)
		{
			// Returns the collider typed as Collider, so it matches the cast box branch in
			// CoinPrefab.
			SphereCollider s = go.AddComponent<SphereCollider>();
			s.radius = radius;
			return s;
		}

		static ParticleEmitter Emitter(GameObject go)
		{
			// Adds the component type that EngineType gives for the name
			// "EllipsoidParticleEmitter", with ParticleEmitter passed as the second argument. The
			// result is then cast, and the cast throws if the added component is not a
			// ParticleEmitter.
			return (ParticleEmitter)go.AddComponent(EngineType("EllipsoidParticleEmitter", typeof(ParticleEmitter)));
		}

		static ParticleSystem Particles(GameObject go)
		{
			// Reuses the object's ParticleSystem when GetComponent yields one, so a second call on
			// the same object does not add a second system.
			return go.GetComponent<ParticleSystem>() ?? go.AddComponent<ParticleSystem>();
		}

		static Animation Animation(GameObject go, params string[] clips)
		{
			// The Animation is reused in the same way as in Particles. Each name then gets an
			// empty clip added under that name, so the prize box's "Box" child ends up with
			// "Intro" and "Exit".
			Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
			foreach (string clip_name in clips)
			{
				AnimationClip clip = new AnimationClip();
				clip.name = clip_name;
				animation.AddClip(clip, clip_name);
			}
			return animation;
		}

		static Material[] Materials(string name, int count)
		{
			Material[] materials = new Material[count];
			// Every material uses the "Diffuse" shader and is named with its index, from
			// "RidePieceCollected0" to "RidePieceCollected3".
			for (int i = 0; i < count; i++) { materials[i] = new Material(Shader.Find("Diffuse")); materials[i].name = name + i; }
			return materials;
		}

		/// <summary>A child that takes touches (a collider) and shows (a renderer).</summary>
		static GameObject TouchChild(GameObject parent, string name, Vector3 local_position = default(Vector3), bool active = true)
		{
			// A default local_position of Vector3.zero places the child at its parent's origin.
			// The box is 0.5 by 0.5 by 0.05.
			GameObject go = Child(parent, name, local_position, active);
			Box(go, new Vector3(0.5f, 0.5f, 0.05f));
			Renderer(go);
			return go;
		}

		/// <summary>A popup window prefab: its window component, the transition, the text and the named buttons.</summary>
		static GameObject Popup<T>(string name, params string[] buttons) where T : PopupWindowBase
		{
			// Every popup gets the same skeleton: a window component, a renderer, a transition, a
			// "Text" child, a "Display" child with a DisplayTextureArea, and an "Object" child
			// whose "Model" child RotatingObject turns.
			GameObject go = Prefab(name);
			T window = Add<T>(go);
			Renderer(go);
			TransitionAnimation transition = Add<TransitionAnimation>(go);
			Set(window, "m_transition_animation", transition);
			Set(window, "m_display_text_textmesh", TextChild(go, "Text"));
			GameObject display = Child(go, "Display");
			Renderer(display);
			Add<DisplayTextureArea>(display);
			GameObject shown = Child(go, "Object");
			RotatingObject rotating = Add<RotatingObject>(shown);
			Set(rotating, "m_child_3d_object", Child(shown, "Model"));
			// Buttons named Yes, No and Ok fill the yes, no and dismiss collider fields. Any other
			// name still becomes a touch child, but no field points to it.
			foreach (string button in buttons)
			{
				GameObject b = TouchChild(go, button);
				if (button == "Yes") Set(window, "m_yes_button_collider", b);
				else if (button == "No") Set(window, "m_no_button_collider", b);
				else if (button == "Ok") Set(window, "m_dismiss_window_collider", b);
			}
			return go;
		}

		static void OutOfCoinsButtons(GameObject popup, bool with_free_button)
		{
			PopupWindowOutOfCoins c = popup.GetComponent<PopupWindowOutOfCoins>();
			Set(c, "m_close_button", TouchChild(popup, "Close"));
			Set(c, "m_buy_button", TouchChild(popup, "Buy"));
			// With with_free_button false, the Free child exists but starts inactive. The
			// component still references it in both variants.
			Set(c, "m_free_button", TouchChild(popup, "Free", Vector3.zero, with_free_button));
		}

		// =====================================================================================================
		// The machine
		// =====================================================================================================

		class Machine
		{
			/// <summary>
			/// Filled once by BuildMachine. The scene's other builders read these objects for spawn
			/// points, drop areas, colliders and pans.
			/// </summary>
			public GameObject root, plow, coin_walls, floor, pan, drop_area, floor_button, coin_spawn, giant_coin_spawn;
			public GameObject trinket_spawn, pit_left, pit_right, tap_here, coin_drop_limiter, ride_explosion_target;
			public GameObject bonus_item_spawn;
		}

		static Machine BuildMachine(Prefabs prefabs)
		{
			Machine m = new Machine();
			m.root = Root("Machine");
			// OriginalMachine is added on the root, and Main later fetches it from there.
			Add<OriginalMachine>(m.root);

			// The plow pushes back and forth between z 0.43 and 1.48
			m.plow = Child(m.root, "Plow", new Vector3(0f, 0.2f, 1.0f));
			Rigidbody plow_body = Add<Rigidbody>(m.plow);
			// A kinematic body is moved only by code and is not pushed back by the coins, while
			// still colliding with them.
			plow_body.isKinematic = true;
			Box(m.plow, new Vector3(2.6f, 0.4f, 1.0f));
			Renderer(m.plow);
			// m_speed is 0.55; the motion between its limits is worked out inside Plow.
			Set(Add<Plow>(m.plow), "m_speed", 0.55f);

			// The coin walls rise from the front edge
			m.coin_walls = Child(m.root, "Coin_Walls", new Vector3(0f, 0.2f, -2.5f));
			CoinWall coin_wall = Add<CoinWall>(m.coin_walls);
			GameObject wall_left = Child(m.coin_walls, "Wall_Left", new Vector3(-1.0f, 0f, 0f));
			Box(wall_left, new Vector3(0.6f, 0.4f, 0.1f));
			Renderer(wall_left);
			GameObject wall_right = Child(m.coin_walls, "Wall_Right", new Vector3(1.0f, 0f, 0f));
			Box(wall_right, new Vector3(0.6f, 0.4f, 0.1f));
			Renderer(wall_right);
			Set(coin_wall, "m_coin_wall_left", wall_left);
			Set(coin_wall, "m_coin_wall_right", wall_right);
			// The coin walls' object starts at z -2.5, the same value as m_active_position_z. The
			// inactive value is -2.2.
			Set(coin_wall, "m_active_position_z", Value<PlatformFloat>("m_default", -2.5f));
			Set(coin_wall, "m_inactive_position_z", Value<PlatformFloat>("m_default", -2.2f));

			m.floor = Child(m.root, "MBP_Floor", new Vector3(0f, 0f, -0.5f));
			// The floor's own PhysicMaterial is separate from every coin's. The Spawner reaches
			// this BoxCollider through GetComponent.
			BoxCollider floor_collider = Box(m.floor, new Vector3(2.8f, 0.1f, 4.5f));
			floor_collider.material = new PhysicMaterial();
			Renderer(m.floor);

			// The player's pan at the front edge (its TutorialPopup sits beside it), the side pans (gutters)
			m.pan = Child(m.root, "Pan_Player", new Vector3(0f, -0.5f, -3.0f));
			Box(m.pan, new Vector3(2.8f, 0.5f, 0.5f), true);
			// Added here so sGame can fetch the TutorialPopup from the pan object.
			Add<TutorialPopup>(m.pan);
			Pan_Player pan = Add<Pan_Player>(m.pan);
			GameObject gc_back = Child(m.pan, "GC_Objects_Back", Vector3.zero, false);
			Renderer(gc_back);
			TextMesh gc_text = TextChild(gc_back, "GC_Objects_Text");
			Set(pan, "GC_OBJS_BACK", gc_back);
			// The renderer is taken from the TextMesh's own object, the same object that
			// TEXT_GC_OBJS points to.
			Set(pan, "RENDERER_GC_OBJS_TEXT", gc_text.GetComponent<Renderer>());
			Set(pan, "TEXT_GC_OBJS", gc_text);
			Set(pan, "m_fx_for_giant_coin_bonus_coins", prefabs.giant_coin_fx);

			// The side pans sit at x -1.6 and 1.6. Their boxes are 0.3 wide and 4 long, along the
			// machine's sides.
			GameObject pan_left = Child(m.root, "Pan_Left", new Vector3(-1.6f, -0.5f, -1.0f));
			Box(pan_left, new Vector3(0.3f, 0.5f, 4.0f), true);
			Add<Pan_Carnie>(pan_left);
			GameObject pan_right = Child(m.root, "Pan_Right", new Vector3(1.6f, -0.5f, -1.0f));
			Box(pan_right, new Vector3(0.3f, 0.5f, 4.0f), true);
			Add<Pan_Carnie>(pan_right);

			// Covers the floor's 2.8 by 4.5 footprint, but centred at z 0 where the floor itself
			// sits at z -0.5.
			GameObject landing = Child(m.root, "CoinLandingTrigger", new Vector3(0f, 0.05f, 0f));
			Box(landing, new Vector3(2.8f, 0.1f, 4.5f), true);
			Add<CoinLandingTrigger>(landing);

			// Where a tap drops a coin: the field behind the plow, the plow itself and the floor button
			m.drop_area = Child(m.root, "DropArea", new Vector3(0f, 0.5f, 1.2f));
			Box(m.drop_area, new Vector3(2.6f, 0.1f, 1.2f));
			m.floor_button = Child(m.root, "FloorButton", new Vector3(0f, 0f, 0.3f));
			Box(m.floor_button, new Vector3(2.6f, 0.05f, 0.6f));

			m.coin_spawn = Child(m.root, "CoinSpawn", new Vector3(-0.825f, 0.1f, -1.6f));
			m.giant_coin_spawn = Child(m.root, "GiantCoinSpawn", new Vector3(0f, 1.5f, 1.2f));
			m.trinket_spawn = Child(m.root, "TrinketSpawn", new Vector3(0f, 1.0f, 1.3f));
			m.bonus_item_spawn = Child(m.root, "BonusItemSpawn", new Vector3(0f, 1.2f, 1.0f));
			// The pit colliders at x -1.45 and 1.45 sit just inside the side pans at x -1.6 and
			// 1.6. sGame reads their transforms.
			m.pit_left = Child(m.root, "PitCollider_Left", new Vector3(-1.45f, -0.3f, -1.0f));
			Box(m.pit_left, new Vector3(0.1f, 0.6f, 4.0f));
			m.pit_right = Child(m.root, "PitCollider_Right", new Vector3(1.45f, -0.3f, -1.0f));
			Box(m.pit_right, new Vector3(0.1f, 0.6f, 4.0f));
			// Tap Here starts inactive.
			m.tap_here = Child(m.root, "TapHere", new Vector3(0f, 0.6f, 1.2f), false);
			Renderer(m.tap_here);
			m.ride_explosion_target = Child(m.root, "RidePieceExplosionTarget", new Vector3(0f, 0.5f, -1.0f));

			m.coin_drop_limiter = Child(m.root, "CoinDropLimiter", new Vector3(0f, 1.0f, 1.6f));
			// The limiter's indicator regeneration time is set only as a PlatformFloat default of
			// 1.
			CoinDropLimiter limiter = Add<CoinDropLimiter>(m.coin_drop_limiter);
			Set(limiter, "m_indicator_regeneration_time", Value<PlatformFloat>("m_default", 1.0f));
			// The pan and sGame both point at this one limiter object.
			Set(pan, "m_coin_drop_limiter", m.coin_drop_limiter);
			return m;
		}

		// =====================================================================================================
		// Level bonuses, case studies, notifications
		// =====================================================================================================

		static LevelBonusManager BuildLevelBonuses()
		{
			GameObject root = Root("LevelBonusManager");
			// Each bonus type gets its own child and LevelBonus. The two lists below then reuse
			// those same components.
			LevelBonusManager manager = Add<LevelBonusManager>(root);
			Dictionary<LevelBonus.Type, LevelBonus> bonuses = new Dictionary<LevelBonus.Type, LevelBonus>();
			foreach (LevelBonus.Type type in new[] { LevelBonus.Type.CoinShower, LevelBonus.Type.GiantCoin, LevelBonus.Type.CoinWall,
				LevelBonus.Type.SilverCoins, LevelBonus.Type.RegenLimit, LevelBonus.Type.GiftCoin })
			{
				// Child names follow the enum value, such as "LevelBonus_CoinShower".
				LevelBonus bonus = Add<LevelBonus>(Child(root, "LevelBonus_" + type));
				Set(bonus, "m_bonus_type", type);
				// The sprite name is the lowercased type, so CoinShower gives
				// "level_bonus_coinshower".
				Set(bonus, "m_sprite_name", "level_bonus_" + type.ToString().ToLowerInvariant());
				bonuses[type] = bonus;
			}
			// A: the legacy list (with the regen limit bonus every other turn); B: the current list
			Set(manager, "LEVEL_BONUSES_A", Arr(bonuses[LevelBonus.Type.CoinShower], bonuses[LevelBonus.Type.RegenLimit], bonuses[LevelBonus.Type.GiantCoin],
				bonuses[LevelBonus.Type.RegenLimit], bonuses[LevelBonus.Type.CoinWall], bonuses[LevelBonus.Type.RegenLimit]));
			// List B holds each of the six bonuses once. List A holds the single RegenLimit
			// component at three of its six positions.
			Set(manager, "LEVEL_BONUSES_B", Arr(bonuses[LevelBonus.Type.CoinShower], bonuses[LevelBonus.Type.GiantCoin], bonuses[LevelBonus.Type.RegenLimit],
				bonuses[LevelBonus.Type.CoinWall], bonuses[LevelBonus.Type.SilverCoins], bonuses[LevelBonus.Type.GiftCoin]));
			return manager;
		}

		static CaseStudyManager BuildCaseStudies()
		{
			GameObject root = Root("CaseStudyManager");
			CaseStudyManager manager = Add<CaseStudyManager>(root);
			// Each study is given its A and B values. Some come from CaseStudyManager constants
			// and some are literals here, such as "Old" and "6".
			Set(manager, "m_welcome_interstitial_case_study", CaseStudy<CaseStudy>(root, "WelcomeInterstitial",
				CaseStudyManager.WELCOME_INTERSTITIAL_A, "ShowWelcomeInterstitialB"));
			Set(manager, "m_new_player_sale_case_study", CaseStudy<NewPlayerCaseStudy>(root, "NewPlayerSale",
				CaseStudyManager.NEW_PLAYER_SALE_A, CaseStudyManager.NEW_PLAYER_SALE_B));
			Set(manager, "m_hud_case_study", CaseStudy<NewPlayerCaseStudy>(root, "HUD", "Old", CaseStudyManager.HUD_NEW));
			Set(manager, "m_physics_solver_count_case_study", CaseStudy<AllPlayersCaseStudy>(root, "PhysicsSolverCount",
				CaseStudyManager.SOLVER_COUNT_DEFAULT, "6"));
			Set(manager, "m_iap_screen_case_study", CaseStudy<NewPlayerCaseStudy>(root, "IAPScreen", "Old", CaseStudyManager.IAP_SCREEN_NEW));
			return manager;
		}

		/// <summary>A case study with two even cases (A and B) as its children.</summary>
		static T CaseStudy<T>(GameObject parent, string name, string value_a, string value_b) where T : CaseStudy
		{
			GameObject go = Child(parent, name);
			T study = Add<T>(go);
			// The pref key adds a prefix to the study's name, giving for example "CaseStudy::HUD".
			// The event name is the bare name.
			Set(study, "m_player_pref_key", "CaseStudy::" + name);
			Set(study, "m_event_name", name);
			string[] values = { value_a, value_b };
			for (int i = 0; i < values.Length; i++)
			{
				// Child names end in A and B, because 'A' plus 0 is 'A' and 'A' plus 1 is 'B'.
				Case c = Add<Case>(Child(go, name + "_" + (char)('A' + i)));
				// The cases get pref ids 1 and 2 and a chance of 50 each, which splits the two
				// cases evenly.
				c.m_playerpref_id = i + 1;
				c.m_proc_chance = 50;
				c.m_parameter_name = name;
				// Both cases share the parameter name (the study's name) and differ only in the
				// value: index 0 takes value_a and index 1 takes value_b.
				c.m_parameter_value = values[i];
			}
			return study;
		}

		static void BuildNotifications(NotificationsManager manager)
		{
			// The three nested types are private to NotificationsManager, so they are looked up by
			// name. A name that does not match makes GetNestedType return null.
			Type notification = typeof(NotificationsManager).GetNestedType("ManagedNotification", System.Reflection.BindingFlags.NonPublic);
			Type parameters = typeof(NotificationsManager).GetNestedType("ManagedNotificationParameters", System.Reflection.BindingFlags.NonPublic);
			Type kind = typeof(NotificationsManager).GetNestedType("NotificationType", System.Reflection.BindingFlags.NonPublic);
			// Builds one parameters object: alert text, the sent and success event values, and
			// whether opening it rewards a dozer dollar.
			Func<string, string, string, bool, object> param = (body, sent, success, dd) =>
				Value(parameters, "alertBody", body, "sentValue", sent, "successValue", success, "rewardsDozerDollar", dd);
			// Set turns the object arrays into the fields' array types.
			Func<string, string, string, bool, bool, object[], object> make = (type, offset, event_name, after_max, clamp, ps) =>
				Value(notification, "type", Enum.Parse(kind, type), "parameters", ps, "timeOffset", offset, "eventName", event_name,
					"parameterName", "notification", "onlyAfterMaxRegen", after_max, "clampTimeRange", clamp);
			// Three notifications are set up. The time offsets read as TimeSpan strings in
			// d.hh:mm:ss form: zero, one day and three days. Only the last one is flagged
			// onlyAfterMaxRegen. The daily notification carries two parameter sets; the other two
			// carry one each.
			Set(manager, "m_notifications", new[] {
				make("MaxRegen", "00:00:00", "MaxRegenNotification", false, false,
					new[] { param("Your coins are back to {0}! Come and drop them.", "max_regen_sent", "max_regen_opened", true) }),
				make("Timed", "1.00:00:00", "DailyNotification", false, true,
					new[] { param("Your prizes are waiting. Come back and play!", "daily_sent", "daily_opened", true),
						param("A free dozer dollar is waiting for you!", "daily_dd_sent", "daily_dd_opened", true) }),
				make("Timed", "3.00:00:00", "ComeBackNotification", true, true,
					new[] { param("The machine is full of coins. Come back and play!", "comeback_sent", "comeback_opened", false) }) });
			// Weekday notifications are allowed from 09:00 to 21:00 and weekend ones from 10:00 to
			// 22:00, as strings that NotificationsManager reads.
			Set(manager, "m_minimum_notification_time_weekday", "09:00:00");
			Set(manager, "m_maximum_notification_time_weekday", "21:00:00");
			Set(manager, "m_minimum_notification_time_weekend", "10:00:00");
			Set(manager, "m_maximum_notification_time_weekend", "22:00:00");
		}

		// =====================================================================================================
		// The 3D screens: welcome, prizes (collections), puzzles, more games
		// =====================================================================================================

		class Screens
		{
			/// <summary>
			/// Filled by BuildScreens. BuildPuzzles and BuildInterface reuse its menus, buttons and
			/// puzzle parents.
			/// </summary>
			public Menus menus;
			public GameObject root, prizes, puzzles, puzzle_boards, sub_puzzle_parent, puzzle_non_scrolling;
			public GameObject go_to_prize_screen, prizes_screen_back, go_to_puzzle_screen, puzzle_screen_back;
			public CollectionsManager collections;
			public PuzzleScreen puzzle_screen;
		}

		static Screens BuildScreens(Prefabs prefabs, Machine machine)
		{
			Screens s = new Screens();
			s.root = Root("Menus");
			s.menus = Add<Menus>(s.root);
			// Menus moves its own root's transform, and with it every screen placed as a child
			// along x.
			Set(s.menus, "TRANS_MENUS", s.root.transform);
			// Menus gets the same shared sale popup as the other systems, plus the popup for a
			// locked puzzle screen.
			Set(s.menus, "m_iap_sale_popup_window", prefabs.popup_iap_sale);
			Set(s.menus, "m_puzzle_screen_locked_popup_window", prefabs.popup_puzzle_screen_locked);

			// Welcome (coming back) screen
			GameObject welcome = Child(s.root, "WelcomeScreen", new Vector3(-5f, 0f, 0f));
			Renderer(welcome);
			WelcomeScreen welcome_script = Add<WelcomeScreen>(welcome);
			// The Continue button starts inactive; the Why button is active.
			GameObject b_continue = TouchChild(welcome, "B_Continue", new Vector3(0f, -1f, 0f), false);
			GameObject b_why = TouchChild(welcome, "B_Why", new Vector3(1f, -1f, 0f));
			welcome_script.OBJ_B_CONTINUE = b_continue;
			// Each renderer is fetched from the TextMesh that TextChild made under its button, so
			// the button and its text have separate renderers.
			welcome_script.RENDERER_T_CONTINUE = TextChild(b_continue, "T_Continue", "Continue").GetComponent<Renderer>();
			welcome_script.OBJ_B_WHY = b_why;
			welcome_script.RENDERER_T_WHY = TextChild(b_why, "T_Why", "Why?").GetComponent<Renderer>();
			welcome_script.TEXT_COINS_GAINED = TextChild(welcome, "T_CoinsGained");
			welcome_script.TEXT_OFFLINE_RATE = TextChild(welcome, "T_OfflineRate");
			welcome_script.TEXT_ONLINE_RATE = TextChild(welcome, "T_OnlineRate");
			welcome_script.TEXT_COIN_INCOME_RULES_2 = TextChild(welcome, "T_CoinIncomeRules2");
			welcome_script.TEXT_LOADING = TextChild(welcome, "T_Loading");

			// Prize screen: the collections (the transform scrolls)
			s.prizes = Child(s.root, "PrizeScreen", new Vector3(5f, 0f, 0f));
			// The prize screen's navigation buttons sit at y 2. Go-to-puzzles is on the right and
			// back is on the left; the puzzle screen mirrors this.
			s.go_to_puzzle_screen = TouchChild(s.prizes, "B_GoToPuzzleScreen", new Vector3(1.5f, 2f, 0f));
			s.prizes_screen_back = TouchChild(s.prizes, "B_PrizesScreenBack", new Vector3(-1.5f, 2f, 0f));
			s.collections = BuildCollections(s.prizes, prefabs, machine);

			// Puzzle screen
			s.puzzles = Child(s.root, "PuzzleScreen", new Vector3(10f, 0f, 0f));
			s.go_to_prize_screen = TouchChild(s.puzzles, "B_GoToPrizeScreen", new Vector3(-1.5f, 2f, 0f));
			s.puzzle_screen_back = TouchChild(s.puzzles, "B_PuzzleScreenBack", new Vector3(1.5f, 2f, 0f));
			s.puzzle_boards = Child(s.puzzles, "Boards");
			PuzzleScreen puzzle_screen = Add<PuzzleScreen>(s.puzzle_boards);
			s.sub_puzzle_parent = Child(s.puzzles, "SubPuzzles", new Vector3(0f, 0f, -0.5f));
			s.puzzle_non_scrolling = Child(s.puzzles, "NonScrolling");
			// A public field, assigned directly; the sub puzzles are parented under SubPuzzles,
			// half a unit toward negative z.
			puzzle_screen.m_sub_puzzle_parent = s.sub_puzzle_parent.transform;
			Set(puzzle_screen, "menu_puzzle_non_scrolling", s.puzzle_non_scrolling);
			s.puzzle_screen = puzzle_screen;

			// Menus gets all four navigation buttons only after both screens exist.
			Set(s.menus, "OBJ_B_GO_TO_PRIZE_SCREEN", s.go_to_prize_screen);
			Set(s.menus, "OBJ_B_PRIZES_SCREEN_BACK", s.prizes_screen_back);
			Set(s.menus, "OBJ_B_GO_TO_PUZZLE_SCREEN", s.go_to_puzzle_screen);
			Set(s.menus, "OBJ_B_PUZZLE_SCREEN_BACK", s.puzzle_screen_back);

			// More games screen (its games are colliders touched through the input manager)
			GameObject more_games = Child(s.root, "MoreGamesScreen", new Vector3(-35f, 0f, 0f));
			MoreGamesScreenBehavior more_games_script = Add<MoreGamesScreenBehavior>(more_games);
			string[] game_fields = { "m_game_01", "m_game_02", "m_game_03", "m_game_04", "m_game_05", "m_game_06", "m_dalratec", "m_back_button" };
			for (int i = 0; i < game_fields.Length; i++)
				Set(more_games_script, game_fields[i], TouchChild(more_games, game_fields[i].Substring(2), new Vector3(-1.5f + (i % 4), 1f - (i / 4), 0f)).GetComponent<Collider>());
			return s;
		}

		static CollectionsManager BuildCollections(GameObject prize_screen, Prefabs prefabs, Machine machine)
		{
			GameObject root = Child(prize_screen, "Collections");
			CollectionsManager manager = Add<CollectionsManager>(root);
			Collection[] lines = new Collection[PRIZE_LINES.Length];
			for (int line = 0; line < PRIZE_LINES.Length; line++)
			{
				string[] info = PRIZE_LINES[line];
				// Line n is placed at y -n, so the eleven lines stack downward one unit apart.
				GameObject go = Child(root, "Collection_" + info[1], new Vector3(0f, -1.0f * line, 0f));
				Collection c = Add<Collection>(go);
				Set(c, "m_player_pref_key", info[0]);
				Set(c, "m_prize_line_name", info[1]);
				// Every line sells for the same PRIZE_SELL_VALUE.
				Set(c, "m_sell_value", PRIZE_SELL_VALUE);
				Set(c, "m_item_name_singular", info[2]);
				// The default and upgraded descriptions use the same bonus text. Only their extra
				// lines differ.
				Set(c, "m_default_bonus_description", PRIZE_LINE_BONUS[line]);
				Set(c, "m_default_bonus_description_extra", "Collect a full set to raise the bonus.");
				Set(c, "m_upgraded_bonus_description", PRIZE_LINE_BONUS[line]);
				Set(c, "m_upgraded_bonus_description_extra", "Upgraded: the bonus goes up to tier " + Collection.MAX_TIER + ".");
				// The Collection gets its row of prefabs from BuildPrefabs, so the prizes shown
				// here are the same objects the prefabs hold.
				c.A_TRINKET_PREFABS = prefabs.prizes[line];
				TextMesh[] counts = new TextMesh[4];
				for (int i = 0; i < 4; i++)
				{
					// The four buttons sit at x -1.2, -0.4, 0.4 and 1.2. Each has its count label,
					// which starts at "x0".
					GameObject prize_button = TouchChild(go, "Prize" + i, new Vector3(-1.2f + 0.8f * i, 0f, 0f));
					prize_button.tag = CollectionsManager.PRIZE_SCREEN_BUTTON_TAG;
					counts[i] = Text(prize_button, "x0");
				}
				c.A_COLLECTABLES_TEXT = counts;
				c.BEST_VISIBILITY_POS_Y = 1.0f * line;
				// The lock is tagged "Lock_Icon" and has its own box, 1.8 units to the right of
				// its line.
				GameObject lock_icon = Child(go, "Lock", new Vector3(1.8f, 0f, 0f));
				lock_icon.tag = "Lock_Icon";
				Renderer(lock_icon);
				Box(lock_icon, new Vector3(0.4f, 0.4f, 0.05f));
				c.OBJ_LOCK = lock_icon;
				c.m_dozer_dollars_badge = Child(go, "DozerDollarsBadge", new Vector3(2.2f, 0f, 0f));
				Renderer(c.m_dozer_dollars_badge);
				lines[line] = c;
			}
			Set(manager, "A_COLLECTION_SCRIPTS", lines);
			// The selection box starts parked at y -100.
			manager.TRANS_SELECTION_BOX = Child(root, "SelectionBox", new Vector3(0f, -100f, 0f)).transform;
			manager.TRANS_SELECTED_LOCK_BOX = Child(root, "SelectedLockBox").transform;
			// One texture per tier index from 0: DOZER_DOLLAR_TIER + 1 for the main set and
			// MAX_TIER + 1 for the extra set.
			manager.TEXTURE_LOCK_AND_TIERS = Textures("Tier", Collection.DOZER_DOLLAR_TIER + 1);
			manager.TEXTURE_LOCK_AND_TIERS_EXTRA = Textures("TierExtra", Collection.MAX_TIER + 1);
			manager.PREFAB_FX_NEW_TRINKET_SPARKLE = prefabs.prize_sparkle;

			GameObject info_area = Child(prize_screen, "PrizeInfoArea", new Vector3(0f, -2f, -0.2f));
			Renderer(info_area);
			manager.OBJ_PRIZE_INFO_AREA = info_area;
			// The sell-will-lock text and the upgrade button start inactive; the sell button
			// starts active.
			manager.OBJ_T_SELLING_WILL_LOCK = Child(info_area, "T_SellingWillLock", Vector3.zero, false);
			Text(manager.OBJ_T_SELLING_WILL_LOCK, "Selling this prize will lock its bonus.");
			manager.OBJ_B_SELL = TouchChild(info_area, "B_Sell", new Vector3(1f, 0f, 0f));
			manager.OBJ_B_UPGRADE = TouchChild(info_area, "B_Upgrade", new Vector3(-1f, 0f, 0f), false);
			manager.TRANS_SELECTED_SPAWN_POINT = Child(info_area, "SelectedSpawnPoint", new Vector3(0f, 0.3f, -0.3f)).transform;
			manager.OBJ_LINE_1_COLLECTION_BONUS = Child(info_area, "Line1_CollectionBonus");
			Renderer(manager.OBJ_LINE_1_COLLECTION_BONUS);
			manager.TEXT_LINE_2_BONUS_MESSAGE = TextChild(info_area, "Line2_BonusMessage");
			manager.TEXT_LINE_2_BONUS_MESSAGE_OTHER = TextChild(info_area, "Line2_BonusMessageOther");
			manager.TEXT_LINE_3_TRADE_MESSAGE = TextChild(info_area, "Line3_TradeMessage");
			// The trinket spawn comes from the machine, not the prize screen.
			manager.TRANS_TRINKET_SPAWN = machine.trinket_spawn.transform;

			GameObject rotating = Child(prize_screen, "RotatingPrizes", new Vector3(0f, 2.5f, 0f));
			RotatingPrizes rotating_prizes = Add<RotatingPrizes>(rotating);
			Transform[] shown = new Transform[3];
			// Three rotating prize slots sit at x -1, 0 and 1.
			for (int i = 0; i < shown.Length; i++) shown[i] = Child(rotating, "Prize" + i, new Vector3(-1f + i, 0f, 0f)).transform;
			Set(rotating_prizes, "m_rotating_prizes", shown);
			manager.m_rotating_prizes_script = rotating_prizes;
			// The prize screen's scroll limit per screen shape (the code's own 3.5 for each)
			List<AspectSpecificValueVector2> scroll_limits = new List<AspectSpecificValueVector2>();
			// One scroll limit entry per MPTKAspectRatio value, each holding the same (3.5, 3.5).
			foreach (MPTKAspectRatio aspect in Enum.GetValues(typeof(MPTKAspectRatio)))
				scroll_limits.Add(Value<AspectSpecificValueVector2>("m_aspect_ratio", aspect, "m_value", new Vector2(3.5f, 3.5f)));
			Set(manager, "m_scrolling_max_y_by_aspect", scroll_limits.ToArray());
			// The upgrade transition starts from the upgrade button's own transform.
			Set(manager, "m_upgrade_button_transition_start", manager.OBJ_B_UPGRADE.transform);
			Set(manager, "m_popup_window_prize_tier_upgrade", prefabs.popup_prize_tier_upgrade);
			return manager;
		}

		static Texture2D[] Textures(string name, int count)
		{
			Texture2D[] textures = new Texture2D[count];
			// Each placeholder is a 4 by 4 Texture2D named with its index, such as "Tier0".
			for (int i = 0; i < count; i++) { textures[i] = new Texture2D(4, 4); textures[i].name = name + i; }
			return textures;
		}

		// =====================================================================================================
		// Puzzles: the boards (with their pieces) on the puzzle screen, the manager
		// =====================================================================================================

		static PuzzleManager BuildPuzzles(Prefabs prefabs, Machine machine, Screens screens)
		{
			GameObject root = Root("PuzzleManager");
			PuzzleManager manager = Add<PuzzleManager>(root);
			// The puzzle system's unlock level is 5, the same as the level prerequisite of the
			// first two boards.
			Set(manager, "m_puzzle_system_unlock_level", 5);
			Set(manager, "m_puzzle_piece_fx", prefabs.puzzle_piece_fx);
			Set(manager, "m_ride_piece_explosion_target", machine.ride_explosion_target.transform);
			// The bar is created as a child of the puzzle screen but handed only to the manager.
			Set(manager, "back_prizes_puzzle_bar", Child(screens.puzzles, "BackPrizesPuzzleBar"));

			// id, name, kind, pieces, tiers, coins/xp/dd rewards
			PuzzleBoard ride = Board<PuzzleBoard>(screens, prefabs, PuzzleManager.RIDE_PUZZLE_INDEX, "Ride", 4, PuzzleManager.RIDE_PUZZLE_MAX_TIERS, 200, 100, 5, true);
			PuzzleBoard first_board = Board<PuzzleBoard>(screens, prefabs, PuzzleManager.COIN_DOZER_PUZZLE_INDEX, "Machine", 6, 1, 100, 50, 1, false);
			PuzzleBoard second_board = Board<PuzzleBoard>(screens, prefabs, PuzzleManager.FROG_TOSS_PUZZLE_INDEX, "Pond", 6, 1, 150, 75, 2, false);
			// The stable's price drops once the first two boards are solved (its open button prices it, then opens it)
			Action<GameObject> stable_price = b => Add<ButtonAdjustCostOnPuzzlesSolved>(b);
			PuzzleBoardWithTimer stable_board = Board<PuzzleBoardWithTimer>(screens, prefabs, PuzzleManager.HORSE_FRENZY_PUZZLE_INDEX, "Stable", 6, 1, 200, 100, 3, false, stable_price);
			PuzzleBoardWithTimer arcade_board = Board<PuzzleBoardWithTimer>(screens, prefabs, PuzzleManager.PRIZE_CLAW_PUZZLE_INDEX, "Arcade", 6, 1, 200, 100, 3, false);
			PuzzleBoardWithTimer timer_board = Board<PuzzleBoardWithTimer>(screens, prefabs, PuzzleManager.PAPLINKO_PUZZLE_INDEX, "Pegs", 6, 1, 250, 125, 4, false);
			PuzzleBoard last_board = Board<PuzzleBoard>(screens, prefabs, PuzzleManager.NORTH_A_PUZZLE_INDEX, "North", 6, 1, 300, 150, 5, false);
			// Find works because Board named that child B_OpenPuzzleCallback, and the lambda above
			// put the pricing component there.
			ButtonAdjustCostOnPuzzlesSolved pricing = stable_board.transform.Find("B_OpenPuzzleCallback").GetComponent<ButtonAdjustCostOnPuzzlesSolved>();
			Set(pricing, "m_puzzle_board_to_price", stable_board);
			// Prices the stable from the first two boards.
			Set(pricing, "m_puzzle_boards", Arr<PuzzleBoard>(first_board, second_board));

			// Locks: the ride and the second board wait for the first; the boards bought with dozer dollars (each with its
			// timer that drops a piece when it runs out) stay locked until paid
			Prereq<PrerequisiteLevel>(first_board, "m_level_requirement", 5);
			// The first two boards need level 5 and the ride board needs level 8, and the second
			// and ride boards also wait on the first. North needs level 12 and waits on the ride
			// board.
			Prereq<PrerequisiteLevel>(second_board, "m_level_requirement", 5);
			Set(Add<PrerequisitePuzzle>(second_board.gameObject), "m_puzzle_board", Arr<PuzzleBoard>(first_board));
			Prereq<PrerequisiteLevel>(ride, "m_level_requirement", 8);
			Set(Add<PrerequisitePuzzle>(ride.gameObject), "m_puzzle_board", Arr<PuzzleBoard>(first_board));
			Prereq<PrerequisiteLevel>(last_board, "m_level_requirement", 12);
			Set(Add<PrerequisitePuzzle>(last_board.gameObject), "m_puzzle_board", Arr<PuzzleBoard>(ride));
			// Must run before the Pegs flag below, which looks up the UnlockCallback child this
			// loop creates on each board.
			foreach (PuzzleBoardWithTimer board in new[] { stable_board, arcade_board, timer_board })
			{
				Set(board, "m_puzzle_to_wake_upon_unlock", board);
				// The unlock cost of 10 is written twice, on the board and on its
				// UnlockConditionDozerDollars, so both need changing together.
				Set(board, "m_dozer_dollar_unlock_cost", 10);
				Set(board, "m_popup_window_puzzle_locked", prefabs.popup_timer_locked);
				Set(board, "m_popup_window_puzzle_unlocked", prefabs.popup_timer_unlocked);
				UnlockConditionDozerDollars unlock = Add<UnlockConditionDozerDollars>(board.gameObject);
				Set(unlock, "m_dozer_dollars", 10);
				// The pref key embeds the board id; a board whose id is 3 uses
				// "PuzzleBoard[3]::unlocked".
				Set(unlock, "m_playerpref", "PuzzleBoard[" + board.m_puzzle_board_id + "]::unlocked");
				// PrerequisiteNever leaves the dozer dollar payment as the only way to open these
				// boards, as the comment above says.
				Add<PrerequisiteNever>(board.gameObject);
				board.m_timer_skip_DD_cost = 2;
				PuzzleTimer timer = Add<PuzzleTimer>(board.gameObject);
				// The timer starts from 1800 in whatever unit PuzzleTimer counts. It is saved
				// under "PuzzleTimer[id]" with a saving interval of 60.
				Set(timer, "m_default_time", 1800f);
				Set(timer, "m_player_pref_key", "PuzzleTimer[" + board.m_puzzle_board_id + "]");
				Set(timer, "m_player_pref_saving_interval", 60);
				PuzzleUnlockCallbackUpdateTimer timer_callback = Add<PuzzleUnlockCallbackUpdateTimer>(Child(board.gameObject, "UnlockCallback"));
				Set(timer_callback, "m_puzzle_board_with_timer", board);
				// Replaces the single-entry array Board set. It keeps the lock overlay's disable
				// callback, found on LockOverlay, and adds the timer callback before it.
				Set(board, "m_unlock_callbacks", Arr<PuzzleUnlockCallback>(timer_callback, board.transform.Find("LockOverlay").GetComponent<PuzzleUnlockCallback>()));
			}
			// The Pegs board's unlock (paid in dozer dollars) opens the North board: a flag on the Pegs board's UnlockCallback
			// object (the board calls every callback there) copies its state into North's flag. North comes after Pegs in the
			// boards' order (so the flag is set before North reads it) and shares Paplinko's links with it
			Set(Add<PuzzleUnlockCallbackPrereqFlag>(timer_board.transform.Find("UnlockCallback").gameObject), "m_prerequisite_unlock_flag", Add<PrerequisiteUnlockFlag>(last_board.gameObject));
			// The ride board's piece-collected popup replaces the shared one Board gave it, with
			// the per-tier icon window.
			Set(ride, "m_popup_window_piece_collected", prefabs.popup_ride_piece_collected);

			// The manager's list, with the ride board first. This order is separate from the ids
			// that set each board's height on the screen.
			Set(manager, "m_puzzle_boards", Arr<PuzzleBoard>(ride, first_board, second_board, stable_board, arcade_board, timer_board, last_board));

			// The puzzle screen scrolls further down once the second board and the last board are unlocked
			Set(screens.puzzle_screen, "m_scrolling_min_adjust", new[] { -1.2f, -1.2f });
			// Two borders, indexed 0 and 1, start with no adjustment and disabled. The second
			// board enables border 0 and North enables border 1; every other board keeps Board's
			// -1.
			Set(screens.puzzle_screen, "m_scrolling_min_overscroll_adjust", new[] { 0f, 0f });
			Set(screens.puzzle_screen, "m_scrolling_borders_enabled", new[] { false, false });
			Set(screens.puzzle_screen, "m_overscroll_callbacks", new GenericCallback[0]);
			Set(second_board, "m_scrolling_border_to_enable", 0);
			Set(last_board, "m_scrolling_border_to_enable", 1);
			ScenePuzzles.BuildPopups();
			return manager;
		}

		static void Prereq<T>(PuzzleBoard board, string field, object value) where T : Prerequisite
		{
			// Adds a prerequisite of type T to the board's own object and sets its one field, such
			// as a level requirement of 5.
			Set(Add<T>(board.gameObject), field, value);
		}

		/// <summary>A puzzle board on the puzzle screen: its open button, sub puzzle with close button and pieces.</summary>
		static T Board<T>(Screens screens, Prefabs prefabs, int id, string display_name, int pieces, int tiers, int coins, int xp, int dd, bool ride,
			Action<GameObject> first_callback = null) where T : PuzzleBoard
		{
			// Spaces are stripped for object names, so a display name "Ride" gives
			// "PuzzleBoard_Ride".
			string name = "PuzzleBoard_" + display_name.Replace(" ", string.Empty);
			// Boards stack by id, 1.2 units apart; id 3 sits at y -3.6.
			GameObject go = Child(screens.puzzle_boards, name, new Vector3(0f, -1.2f * id, 0f));
			T board = Add<T>(go);
			board.m_puzzle_board_id = id;
			board.m_xp_reward = xp;
			board.m_coin_reward = coins;
			board.m_dozer_dollar_reward = dd;
			board.m_puzzle_screen = screens.puzzle_screen;
			Set(board, "m_display_name", display_name);
			Set(board, "m_spawns_ride_pieces", ride);
			Set(board, "m_max_tiers", tiers);
			Set(board, "m_count_modifier", 0);
			// Every board starts at -1. BuildPuzzles later sets 0 and 1 on two of them.
			Set(board, "m_scrolling_border_to_enable", -1);

			GameObject button_parent = Child(go, "OpenButton");
			Renderer(button_parent);
			Add<GlowPulse>(button_parent);
			GameObject open = TouchChild(button_parent, "B_Open");
			Set(board, "m_my_button_open", open);
			Set(board, "m_completion_text", TextChild(go, "T_Completion", "0%"));
			// The reward text shows the board's coin reward, such as "100 Coins". Only its
			// GameObject is stored.
			Set(board, "m_reward_text", TextChild(go, "T_Reward", coins + " Coins").gameObject);
			GameObject arrow = Child(go, "PulsatingArrow");
			Renderer(arrow);
			Set(board, "m_pulsating_arrow", arrow);
			Set(board, "m_popup_window_piece_collected", prefabs.popup_piece_collected);
			Set(board, "m_popup_window_piece_uncollected", prefabs.popup_piece_uncollected);
			Set(board, "m_popup_window_puzzle_locked", prefabs.popup_puzzle_locked);

			// Each sub puzzle goes under the shared SubPuzzles parent, 2 units down, with a
			// Blocker child that starts inactive.
			GameObject sub = Child(screens.sub_puzzle_parent, "SubPuzzle_" + display_name.Replace(" ", string.Empty), new Vector3(0f, -2f, 0f));
			SubPuzzle sub_puzzle = Add<SubPuzzle>(sub);
			GameObject sub_blocker = Child(sub, "Blocker", Vector3.zero, false);
			Renderer(sub_blocker);
			sub_puzzle.m_background_blocker = sub_blocker;
			Set(board, "m_sub_puzzle", sub_puzzle);
			Set(board, "m_my_button_close", TouchChild(sub, "B_Close", new Vector3(1.5f, 1.5f, 0f)));

			List<PuzzlePiece> list = new List<PuzzlePiece>();
			for (int i = 0; i < pieces; i++)
			{
				// Pieces are numbered from 1, giving names such as "Ride Car 1" or "Machine Piece
				// 1".
				string piece_name = display_name + (ride ? " Car " : " Piece ") + (i + 1);
				// Four pieces to a row, half a unit apart. Piece 3 sits at (0.5, 0.5) and piece 4
				// starts the next row at (-1, 0).
				GameObject piece_go = Child(sub, display_name.Replace(" ", string.Empty) + "Piece" + i, new Vector3(-1f + 0.5f * (i % 4), 0.5f - 0.5f * (i / 4), 0f));
				Renderer(piece_go);
				Add<GlowPulse>(piece_go);
				Add<LockedShine>(piece_go);
				PuzzlePiece piece = Add<PuzzlePiece>(piece_go);
				Set(piece, "m_puzzle_id", i);
				Set(piece, "m_display_name", piece_name);
				Set(piece, "m_is_ride_piece", ride);
				// Ride pieces are always the heavy pieces, so PiecePrefab makes them mass 5 with
				// RidePieceBehavior.
				Set(piece, "m_is_heavy_piece", ride);
				Set(piece, "m_my_button", TouchChild(piece_go, "B_Piece"));
				Set(piece, "m_reward_coins", 10);
				Set(piece, "m_reward_xp", 10);
				Set(piece, "m_reward_dozer_dollars", 0);
				// Every piece rewards 10 coins and 10 xp. Only ride pieces give a first-time bonus
				// of one dozer dollar.
				Set(piece, "m_bonus_dozer_dollars_first_time_collected", ride ? 1 : 0);
				GameObject question_mark = Child(piece_go, "QuestionMark");
				Renderer(question_mark);
				Set(piece, "m_question_mark", question_mark);
				// The prefab name joins the stripped board name and the zero-based index, such as
				// "Machine_Piece0".
				Set(piece, "m_my_prefab", PiecePrefab(display_name.Replace(" ", string.Empty) + "_Piece" + i, ride));
				list.Add(piece);
			}
			board.m_puzzle_pieces = list;

			GameObject open_callback_go = Child(go, "B_OpenPuzzleCallback");
			// Invoked before ButtonOpenPuzzle is added, so anything it adds comes first on that
			// object.
			if (first_callback != null) first_callback(open_callback_go);
			ButtonOpenPuzzle open_callback = Add<ButtonOpenPuzzle>(open_callback_go);
			Set(open_callback, "m_puzzle_board", board);
			TouchChild(open_callback.gameObject, "B_Area");
			Set(board, "m_button_callbacks", Arr<ButtonCallback>(open_callback));
			// The lock overlay: shown while the board is locked, hidden by the board's unlock callback once it unlocks
			GameObject lock_overlay = Child(go, "LockOverlay");
			Renderer(lock_overlay);
			// Holds only the overlay's disable callback. The timer boards later swap in an array
			// that keeps it and adds their timer callback.
			Set(board, "m_unlock_callbacks", Arr<PuzzleUnlockCallback>(Add<PuzzleUnlockCallbackDisableObject>(lock_overlay)));
			return board;
		}

		static GameObject PiecePrefab(string name, bool heavy)
		{
			GameObject go = Prefab(name);
			go.tag = PuzzleManager.PUZZLE_GAMEOBJECT_TAG;
			Rigidbody rb = Add<Rigidbody>(go);
			// Ride pieces weigh five times an ordinary piece. Only they get RidePieceBehavior.
			rb.mass = heavy ? 5f : 1f;
			Box(go, new Vector3(0.4f, 0.4f, 0.1f));
			Renderer(go);
			Add<DisplayTransformModifiers>(go);
			Add<IsNew>(go);
			if (heavy) Add<RidePieceBehavior>(go);
			return go;
		}

		// =====================================================================================================
		// The NGUI interface
		// =====================================================================================================

		class Interface
		{
			/// <summary>
			/// Holds the interface parts that other builders need: the hardware buttons, the debug
			/// menu and Menus.
			/// </summary>
			public SocialScreen social;
			public BonusItemsPopup bonus_items;
			public BonusItemConfirmationDialog bonus_confirmation;
			public BonusItemNotEnoughDDDialog bonus_not_enough;
			public PrizeBoxBonusItem prize_box;
			public CoinBoxBonusItem coin_box;
		}

		class Hud
		{
			/// <summary>
			/// One of the two HUDs. The tutorial prompt manager takes each prompt from both HUDs.
			/// </summary>
			public GameObject root;
			public ShakePromptBinding small_shake;
			public GamePausedPromptBinding coin_attack, double_triple, try_tapping;
			public CoinCountPromptBinding coin_count;
			public GameObject leveling_up;
			public WhyCoinLimitPromptBinding why_coin_limit;
		}

		static GameObject Button(GameObject parent, string name, GameObject target, string function)
		{
			GameObject go = Child(parent, name);
			Box(go, new Vector3(0.2f, 0.1f, 0.01f));
			// With no target, the button gets only its collider. The checkboxes and screen-switch
			// buttons rely on this, since their own components handle the click.
			if (target != null)
			{
				ButtonMessage message = Add<ButtonMessage>(go);
				message.target = target;
				message.functionName = function;
			}
			return go;
		}

		/// <summary>A screen of the interface, shown while Menus shows that screen (the view binds the current screen).</summary>
		static GameObject ScreenView(GameObject screen, ScreenType type)
		{
			// Binds the object's visibility to CurrentScreenInt equalling the screen's enum value,
			// such as ScreenType.Menu.
			return View(screen, "CurrentScreenInt", (int)type);
		}

		static UILabel Label(GameObject parent, string name, string text = "")
		{
			UILabel label = Add<UILabel>(Child(parent, name));
			// The default text is empty, which the HUD's coin and dozer dollar labels use.
			label.text = text;
			return label;
		}

		static Hud BuildHud(GameObject ui_root, string name, Screens screens, Prefabs prefabs)
		{
			Hud h = new Hud();
			// Each HUD root starts inactive. Both get the same buttons, each sending its message
			// to the Menus object.
			h.root = Child(ui_root, name, Vector3.zero, false);
			GameObject menus = screens.menus.gameObject;
			Button(h.root, "B_CoinShop", menus, "coin_shop_button_pressed");
			Button(h.root, "B_DozerDollarShop", menus, "dozer_dollar_shop_button_pressed");
			Button(h.root, "B_FreeCoins", menus, "free_coins_button_pressed");
			Button(h.root, "B_MoreGames", menus, "more_games_button_pressed");
			Button(h.root, "B_Prizes", menus, "prizes_button_pressed");
			Button(h.root, "B_BonusItems", menus, "bonus_items_button_pressed");
			Button(h.root, "B_Menu", menus, "menu_button_pressed");
			Button(h.root, "B_Shake", menus, "shake_points_button_pressed");
			Label(h.root, "L_Coins");
			Label(h.root, "L_DozerDollars");

			GameObject big_shake = Child(h.root, "ShakePromptBig", Vector3.zero, false);
			Box(big_shake, new Vector3(0.5f, 0.3f, 0.01f));
			ShakePromptBinding big = Add<ShakePromptBinding>(big_shake);
			GameObject small_shake = Child(h.root, "ShakePrompt", Vector3.zero, false);
			Box(small_shake, new Vector3(0.5f, 0.3f, 0.01f));
			h.small_shake = Add<ShakePromptBinding>(small_shake);
			// The small shake prompt points at the big one through m_next_shake_prompt.
			Set(h.small_shake, "m_next_shake_prompt", big);
			h.coin_attack = Prompt<GamePausedPromptBinding>(h.root, "CoinAttackPrompt");
			h.double_triple = Prompt<GamePausedPromptBinding>(h.root, "DoubleTriplePrompt");
			h.try_tapping = Prompt<GamePausedPromptBinding>(h.root, "TryTappingPrompt");
			h.coin_count = Prompt<CoinCountPromptBinding>(h.root, "CoinCountPrompt");
			// The coin count prompt gets its own label child and the shared sale popup.
			Set(h.coin_count, "m_label", Label(h.coin_count.gameObject, "Label"));
			Set(h.coin_count, "m_iap_sale_popup_window", prefabs.popup_iap_sale);
			// Only the leveling-up prompt's GameObject is kept, since the prompt manager's field
			// takes an object.
			h.leveling_up = Prompt<LevelingUpPromptBinding>(h.root, "LevelingUpPrompt").gameObject;
			h.why_coin_limit = Prompt<WhyCoinLimitPromptBinding>(h.root, "WhyCoinLimitPrompt");
			return h;
		}

		static T Prompt<T>(GameObject parent, string name) where T : MonoBehaviour
		{
			// Every prompt starts inactive with a 0.5 by 0.3 box and a UISprite.
			GameObject go = Child(parent, name, Vector3.zero, false);
			Box(go, new Vector3(0.5f, 0.3f, 0.01f));
			Add<UISprite>(go);
			return Add<T>(go);
		}

		static Interface BuildInterface(Prefabs prefabs, Machine machine, Screens screens, CaseStudyManager case_studies,
			InAppPurchasing iap, AdSystem ad_system)
		{
			Interface ui = new Interface();
			GameObject root = Root("UI Root");
			root.layer = 9;
			Add<UIRoot>(root);
			GameObject ui_camera = Child(root, "Camera");
			Add<Camera>(ui_camera);
			GameObject menus = screens.menus.gameObject;

			// Two HUDs (the case study picks one; Menus keeps it and destroys the other) and the prompts on each
			Hud old_hud = BuildHud(root, "HUD_Old", screens, prefabs);
			// Both HUDs are built in full, and Menus gets both roots.
			Hud new_hud = BuildHud(root, "HUD_New", screens, prefabs);
			Set(screens.menus, "m_old_hud_parent", old_hud.root);
			Set(screens.menus, "m_new_hud_parent", new_hud.root);
			TutorialPromptManager prompts = Add<TutorialPromptManager>(Child(root, "TutorialPromptManager"));
			Set(prompts, "m_case_study_manager", case_studies);
			foreach (Hud h in new[] { old_hud, new_hud })
			{
				// Fields are filled by suffix, such as m_small_shake_prompt_old and
				// m_small_shake_prompt_new.
				string suffix = h == old_hud ? "_old" : "_new";
				Set(prompts, "m_small_shake_prompt" + suffix, h.small_shake);
				Set(prompts, "m_coin_attack_prompt" + suffix, h.coin_attack);
				Set(prompts, "m_coin_count_prompt" + suffix, h.coin_count);
				Set(prompts, "m_double_triple_prompt" + suffix, h.double_triple);
				Set(prompts, "m_leveling_up_prompt" + suffix, h.leveling_up);
				Set(prompts, "m_try_tapping_prompt" + suffix, h.try_tapping);
				Set(prompts, "m_why_coin_limit_prompt" + suffix, h.why_coin_limit);
			}

			// The menu (options) screen, the info screen, the quit screen, each shown while Menus shows its screen
			GameObject options = ScreenView(Child(root, "OptionsScreen"), ScreenType.Menu);
			OptionsScreen options_script = Add<OptionsScreen>(options);
			Set(options_script, "m_volume_slider", Add<UISlider>(Child(options, "VolumeSlider")));
			// The checkboxes sit on target-less buttons, so only UICheckbox responds to them.
			Set(options_script, "m_notification_checkbox", Add<UICheckbox>(Button(options, "NotificationsCheckbox", null, null)));
			Set(options_script, "m_game_center_checkbox", Add<UICheckbox>(Button(options, "GameCenterCheckbox", null, null)));
			Set(options_script, "m_facebook_logout_button", Button(options, "B_FacebookLogout", options, "on_facebook_logout_button_up"));
			Button(options, "B_MoreGames", options, "on_more_games_button_click");
			Button(options, "B_Back", options, "on_back_button_click");
			Button(options, "B_Privacy", options, "on_privacy_button_click");
			Button(options, "B_TermsOfService", options, "on_terms_of_service_button_click");
			Button(options, "B_Social", options, "on_social_button_click");
			Button(options, "B_SpecialCoins", options, "on_special_coins_button_click");
			// The Info button switches to ScreenType.Info, and B_InfoBack returns to
			// ScreenType.Menu.
			Set(Add<NguiSetScreenOnClick>(Button(options, "B_Info", null, null)), "m_screen", ScreenType.Info);
			GameObject info = ScreenView(Child(root, "InfoScreen"), ScreenType.Info);
			Set(Add<NguiSetScreenOnClick>(Button(info, "B_InfoBack", null, null)), "m_screen", ScreenType.Menu);

			GameObject exit = ScreenView(Child(root, "ExitScreen"), ScreenType.Quit);
			Add<ExitScreen>(exit);
			Button(exit, "B_Yes", exit, "on_yes_button_click");
			Button(exit, "B_MoreGames", exit, "on_more_games_button_click");
			// No on the quit screen returns to ScreenType.Main.
			Set(Add<NguiSetScreenOnClick>(Button(exit, "B_No", null, null)), "m_screen", ScreenType.Main);

			// The shops: the old screens (buttons wired to InAppPurchasing) and the new one (IapShopManager)
			GameObject iap_go = iap.gameObject;
			// The old shops are plain screen views whose buttons message InAppPurchasing. The new
			// shop manager also lists them as its old-screen objects.
			GameObject old_coin_shop = ScreenView(Child(root, "CoinShop_Old"), ScreenType.CoinShop);
			Button(old_coin_shop, "B_Tier1", iap_go, "on_tier_1_coins_button_click");
			Button(old_coin_shop, "B_Tier2", iap_go, "on_tier_2_coins_button_click");
			Button(old_coin_shop, "B_Tier3", iap_go, "on_tier_3_coins_button_click");
			Button(old_coin_shop, "B_Tier4", iap_go, "on_tier_4_coins_button_click");
			Button(old_coin_shop, "B_RemoveAds", iap_go, "on_remove_ads_button_click");
			Button(old_coin_shop, "B_GetDozerDollars", iap_go, "on_get_dozer_dollars_button_click");
			Button(old_coin_shop, "B_Back", iap_go, "on_coin_shop_back_button_click");
			GameObject old_dd_shop = ScreenView(Child(root, "DozerDollarShop_Old"), ScreenType.DozerDollarShop);
			Button(old_dd_shop, "B_Tier1", iap_go, "on_tier_1_dozer_dollars_button_click");
			Button(old_dd_shop, "B_Tier2", iap_go, "on_tier_2_dozer_dollars_button_click");
			Button(old_dd_shop, "B_Tier3", iap_go, "on_tier_3_dozer_dollars_button_click");
			Button(old_dd_shop, "B_Back", iap_go, "on_dozer_dollar_shop_back_button_click");

			GameObject shop = Child(root, "IapShop_New");
			Add<UIPanel>(shop);
			IapShopManager shop_manager = Add<IapShopManager>(shop);
			// The coin shop offers four coin tiers plus RemoveAds. The dozer dollar shop offers
			// four tiers.
			IapShop coin_shop = Shop(shop, "CoinShop", ScreenType.CoinShop, "Coin Shop", InAppPurchasing.Product.CoinsTier1, InAppPurchasing.Product.CoinsTier2,
				InAppPurchasing.Product.CoinsTier3, InAppPurchasing.Product.CoinsTier4, InAppPurchasing.Product.RemoveAds);
			IapShop dd_shop = Shop(shop, "DozerDollarShop", ScreenType.DozerDollarShop, "Dozer Dollar Shop", InAppPurchasing.Product.DozerDollarsTier1,
				InAppPurchasing.Product.DozerDollarsTier2, InAppPurchasing.Product.DozerDollarsTier3, InAppPurchasing.Product.DozerDollarsTier4);
			Set(shop_manager, "m_shops", Arr(coin_shop, dd_shop));
			// Each of these object arrays holds one child made here.
			Set(shop_manager, "m_sale_objects", Arr(Child(shop, "Sale")));
			Set(shop_manager, "m_no_sale_objects", Arr(Child(shop, "NoSale")));
			Set(shop_manager, "m_old_screen_objects", Arr(old_coin_shop, old_dd_shop));
			Set(shop_manager, "m_resize_objects", new IapShopResize[0]);
			Set(shop_manager, "m_shop_name_ui_label", Label(shop, "L_ShopName"));
			Set(shop_manager, "m_prices_shown_objects", Arr(Child(shop, "PricesShown")));
			Set(shop_manager, "m_prices_hidden_objects", Arr(Child(shop, "PricesHidden")));

			// The social screen
			ui.social = BuildSocial(root);

			// Bonus items: the popup, its dialogs, the prize box and the coin box
			GameObject bonus = Child(root, "BonusItemsPopup");
			ui.bonus_items = Add<BonusItemsPopup>(bonus);
			GameObject confirmation = Child(root, "BonusItemConfirmationDialog");
			ui.bonus_confirmation = Add<BonusItemConfirmationDialog>(confirmation);
			GameObject not_enough = Child(root, "BonusItemNotEnoughDDDialog");
			ui.bonus_not_enough = Add<BonusItemNotEnoughDDDialog>(not_enough);
			foreach (MonoBehaviour dialog in new MonoBehaviour[] { ui.bonus_items, ui.bonus_confirmation, ui.bonus_not_enough })
			{
				// Each dialog gets an NguiRootContext wrapping itself, and a view shown while
				// Script.Visible holds.
				Add<NguiRootContext>(dialog.gameObject).SetContext(new ScriptContext(dialog));
				View(dialog.gameObject, "Script.Visible");
			}
			Button(bonus, "B_GetDozerDollars", bonus, "get_dozer_dollars_button_on_click");
			Button(bonus, "B_PrizeBox", bonus, "tap_to_purchase_prize_box_button_on_click");
			Button(bonus, "B_CoinBox", bonus, "tap_to_purchase_coins_box_button_on_click");
			Button(confirmation, "B_GetDozerDollars", confirmation, "get_dozer_dollars_button_on_click");
			Button(confirmation, "B_Confirm", confirmation, "confirm_button_on_click");
			Button(not_enough, "B_GetDozerDollars", not_enough, "get_dozer_dollars_button_on_click");

			// The prize box and coin box sit at the same spot on the machine root and share one
			// spawn point. They cost 5 and 2 dozer dollars.
			GameObject prize_box = Child(machine.root, "PrizeBox", new Vector3(0f, 1.2f, 1.0f));
			ui.prize_box = Add<PrizeBoxBonusItem>(prize_box);
			Set(ui.prize_box, "m_dozer_dollar_cost", 5);
			Set(ui.prize_box, "m_spawn_point", machine.bonus_item_spawn.transform);
			Set(ui.prize_box, "m_prize_particle_system_prefab", prefabs.prize_box_particles);
			Set(ui.prize_box, "m_prize_box_animation", Animation(Child(prize_box, "Box"), "Intro", "Exit"));
			GameObject coin_box_item = Child(machine.root, "CoinBoxBonusItem", new Vector3(0f, 1.2f, 1.0f));
			ui.coin_box = Add<CoinBoxBonusItem>(coin_box_item);
			Set(ui.coin_box, "m_dozer_dollar_cost", 2);
			Set(ui.coin_box, "m_spawn_point", machine.bonus_item_spawn.transform);
			Set(ui.coin_box, "m_coin_box_prefab", prefabs.coin_box);
			Set(ui.bonus_items, "m_bonus_item_confirmation_dialog", ui.bonus_confirmation);
			Set(ui.bonus_items, "m_bonus_item_not_enough_dd_dialog", ui.bonus_not_enough);
			Set(ui.bonus_items, "m_prize_box_bonus_item", ui.prize_box);
			// m_bonus_item and m_prize_box_bonus_item get the same prize box component.
			Set(ui.bonus_items, "m_bonus_item", ui.prize_box);
			Set(ui.bonus_items, "m_coin_box_bonus_item", ui.coin_box);
			Set(screens.menus, "m_social_screen", ui.social);
			Set(screens.menus, "m_bonus_items_popup", ui.bonus_items);

			SceneCoins.BuildPopups(root);

			// The currency bar, the blocker of taps under NGUI's widgets
			Add<ResourceBar>(Child(root, "ResourceBar"));
			SceneScreens.BuildInterfaceContext(root, machine.pan, old_hud.root, new_hud.root);
			GameObject input_blocker = Child(root, "NGUIInputBlocker");
			Add<UIPanel>(input_blocker);
			// The blocker's collider starts disabled.
			Box(input_blocker, new Vector3(10f, 10f, 0.01f)).enabled = false;
			Add<NGUIInputBlocker>(input_blocker);

			// The status message line
			GameObject status = Child(root, "StatusMessage");
			Add<UIPanel>(status);
			Add<StatusMessage>(status);
			Label(status, "Label");

			// The banners: the house ads the ad system rotates, and the "ads removed" one
			GameObject banners = Child(root, "Banners");
			BannerCount banner_count = Add<BannerCount>(banners);
			List<GameObject> house_ads = new List<GameObject>();
			// One house banner per InternalAdType except AdsRemoved, each with its own box and a
			// view on BannerIndex.
			foreach (AdSystem.InternalAdType type in Enum.GetValues(typeof(AdSystem.InternalAdType)))
			{
				if (type == AdSystem.InternalAdType.AdsRemoved) continue;
				GameObject banner = Child(banners, "Banner_" + type);
				Box(banner, new Vector3(1f, 0.2f, 0.01f));
				Set(Add<AdBanner>(banner), "m_internal_ad_type", type);
				View(banner, "BannerIndex");
				house_ads.Add(banner);
			}
			Set(banner_count, "m_internal_banners", house_ads.ToArray());
			GameObject ads_removed = Child(banners, "Banner_AdsRemoved");
			NguiVisibilityBinding ads_removed_binding = Add<NguiVisibilityBinding>(ads_removed);
			// The ads-removed banner's binding path is set directly. AdSystem gets this binding
			// through m_ads_removed_banner_ngui_visibility_binding.
			ads_removed_binding.Path = "BannerIndex";
			Set(ad_system, "m_banner", banners);
			// The banners' context wraps the ad system.
			Add<NguiRootContext>(banners).SetContext(new BannersContext(ad_system));
			GameObject banner_collider = Child(banners, "BannerCollider");
			Box(banner_collider, new Vector3(1f, 0.2f, 0.01f));
			Set(ad_system, "m_banner_collider", banner_collider);
			Set(ad_system, "m_ads_removed_banner_ngui_visibility_binding", ads_removed_binding);
			return ui;
		}

		static IapShop Shop(GameObject parent, string name, ScreenType screen, string display_name, params InAppPurchasing.Product[] products)
		{
			GameObject go = Child(parent, name);
			IapShop shop = Add<IapShop>(go);
			Set(shop, "m_screen_type", screen);
			Set(shop, "m_display_name", display_name);
			IapShopProduct[] list = new IapShopProduct[products.Length];
			for (int i = 0; i < products.Length; i++)
			{
				GameObject product = Child(go, "Product_" + products[i]);
				Box(product, new Vector3(0.3f, 0.2f, 0.01f));
				list[i] = Add<IapShopProduct>(product);
				Set(list[i], "m_product", products[i]);
				// Every product is marked valid on iOS except RemoveAds.
				Set(list[i], "m_valid_on_ios", products[i] != InAppPurchasing.Product.RemoveAds);
				// Each product's Pressed child starts inactive.
				Set(list[i], "m_on_press_game_object", Child(product, "Pressed", Vector3.zero, false));
			}
			Set(shop, "m_products", list);
			return shop;
		}

		static SocialScreen BuildSocial(GameObject ui_root)
		{
			GameObject go = Child(ui_root, "SocialScreen");
			Add<UIPanel>(go);
			SocialScreen social = Add<SocialScreen>(go);
			// The view: shown while the screen is; the tabs' panels while signed in, each in its mode; buttons by their flags
			Add<NguiRootContext>(go).SetContext(new ScriptContext(social));
			// The social root is shown while Script.SocialScreenVisible holds. SignedIn is shown
			// while Script.FacebookLoggedIn holds.
			View(go, "Script.SocialScreenVisible");
			GameObject signed_in = View(Child(go, "SignedIn"), "Script.FacebookLoggedIn");
			Dictionary<SocialScreenModeOptions, GameObject> modes = new Dictionary<SocialScreenModeOptions, GameObject>();
			foreach (SocialScreenModeOptions mode in Enum.GetValues(typeof(SocialScreenModeOptions)))
				modes[mode] = View(Child(signed_in, mode + "Mode"), "Script.SocialScreenMode", (int)mode);
			foreach (string list in new[] { "gift", "invite", "leaderboard" })
			{
				// The three list names map onto the Gifting, Invite and Leaderboard modes.
				GameObject parent = modes[list == "gift" ? SocialScreenModeOptions.Gifting : list == "invite" ? SocialScreenModeOptions.Invite : SocialScreenModeOptions.Leaderboard];
				// The first letter is capitalised, so "gift" gives "GiftScrollList". The field
				// names follow the same word, such as m_gift_scroll_list_panel.
				GameObject panel = Child(parent, char.ToUpperInvariant(list[0]) + list.Substring(1) + "ScrollList");
				UIPanel ui_panel = Add<UIPanel>(panel);
				// Each scroll list clips to a 600 by 400 area at the panel's origin.
				ui_panel.clipRange = new Vector4(0f, 0f, 600f, 400f);
				Set(social, "m_" + list + "_scroll_list_panel", Add<UIDraggablePanel>(panel));
				Set(social, "m_" + list + "_scroll_list_table", Add<UITable>(Child(panel, "Table")));
			}
			Set(social, "m_input_blocker", Child(go, "InputBlocker", Vector3.zero, false));
			GameObject inbox_tab = Button(go, "B_InboxTab", go, "inbox_tab_on_click");
			// The inbox tab button is also the first tab to activate.
			Set(social, "m_first_tab_to_activate", inbox_tab);
			Button(go, "B_GiftingTab", go, "gifting_tab_on_click");
			Button(go, "B_InviteTab", go, "invite_tab_on_click");
			Button(go, "B_LeaderboardTab", go, "leaderboard_tab_on_click");
			Button(go, "B_Exit", go, "exit_button_on_click");
			Button(go, "B_Login", go, "login");
			// These buttons sit inside their mode's child, so they show only in that mode. Some
			// also get a view on a script flag, such as Script.InboxHasGifts.
			View(Button(modes[SocialScreenModeOptions.Inbox], "B_OpenAllGifts", go, "open_all_gifts"), "Script.InboxHasGifts");
			Button(modes[SocialScreenModeOptions.Gifting], "B_SelectAllGifting", go, "select_all_toggle_gifting");
			Button(modes[SocialScreenModeOptions.Invite], "B_SelectAllInviting", go, "select_all_toggle_inviting");
			Button(modes[SocialScreenModeOptions.Gifting], "B_SendGifts", go, "send_gift_to_selected_friends");
			Button(modes[SocialScreenModeOptions.Invite], "B_InviteFriends", go, "invite_selected_friends");
			Button(signed_in, "B_Share", go, "share_button");
			GameObject leaderboard = modes[SocialScreenModeOptions.Leaderboard];
			View(Button(leaderboard, "B_LeaderboardInvite", go, "leaderboard_invite_friends_button_on_click"), "Script.LeaderboardShowInviteFriendsButton");
			View(Button(leaderboard, "B_LeaderboardBrag", go, "leaderboard_brag_button_on_click"), "Script.LeaderboardShowBragButton");
			View(Button(leaderboard, "B_LeaderboardJumpToMe", go, "leaderboard_jump_to_current_user_on_click"), "Script.LeaderboardShowJumpToCurrentButton");
			View(Button(leaderboard, "B_LeaderboardJumpToTop", go, "leaderboard_jump_to_top_button_on_click"), "Script.LeaderboardShowJumpToTopButton");
			SceneSocial.BuildLists(social);
			return social;
		}
	}
}
