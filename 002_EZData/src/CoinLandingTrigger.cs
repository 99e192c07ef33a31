/*
 * Reacts once per coin entering this trigger, choosing effects by coin type; only gold coins get
 * the friction change and the bonus call.
 */
using UnityEngine;

public class CoinLandingTrigger : MonoBehaviour {
	const float SECONDS_TO_DECREASE_FRICTION = 1f;
	
	void OnTriggerEnter(Collider OtherCollider)
	{
		Coin landed_coin = OtherCollider.GetComponent<Coin>();
		if ( null == landed_coin )
			return;
		
		if ( landed_coin.HasLanded )
			return;
		
		if ( landed_coin.is_coin_type( Coin.Type.Giant ) )
		{
			State.s_spawner_script.do_earthquake();
			
			landed_coin.do_giant_coin_landing_effects();
		}
		else if ( landed_coin.is_coin_type( Coin.Type.Orange ) )
		{
			Coin.play_gift_coin_landing_sound();
		}
		else if ( landed_coin.IsCategoryBasicCoin )
		{
			if ( Platform.Iphone == Platforms.platform )
				landed_coin.temporarily_decrease_friction( SECONDS_TO_DECREASE_FRICTION );
			
			State.s_sound_script.play_random_coin_landing_sound();
			
			State.s_spawner_script.silver_coin_collection_bonus( landed_coin );
		}
		
		// Set for every coin type, so later trigger entries by the same coin return early.
		landed_coin.HasLanded = true;
	}
}
