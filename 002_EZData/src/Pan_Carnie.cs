/*
 * Side gutter trigger that handles objects falling off the pan edges. OnTriggerEnter sorts each
 * entering object into coin, prize (tag "Trinket"), puzzle piece (tag "Puzzle") or Extra, and each
 * path awards shake points, plays sounds, removes the object or saves it back to play, and raises
 * a static event. Two EZData bool properties drive the gutter popups; only one is shown at a time
 * and only on the Main screen.
 */
using UnityEngine;

public class Pan_Carnie : MonoBehaviour
{
	/// <summary>
	/// Listeners receive the coin type or prize name and the shake points awarded.
	/// </summary>
	public static event System.Action<Coin.Type, int> on_coin_guttered_event = null;
	public static event System.Action<string, int> on_prize_guttered_event = null;
	
	private const int SHAKE_POINTS_FOR_PRIZES = 90;
	
	/// <summary>
	/// The static Property objects let EZData bindings observe the popup flags, and the bool
	/// wrappers read and write them.
	/// </summary>
	public static EZData.Property<bool> GutterCoinPopupActiveProperty { get { return _privateGutterCoinPopupActiveProperty; } }
	private static readonly EZData.Property<bool> _privateGutterCoinPopupActiveProperty = new EZData.Property<bool>();
	public static bool GutterCoinPopupActive
	{
		get { return GutterCoinPopupActiveProperty.GetValue(); }
		set { GutterCoinPopupActiveProperty.SetValue(value); }
	}
	
	public static EZData.Property<bool> GutterPrizePopupActiveProperty { get { return _privateGutterPrizePopupActiveProperty; } }
	private static readonly EZData.Property<bool> _privateGutterPrizePopupActiveProperty = new EZData.Property<bool>();
	public static bool GutterPrizePopupActive
	{
		get { return GutterPrizePopupActiveProperty.GetValue(); }
		set { GutterPrizePopupActiveProperty.SetValue(value); }
	}
	
	private void Awake()
	{
		State.s_pan_carnie_script = this;
	}

	// "sides" Collider trigger
	private void OnTriggerEnter(Collider other_collider)
	{
		if(other_collider == null)
		{
			return;
		}
		
		GameObject other_gameobject = other_collider.gameObject;
		
		Coin coin_script = other_gameobject.GetComponent<Coin>();
		Extra extra_script = other_gameobject.GetComponent<Extra>();
		
		// A Coin component takes priority over the tags, and an Extra is checked last.
		if(coin_script)
		{
			process_coin_guttered(coin_script);
		}
		else if(other_gameobject.tag == "Trinket")
		{
			process_prize_guttered(other_gameobject);
		}
		else if(other_gameobject.tag == "Puzzle")
		{
			process_puzzle_piece_guttered(other_gameobject);
		}
		else if(extra_script != null)
		{
			extra_script.gutter();
		}
	}
	
	/// <summary>
	/// The sound always plays, but popup flags change only on the Main screen, and the coin popup
	/// hides the prize popup.
	/// </summary>
	private void gutter_coin()
	{
		State.s_sound_script.play_sfx(Sound.SoundFX.GutterPrize);
		
		if(Menus.CurrentScreen != ScreenType.Main)
		{
			return;
		}
		
		GutterPrizePopupActive = false;
		GutterCoinPopupActive = true;
	}
	
	private void gutter_prize()
	{
		State.s_sound_script.play_sfx(Sound.SoundFX.GutterPrize);
		
		if(Menus.CurrentScreen != ScreenType.Main)
		{
			return;
		}
		
		GutterPrizePopupActive = true;
		GutterCoinPopupActive = false;
	}
	
	/// <summary>
	/// Only in debug builds, every coin, prize and puzzle piece is fed to OnTriggerEnter through a
	/// coroutine.
	/// </summary>
	public void GUTTER_FIELD_CHEAT()
	{
		if(!Debug.isDebugBuild)
		{
			return;
		}
		
		var gutterables = Pan_Player.get_all_coins();
		gutterables.AddRange(Pan_Player.get_all_prizes());
		gutterables.AddRange(Pan_Player.get_all_puzzles());
		StartCoroutine(Pan_Player.delayed_collision_debug_coroutine(gutterables, OnTriggerEnter));
	}
	
	private void process_coin_guttered(Coin coin_script)
	{
		Coin.Type coin_type = coin_script.CoinType;
		int shake_points = coin_script.ShakePoints;
		
		// can_gutter is passed to add_shake_points and becomes true only for types that show the
		// coin popup.
		bool can_gutter = false;
		// Plain gold coins never get a recovery roll or a popup.
		if(coin_type != Coin.Type.Gold)
		{
			// Random.Range(0, 100) yields 0 to 99 and the test uses <=, so a 10 percent chance
			// passes on 11 of 100 values. A recovered coin returns before any points, removal or
			// event.
			if(Random.Range(0, 100) <= State.get_percent_chance_to_recover_gutter_coin())
			{
				State.s_pan_player_script.process_saved_coin_from_gutter(coin_script);
				return;
			}
			
			// Silver coins get no popup and keep can_gutter false; other types apart from Gold
			// show it.
			if(coin_type != Coin.Type.Silver)
			{
				gutter_coin();
				can_gutter = true;
			}
		}
		
		// Every coin that is not recovered earns its own shake points, gold included.
		State.s_spawner_script.add_shake_points(shake_points, can_gutter, Spawner.ShakePointsTransactionType.GutterCoin, coin_type.ToString());
		State.s_spawner_script.remove_coin(coin_script.gameObject);
		State.s_sound_script.play_sfx(Sound.SoundFX.CoinSideDrop);
		if(on_coin_guttered_event != null)
		{
			on_coin_guttered_event(coin_type, shake_points);
		}
	}
	
	private void process_prize_guttered(GameObject prize_gameobject)
	{
		string prize_name = prize_gameobject.name;
		// Prizes earn a fixed 90 points, awarded before the save check, so saved prizes earn them
		// too.
		int shake_points = SHAKE_POINTS_FOR_PRIZES;
		State.s_spawner_script.add_shake_points(shake_points, true, Spawner.ShakePointsTransactionType.GutterPrize, prize_name.ToString());
		
		// Any positive bonus index saves every prize, with no random roll.
		if(State.s_save_from_sides_bonus_index > 0)
		{
			State.s_pan_player_script.process_saved_prize_from_gutter(prize_gameobject);
			return;
		}
		
		gutter_prize();
		State.s_collections_manager_script.remove_trinket_from_play(prize_gameobject);
		if(on_prize_guttered_event != null)
		{
			on_prize_guttered_event(prize_name, shake_points);
		}
	}
	
	private void process_puzzle_piece_guttered(GameObject puzzle_piece_gameobject)
	{
		// Puzzle pieces show the prize popup but earn no shake points and raise no event.
		gutter_prize();
		State.s_puzzle_manager_script.gutter_puzzle(puzzle_piece_gameobject);
	}
}
