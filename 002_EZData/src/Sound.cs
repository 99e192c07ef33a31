/*
 * Plays game sound effects through one shared AudioSource and keeps the player's volume setting in
 * PlayerPrefs. Awake registers the component in State, builds a clip table indexed by the SoundFX
 * enum, then migrates old volume preferences and applies the saved volume. Callers pick effects by
 * enum value. Playback can be delayed through a coroutine, scaled per call, or picked at random
 * from the three coin drop or three coin landing variants.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class Sound : MonoBehaviour
{
	//adding a new sound effect means updating 3 things.
	public enum SoundFX
	{
		//gameplay
		Sell = 0,
		LevelUp,
		MaxCoinsPlaced,
		CannotSell,
		CollectionRelocked,
		CollectionUnlocked,
		TierUpgrade,
		CannotActivate,
		CoinDrop1,
		CoinDrop2,
		CoinDrop3,
		CoinLandingA,
		CoinLandingB,
		CoinLandingC,
		CoinSideDrop,
		GiantCoinLanding,
		GiftCoinLanding,
		ManyCoinsClanging,
		Barriers,
		CreateSpecialCoin,
		GiantCoinFalling,
		NewPrizeAppears,
		CoinRegenerating,
		PrizeReceived,
		GutterPrize,
		CoinGift,
		
		//gameplay prizebox
		PrizeBox,
		CoinBox,
	};
	
	[SerializeField] private AudioClip SFX_COIN_DROP_1;
	[SerializeField] private AudioClip SFX_COIN_DROP_2;
	[SerializeField] private AudioClip SFX_COIN_DROP_3;
	[SerializeField] private AudioClip SFX_SELL;
	[SerializeField] private AudioClip SFX_BARRIERS;
	[SerializeField] private AudioClip SFX_CREATE_SPECIAL_COIN;
	[SerializeField] private AudioClip SFX_COIN_SIDE_DROP;
	[SerializeField] private AudioClip SFX_GIANT_COIN_FALLING;
	[SerializeField] private AudioClip SFX_GIANT_COIN_LANDING;
	[SerializeField] private AudioClip SFX_GIFT_COIN_LANDING;
	[SerializeField] private AudioClip SFX_NEW_COIN_LANDING_A;			
	[SerializeField] private AudioClip SFX_NEW_COIN_LANDING_B;			
	[SerializeField] private AudioClip SFX_NEW_COIN_LANDING_C;			
	[SerializeField] private AudioClip SFX_MANY_COINS_CLANGING;
	[SerializeField] private AudioClip SFX_MAX_COINS_PLACED;			// Coins / Gift boxes can't be placed.
	[SerializeField] private AudioClip SFX_NEW_PRIZE_APPEARS;
	[SerializeField] private AudioClip SFX_CANT_SELL;
	[SerializeField] private AudioClip SFX_COIN_REGENERATING;			
	[SerializeField] private AudioClip SFX_PRIZE_RECIEVED;
	[SerializeField] private AudioClip SFX_COLLECTION_RELOCKED;
	[SerializeField] private AudioClip SFX_GUTTER_PRIZE;
	[SerializeField] private AudioClip SFX_COLLECTION_UNLOCKED;
	[SerializeField] private AudioClip SFX_COIN_GIFT;
	[SerializeField] private AudioClip SFX_LEVEL_UP;
	[SerializeField] private AudioClip SFX_TIER_UPGRADE;
	

	[SerializeField] private AudioClip SFX_PRIZE_BOX;				
	[SerializeField] private AudioClip m_coin_box;
	
	[SerializeField] private AudioClip m_cannot_activate;				
	
	
	/// <summary>
	/// Filled in setup_audio_array with 28 clips in SoundFX order.
	/// </summary>
	private AudioClip[] m_sounds;
	
	/// <summary>
	/// Static, so every Sound instance and the Volume property share the source assigned by the
	/// latest Awake.
	/// </summary>
	private static AudioSource s_audio_source = null;
	/// <summary>
	/// Cache of the last value set through Volume; it is public, so writing it directly bypasses
	/// both the AudioSource and PlayerPrefs.
	/// </summary>
	public  static float       s_volume;

	/// <summary>
	/// Setting Volume writes the value to the AudioSource, saves it under the current preference
	/// key and caches it. It must only be set once Awake has assigned s_audio_source.
	/// </summary>
	public static float Volume
	{
		get { return s_volume; }
		set
		{
			s_audio_source.volume = value;
			PlayerPrefs.SetFloat( VOLUME_PLAYER_PREF, value );
			s_volume = value;
		}
	}
	
	 /// <summary>
	 /// The Conditional attribute drops calls to this method from builds without UNITY_EDITOR. Each
	 /// missing clip is logged with this component as context.
	 /// </summary>
	 [System.Diagnostics.Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if( s_audio_source == null ) { Debug.LogError( "s_audio_source not hooked up.", this );		}
		
		//GAMEPLAY
		if( SFX_COIN_DROP_1   == null ) { Debug.LogError( "SFX_COIN_DROP_1 not hooked up.", this ); }
		if( SFX_COIN_DROP_2   == null ) { Debug.LogError( "SFX_COIN_DROP_2 not hooked up.", this ); }
		if( SFX_COIN_DROP_3   == null ) { Debug.LogError( "SFX_COIN_DROP_3 not hooked up.", this ); }
		if( SFX_SELL		  == null ) { Debug.LogError( "SFX_SELL not hooked up.", this );		}
		if( SFX_BARRIERS	  == null ) { Debug.LogError( "SFX_BARRIERS not hooked up.", this );	}
		if( SFX_CREATE_SPECIAL_COIN	== null ) { Debug.LogError( "SFX_CREATE_SPECIAL_COIN not hooked up.", this );	}
		if( SFX_COIN_SIDE_DROP	== null ) { Debug.LogError( "SFX_COIN_SIDE_DROP not hooked up.", this );	}
		if( SFX_GIANT_COIN_FALLING	== null ) { Debug.LogError( "SFX_GIANT_COIN_FALLING not hooked up.", this );	}
		if( SFX_GIANT_COIN_LANDING	== null ) { Debug.LogError( "SFX_GIANT_COIN_LANDING not hooked up.", this );	}
		if( SFX_GIFT_COIN_LANDING	== null ) { Debug.LogError( "SFX_GIFT_COIN_LANDING not hooked up.", this );	}
		if( SFX_NEW_COIN_LANDING_A   == null ) { Debug.LogError( "SFX_NEW_COIN_LANDING_A not hooked up.", this ); }
		if( SFX_NEW_COIN_LANDING_B   == null ) { Debug.LogError( "SFX_NEW_COIN_LANDING_B not hooked up.", this ); }
		if( SFX_NEW_COIN_LANDING_C   == null ) { Debug.LogError( "SFX_NEW_COIN_LANDING_C not hooked up.", this ); }
		if( SFX_MANY_COINS_CLANGING	 == null ) { Debug.LogError( "SFX_MANY_COINS_CLANGING not hooked up.", this ); }
		if( SFX_MAX_COINS_PLACED	== null ) { Debug.LogError( "SFX_MAX_COINS_PLACED not hooked up.", this );	}
		if( SFX_NEW_PRIZE_APPEARS	== null ) { Debug.LogError( "SFX_NEW_PRIZE_APPEARS not hooked up.", this );	}
		if( SFX_CANT_SELL		== null ) { Debug.LogError( "SFX_CANT_SELL not hooked up.", this );		}
		if( SFX_COIN_REGENERATING	== null ) { Debug.LogError( "SFX_COIN_REGENERATING not hooked up.", this );	}
		if( SFX_PRIZE_RECIEVED == null ) { Debug.LogError( "SFX_PRIZE_RECIEVED not hooked up.", this ); }
		if( SFX_COLLECTION_RELOCKED	== null ) { Debug.LogError( "SFX_COLLECTION_RELOCKED not hooked up.", this );	}
		if( SFX_GUTTER_PRIZE == null ) { Debug.LogError( "SFX_GUTTER_PRIZE not hooked up.", this ); }
		if( SFX_COLLECTION_UNLOCKED	== null ) { Debug.LogError( "SFX_COLLECTION_UNLOCKED not hooked up.", this );	}
		if( SFX_COIN_GIFT == null ) { Debug.LogError( "SFX_COIN_GIFT not hooked up.", this ); }
		if( SFX_LEVEL_UP		== null ) { Debug.LogError( "SFX_LEVEL_UP not hooked up.", this );		}
		if( SFX_TIER_UPGRADE	== null ) { Debug.LogError( "SFX_TIER_UPGRADE not hooked up.", this );	}
		
		
		if( SFX_PRIZE_BOX	== null ) { Debug.LogError( "SFX_PRIZE_BOX not hooked up.", this );	}
		if( m_coin_box		== null ) { Debug.LogError( "m_coin_box not hooked up.", this );	}
		
		if( m_cannot_activate	== null ) { Debug.LogError( "cannot_activate is null", this );		}
	}

	void Awake()
	{
		State.s_sound_script = this;
		// The audio source must be assigned before load_saved_volume_level, because the Volume
		// setter writes to it.
		s_audio_source 	= GetComponent<AudioSource>();
		
		setup_audio_array();
		load_saved_volume_level();
	}
	
	/// <summary>
	/// Converts preferences from older formats once, deleting each legacy key after use so later
	/// launches skip it.
	/// </summary>
	void update_legacy_values()
	{
		if( PlayerPrefs.HasKey( SOUND_ENABLED_LEGACY_PLAYER_PREF ) )
		{
			int sound_onoff = PlayerPrefs.GetInt( SOUND_ENABLED_LEGACY_PLAYER_PREF, 1 );
			// A stored off switch becomes volume 0.
			if (sound_onoff == 0)
			{
				PlayerPrefs.SetFloat( VOLUME_PLAYER_PREF, 0.0f );
			}

			PlayerPrefs.DeleteKey( SOUND_ENABLED_LEGACY_PLAYER_PREF );
		}

		// This runs after the on/off step, so when both legacy keys exist the converted volume
		// wins: off plus a legacy volume of 5 ends as 0.5.
		if( PlayerPrefs.HasKey( VOLUME_LEGACY_PLAYER_PREF ) )
		{
			// Legacy volume was an integer scaled by 0.1, so 7 becomes 0.7.
			PlayerPrefs.SetFloat( VOLUME_PLAYER_PREF, PlayerPrefs.GetInt( VOLUME_LEGACY_PLAYER_PREF ) * LEGACY_VOLUME_SETTING_SCALE );
			PlayerPrefs.DeleteKey( VOLUME_LEGACY_PLAYER_PREF );
		}
	}

	void load_saved_volume_level()
	{
		update_legacy_values();

		// Without a saved value the default of 0.7 is applied and, through the setter, saved.
		Volume = PlayerPrefs.GetFloat( VOLUME_PLAYER_PREF, DEFAULT_VOLUME_LEVEL );
	}

	void setup_audio_array()
	{
		// Order must match SoundFX exactly, since entries are looked up by the enum's integer
		// value.
		m_sounds = new AudioClip[]{	SFX_SELL,
									SFX_LEVEL_UP,
		                            SFX_MAX_COINS_PLACED,
									SFX_CANT_SELL,
									SFX_COLLECTION_RELOCKED,
									SFX_COLLECTION_UNLOCKED,
									SFX_TIER_UPGRADE,
									m_cannot_activate,
									SFX_COIN_DROP_1,
									SFX_COIN_DROP_2,
									SFX_COIN_DROP_3,
									SFX_NEW_COIN_LANDING_A,
									SFX_NEW_COIN_LANDING_B,
									SFX_NEW_COIN_LANDING_C,
									SFX_COIN_SIDE_DROP,
									SFX_GIANT_COIN_LANDING,
									SFX_GIFT_COIN_LANDING,
									SFX_MANY_COINS_CLANGING,
									SFX_BARRIERS,
									SFX_CREATE_SPECIAL_COIN,
									SFX_GIANT_COIN_FALLING,
									SFX_NEW_PRIZE_APPEARS,
									SFX_COIN_REGENERATING,
									SFX_PRIZE_RECIEVED,
									SFX_GUTTER_PRIZE,
									SFX_COIN_GIFT,
									SFX_PRIZE_BOX,
									m_coin_box };
	}

	public void play_sfx( SoundFX sound_to_play, float delay = 0.0f )
	{
		// The check uses State.s_game_volume, not Volume, and is repeated when a delayed sound
		// finally plays.
		if (Mathf.Approximately(State.s_game_volume, 0.0f)) return;

		if (delay > 0.0f)
		{
			StartCoroutine(play_sfx_with_delay_coroutine(sound_to_play, delay));
		}
		else
		{
			// PlayOneShot lets several effects overlap on the one source.
			s_audio_source.PlayOneShot( m_sounds[(int) sound_to_play] );
		}
	}
	
	/// <summary>
	/// The coroutine runs on this component, so deactivating or destroying its object stops pending
	/// delayed sounds.
	/// </summary>
	IEnumerator play_sfx_with_delay_coroutine(SoundFX sound_to_play, float delay)
	{
		yield return new WaitForSeconds(delay);
		play_sfx(sound_to_play);
	}

	/// <summary>
	/// Unlike play_sfx, this ignores State.s_game_volume and never delays. volume_scale multiplies
	/// the source volume, and zero or negative scales play nothing.
	/// </summary>
	public void play_sfx_custom_volume( SoundFX sound_to_play, float volume_scale )
	{
		if (volume_scale <= 0.0f) return;

		s_audio_source.PlayOneShot( m_sounds[(int) sound_to_play], volume_scale );
	}
	
	public void play_random_coin_drop_sound()
	{
		// Integer Random.Range excludes the upper bound, so 0, 1 and 2 are equally likely and each
		// maps to one variant.
		int random_sound = Random.Range(0, 3);
		if (random_sound == 0)
		{
			play_sfx(SoundFX.CoinDrop1);
		}
		else if (random_sound == 1)
		{
			play_sfx(SoundFX.CoinDrop2);
		}
		else
		{
			play_sfx(SoundFX.CoinDrop3);
		}
	}

	public void play_random_coin_landing_sound()
	{
		// Same three-way pick as the drop sounds, over the landing variants.
		int random_sound = Random.Range(0, 3);
		if (random_sound == 0)
		{
			play_sfx(SoundFX.CoinLandingA);
		}
		else if (random_sound == 1)
		{
			play_sfx(SoundFX.CoinLandingB);
		}
		else
		{
			play_sfx(SoundFX.CoinLandingC);
		}
	}

	private const string SOUND_ENABLED_LEGACY_PLAYER_PREF	= "sound_onoff";
	private const string VOLUME_LEGACY_PLAYER_PREF			= "volume";

	/// <summary>
	/// The float setting uses a different key from the legacy integer volume, so old saves are only
	/// read through the migration.
	/// </summary>
	private const string VOLUME_PLAYER_PREF = "volume2";
	private const float LEGACY_VOLUME_SETTING_SCALE = 0.1f;
	private const float DEFAULT_VOLUME_LEVEL = 0.7f;
}
