/*
 * One configurable reward given when a level is completed. The inspector picks a Type and a sprite
 * name, and give_bonus dispatches on the type to the matching action on the coin wall, the spawner
 * or the Progression passed to init. It also holds a count of how many times this bonus has been
 * awarded, which an outside caller sets and reads.
 */
using System;
using UnityEngine;

public class LevelBonus : MonoBehaviour 
{	
	/*****************
	 * 	PUBLIC ENUM
	*******************/
	
	public enum Type 
	{
		/// <summary>
		/// Default marks a bonus that has not been set up, and give_bonus logs it like any type it
		/// has no case for.
		/// </summary>
		Default,
		CoinWall,
		CoinShower,
		GiantCoin,
		SilverCoins,
		RegenLimit,
		GiftCoin
	}
	
	/*****************
	 * 	SERIALIZABLES
	*******************/
	
	[SerializeField] private Type m_bonus_type;
	[SerializeField] private string m_sprite_name 	= string.Empty;
	
	/*****************
	 * 	INSTANCE DATA
	*******************/
	
	int m_total_bonuses_rewarded;
	/// <summary>
	/// This is only used by the RegenLimit bonus, so init must run before give_bonus for that type.
	/// </summary>
	Progression m_progression;
	
	/*****************
	 * 	PRIVATE FUNCTIONS
	*******************/		

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{		
		if (m_bonus_type == Type.Default)
		{
			Debug.LogError ("m_bonus_type not setup", this);
		}

		if (string.IsNullOrEmpty (m_sprite_name))
		{
			Debug.LogError("m_sprite_name is null or empty", this);
		}
	}
	
	/*****************
	 * 	PUBLIC FUNCTIONS
	*******************/	

	public void init(Progression progression)
	{
		m_progression = progression;
	}
	
	public Type get_bonus_type()
	{
		return m_bonus_type;
	}
	
	public int get_total_bonuses_rewarded()
	{
		return m_total_bonuses_rewarded;
	}

	public void set_total_bonuses_rewarded(int total_rewards)
	{
		m_total_bonuses_rewarded = total_rewards;
	}

	public void give_bonus()
	{

		switch (m_bonus_type)
		{

			case LevelBonus.Type.CoinWall:
				do_coin_wall_bonus();
				break;
			case LevelBonus.Type.CoinShower:
				do_coin_shower_bonus ();
				break;
			case LevelBonus.Type.GiantCoin:
				do_giant_coin_bonus();
				break;
			case LevelBonus.Type.SilverCoins:
				do_silver_coin_bonus();
				break;
			case LevelBonus.Type.RegenLimit:
				do_regen_limit_bonus();
				break;
			case LevelBonus.Type.GiftCoin:
				do_gift_coin_bonus();
				break;
			default:
				Debug.LogError("no bonus setup for " + m_bonus_type.ToString(), this);
				break;
				
		}
	}
	
	private static void do_coin_wall_bonus()
	{
		// The wall is looked up by name on every award, and if the object or its CoinWall
		// component is missing, the bonus quietly does nothing.
		GameObject coin_wall_go = GameObject.Find(CoinWall.COIN_WALL_ID);
		if (coin_wall_go != null)
		{
			CoinWall coin_wall = coin_wall_go.GetComponent<CoinWall>();
			if (coin_wall != null)
			{
				coin_wall.activate();
			}
		}

	}

	private static void do_coin_shower_bonus()
	{
		// The spawner bonuses go through the static State.s_spawner_script, which must be set
		// before any of them is given.
		State.s_spawner_script.coin_shower();
	}
	
	private static void do_giant_coin_bonus()
	{
		State.s_spawner_script.spawn_giant_coin();
	}
	
	private static void do_silver_coin_bonus()
	{
		State.s_spawner_script.perform_level_bonus_silver_coin();
	}

	private void do_regen_limit_bonus()
	{
		m_progression.enqueue_regen_limit_popup();
	}
	
	private static void do_gift_coin_bonus()
	{
		State.s_spawner_script.apply_gift_coin_effect();
	}

	public string get_sprite_name()
	{
		return m_sprite_name;
	}
}
