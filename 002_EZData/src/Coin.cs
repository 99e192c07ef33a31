using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
public class Coin : MonoBehaviour
{
	
	public enum Type
	{
		Gold,
		Blue,
		Red,
		Teal,
		Silver,
		Orange,
		GameCenter,
		XP15,
		XP30,
		XP50,
		XP75,
		XP100,
		Giant
	}
	
	[SerializeField]
	private Type m_coin_type;
	
	const float COINS_CLANGING_AFTER_GIANT_COIN_LANDS_SOUND_DELAY = 0.5f;
	const float LOW_END_DEVICE_GOLD_COIN_SCALE = 1.15f;
	const float SPARKLE_EMISSION_DURATION = 2f;
	const float SPARKLE_PARTICLE_LIFETIME = 2f;
	
	const float TEMPORARY_INCREASED_DRAG = 15f;
	
	const float COIN_SHOWER_DRAG_INCREASE = 2f;
	const float COIN_SHOWER_DRAG_INCREASE_BONUS_COIN = 1f;
	const float COIN_SHOWER_EMITTER_NUM_EMISSIONS = 30f;
	
	const float TEMPORARY_DRAG_INCREASE_DURATION = 1f;

	[SerializeField]
	ParticleEmitter m_emitter_fx;
	Rigidbody m_rigid_body;
	[SerializeField]
	Collider m_collider;
	[SerializeField]
	PlatformInt m_shake_points;
	bool m_has_landed = false;
	
	[SerializeField]
	float m_temporary_friction_decrease_amount = 0.1f;
	
	[SerializeField]
	float m_giant_coin_landing_velocity_iphone_tweak = 0.3f;

	public Type CoinType
	{
		get { return m_coin_type; }
		set { m_coin_type = value; }
	}

	public int TypeIndex
	{
		// Matches type_to_index; reordering the enum changes every stored or compared index.
		get { return (int)m_coin_type; }
	}
	
	public bool IsCategoryBasicCoin
	{
		get { return is_category_basic_coin( m_coin_type ); }
	}
	
	public bool IsCategoryXpCoin
	{
		get { return is_category_xp_coin( m_coin_type ); }
	}
	
	public bool HasLanded
	{
		get { return m_has_landed; }
		set { m_has_landed = value; }
	}
	
	public int ShakePoints
	{
		get { return m_shake_points.Value; }
	}
	
	void Awake()
	{
		m_rigid_body = this.rigidbody;
	}

	// Use this for initialization
	void Start ()
	{
		m_rigid_body.useConeFriction = false;
		
		// Non giant coins turn their own Update off; only the giant coin stays enabled.
		if ( !is_coin_type( Type.Giant ) )
		{
			if ( Platform.Iphone == Platforms.platform &&
				 Utility.device_generation <= 2 &&
				 is_coin_type( Coin.Type.Gold ) )
			{
				// as we load in a very turbid coin model for the gold coin - there's lots of rubbish around the rim
				// grab the current scale, and increase a bit for the sides so the OBB/collider helps fill the
				// texel gap on the side of the coin
				Vector3 tempVect3 = transform.localScale;
				// Sets z to an absolute value instead of multiplying, so any scale set on the
				// prefab is replaced.
				tempVect3.z = LOW_END_DEVICE_GOLD_COIN_SCALE;
				transform.localScale = tempVect3;
			}
			
			enabled = false;
		}
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if ( null == m_collider )
		{
			Debug.LogError( "m_collider not hooked up!", this );
		}
		else if ( null == m_collider.material )
		{
			Debug.LogError( "m_collider.material not hooked up!", this );
		}
	}
	
	
	public bool is_coin_type( Type type_in )
	{
		return ( this.m_coin_type == type_in );
	}
	
	public void set_coin_dynamic_friction( float dynamic_friction )
	{
		m_collider.material.dynamicFriction = dynamic_friction;
	}
	
	public void temporarily_decrease_friction( float duration_in_seconds )
	{
		StartCoroutine( temporarily_decrease_friction_coroutine( duration_in_seconds ) );
	}
	
	IEnumerator temporarily_decrease_friction_coroutine( float duration_in_seconds )
	{
		if ( ( null != m_collider) && ( null != m_collider.material ) )
		{
			// Restores the value read at start; overlapping calls can restore the lowered value
			// from an earlier call.
			float original_friction = m_collider.material.dynamicFriction;
			set_coin_dynamic_friction( m_temporary_friction_decrease_amount );
			
			yield return new WaitForSeconds( duration_in_seconds );
			
			// The collider or material can be gone after the wait, for example when the coin is
			// destroyed.
			if ( ( null == m_collider ) || ( null == m_collider.material ) )
				yield break;
			
			set_coin_dynamic_friction( original_friction );
		}
	}
	
	// Gets called from CoinShower
	public void arrive_from_shower( bool bonus_coin )
	{
		StartCoroutine( arrive_from_shower_coroutine( bonus_coin ) );
	}
	
	IEnumerator arrive_from_shower_coroutine( bool bonus_coin )
	{
		// Added then removed by the same amounts rather than saved and restored, so this stacks
		// with other drag changes.
		m_rigid_body.drag += COIN_SHOWER_DRAG_INCREASE;
		if ( bonus_coin )
			m_rigid_body.drag += COIN_SHOWER_DRAG_INCREASE_BONUS_COIN;
		
		float previous_min_emissions = 0f;
		float previous_max_emissions = 0f;
		if ( null != m_emitter_fx )
		{
			m_emitter_fx.emit = true;
			m_emitter_fx.useWorldSpace = true;
			
			// Kept so the emitter returns to its own rates after the 30 particle shower burst.
			previous_min_emissions = m_emitter_fx.minEmission;
			previous_max_emissions = m_emitter_fx.maxEmission;
			
			m_emitter_fx.minEmission = COIN_SHOWER_EMITTER_NUM_EMISSIONS;
			m_emitter_fx.maxEmission = COIN_SHOWER_EMITTER_NUM_EMISSIONS;
		}
		
		yield return new WaitForSeconds( TEMPORARY_DRAG_INCREASE_DURATION );
		
		if ( null != m_emitter_fx )
			m_emitter_fx.emit = false;
		
		m_rigid_body.drag -= COIN_SHOWER_DRAG_INCREASE;
		if ( bonus_coin )
			m_rigid_body.drag -= COIN_SHOWER_DRAG_INCREASE_BONUS_COIN;
		
		// Timing value that should allow the emitter to stop emitting and also for any emitted particle to continue - but not too much that a
		// number of these descendant coins all continue sparkling, giving a bad impression.
		yield return new WaitForSeconds( 0.4f );
		
		if ( null != m_emitter_fx )
		{
			m_emitter_fx.useWorldSpace = false;
						
			m_emitter_fx.minEmission = previous_min_emissions;
			m_emitter_fx.maxEmission = previous_max_emissions;
		}		
	}
	
	// Gets called from CoinMachine as the shower emits from the top
	public void temporarily_increase_drag()
	{
		StartCoroutine( temporarily_increase_drag_coroutine() );
	}
	
	IEnumerator temporarily_increase_drag_coroutine()
	{
		// Restores the drag read at start, which drops any drag change made during the one second
		// wait.
		float original_drag = m_rigid_body.drag;
		m_rigid_body.drag = TEMPORARY_INCREASED_DRAG;
		
		yield return new WaitForSeconds( TEMPORARY_DRAG_INCREASE_DURATION );
		
		m_rigid_body.drag = original_drag;
	}
	
	public void sparkle()
	{
		StartCoroutine( sparkle_coroutine() );
	}
	
	IEnumerator sparkle_coroutine()
	{
		if ( null == m_emitter_fx )
			yield break;
		
		m_emitter_fx.emit = true;
		
		yield return new WaitForSeconds( SPARKLE_EMISSION_DURATION );
		
		if ( null == m_emitter_fx )
			yield break;
		
		// Disable further emissions
		m_emitter_fx.emit = false;
		
		// Need to give a set half the alpha loop duration before we can fade out all particles
		yield return new WaitForSeconds( SPARKLE_PARTICLE_LIFETIME );
			
		if ( null == m_emitter_fx )
			yield break;
		
		// Destroys the emitter object, so a coin sparkles only once; later calls stop at the null
		// check.
		Destroy( m_emitter_fx.gameObject );
	}
	
	public static bool is_category_basic_coin( Type type_in )
	{
		return ( ( type_in == Type.Gold ) );
	}
	
	public static bool is_category_xp_coin( Type type_in )
	{
		// Giant, GameCenter and colour coins other than Gold are in neither category.
		return ( ( type_in == Type.XP15 ) ||
				 ( type_in == Type.XP30 ) ||
				 ( type_in == Type.XP50 ) ||
				 ( type_in == Type.XP75 ) ||
				 ( type_in == Type.XP100 ) );
	}
	
	public static int type_to_index( Type type_in )
	{
		return (int)type_in;
	}
	
	public static Type index_to_type( int index_in )
	{
		// No range check; indexes outside the enum give a value with no named type.
		return (Type)index_in;
	}
	
	public void do_giant_coin_landing_effects()
	{
		StartCoroutine( do_giant_coin_landing_effects_coroutine() );
	}
	
	IEnumerator do_giant_coin_landing_effects_coroutine()
	{
		// Play the giant coin sound immediately in the landing trigger - which works fine for the majority of platforms
		State.s_sound_script.play_sfx( Sound.SoundFX.GiantCoinLanding, 0f );
		
		if ( Platform.Iphone == Platforms.platform )
		{
			// Wait to let the coin fall to the lower section,
			yield return new WaitForSeconds( 0.01f );
			
			// after which, on iOS devices, we give a bit of push in the like forward direction (towards the player/camera) which seems to help
			// make the sound at the precise moment of the landing,
			Vector3 tempVelocity = m_rigid_body.velocity;
			// Pushes along positive z by the inspector tweak, 0.3 by default.
			tempVelocity.z += m_giant_coin_landing_velocity_iphone_tweak;
			m_rigid_body.velocity = tempVelocity;
		}
		
		// Then as the giant coin sound starts to fade out, play the clanging of the falling coins, this sounds more natural than as if there was a second sound playing on top of it
		State.s_sound_script.play_sfx( Sound.SoundFX.ManyCoinsClanging, COINS_CLANGING_AFTER_GIANT_COIN_LANDS_SOUND_DELAY );
	}
	
	public static void play_gift_coin_landing_sound()
	{
		// Unlike GiantFortuneCoin.cs, we don't wait for the rigid body velocity to stop, simply play the landing sound in the trigger
		State.s_sound_script.play_sfx( Sound.SoundFX.GiftCoinLanding, 0f );
	}
}
