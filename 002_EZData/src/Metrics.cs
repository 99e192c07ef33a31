/*
 * Turns gameplay, economy, purchase, ad, social and A/B-test events raised elsewhere into
 * analytics records, each written by one MetricsManager.log_event call. Judging by how
 * on_kontagent_ab_case forwards its data, the arguments are, in order: event name, subtype 1,
 * subtype 2, subtype 3, value and context. Awake subscribes the handlers to static events, and
 * init separately hooks the offer-wall manager's instance event. Each handler builds an event name
 * by adding a suffix constant to a name from the event, or by zero-padding a number, and usually
 * passes Progression.CurrentLevelString as context. The class keeps no state of its own, so every
 * value it logs comes from the event arguments or from static game state read when the event
 * fires.
 */
using UnityEngine;
using System;

/// <summary>
/// Must sit on a GameObject so Unity calls Awake, where the subscriptions are made. Every handler
/// is private and is reached only through those subscriptions or through init.
/// </summary>
public class Metrics : MonoBehaviour
{

#region Constants

	// =============================
	// Main Event Subtypes
	// =============================
	
	private const string STATS_SUBTYPE_1 								= "Stats";
	/// <summary>
	/// These values go in the subtype 1 slot, the top-level category. For example, Stats covers XP
	/// and level events, and DozerDollarEconomy covers both dozer dollar earning and spending.
	/// </summary>
	private const string COIN_ECONOMY_SUBTYPE_1 						= "CoinEconomy";
	private const string DOZER_DOLLAR_ECONOMY_SUBTYPE_1 				= "DozerDollarEconomy";
	private const string PRIZES_SUBTYPE_1 								= "Prizes";
	private const string COLLECTION_BONUS_SUBTYPE_1 							= "CollectionBonus";
	private const string PUZZLES_SUBTYPE_1 								= "Puzzles";
	private const string MONETIZATION_SUBTYPE_1 						= "Monetization";
	private const string SOCIAL_SUBTYPE_1 								= "Social";
	private const string AB_TEST_SUBTYPE_1 								= "ABTest";
	private const string UI_SUBTYPE_1									= "UI";
	
	// =============================
	// Event Name Sufixes
	// =============================
	
	private const string SUFFIX_COLLECTED 								= "_Collected";
	/// <summary>
	/// Each suffix is appended to a name supplied by the event to form the event name. A piece
	/// named Rocket that is collected is logged as Rocket_Collected.
	/// </summary>
	private const string SUFFIX_COMPLETED 								= "_Completed";
	private const string SUFFIX_REWARD									= "_Reward";
	private const string SUFFIX_UNLOCKED 								= "_Unlocked";
	private const string SUFFIX_SPAWNED 								= "_Spawned";
	private const string SUFFIX_LOST 									= "_Lost";
	private const string SUFFIX_GUTTER									= "_Gutter";
	private const string SUFFIX_PRESSED									= "_Pressed";

	// =============================
	// Misc
	// =============================
	
	private const string PRIZE_COLLECTED					= "PrizeCollected";
	private const string PUZZLE_PIECE_COLLECTED				= "PuzzlePieceCollected";
	private const string PUZZLE_REWARD						= "PuzzleReward";
	private const string PROMO								= "Promo";
	private const string IAP								= "IAP";
	
	// =============================
	// Level Up constants
	// =============================

	private const string LEVEL_UP_EVENT_NAME_PREFIX						= "Level_";
	/// <summary>
	/// The level-up name is prefix, three-digit level and suffix, so level 7 becomes
	/// Level_007_Completed.
	/// </summary>
	private const string LEVEL_UP_EVENT_NAME_SUFFIX						= "_Completed";
	private const string LEVEL_UP_EVENT_SUBTYPE_2						= "LevelUp";

	private const string LEVELS_EVENT_NAME_PREFIX						= "Level_";
	private const string LEVELS_EVENT_SUBTYPE_2							= "Levels";
	/// <summary>
	/// The Levels pair of events shares one name pattern and one subtype. These value strings mark
	/// which record is the level being left (-1) and which is the level reached (1).
	/// </summary>
	private const string LEVELS_EVENT_VALUE_OLD_LEVEL					= "-1";
	private const string LEVELS_EVENT_VALUE_NEW_LEVEL					= "1";
	
	private const string PREFIX_LEVEL									= "Level_";
	
	// =============================
	// XP Earned constants
	// =============================

	private const string XP_EARNED_SUBTYPE_2								= "XPEarned";
	
	/// <summary>
	/// All XP records share the XPEarned subtype 2 and are told apart by subtype 3, which names the
	/// source. Coin, prize and piece names take _Collected, while puzzle boards take _Reward.
	/// </summary>
	private const string COIN_XP_EARNED_EVENT_NAME_SUFFIX					= SUFFIX_COLLECTED;
	private const string COIN_XP_EARNED_SUBTYPE_3							= "CoinCollected";

	private const string PRIZE_XP_EARNED_EVENT_NAME_SUFFIX					= SUFFIX_COLLECTED;
	private const string PRIZE_XP_EARNED_SUBTYPE_3							= PRIZE_COLLECTED;
	
	private const string PUZZLE_XP_EARNED_EVENT_NAME_SUFFIX					= SUFFIX_COLLECTED;
	private const string PUZZLE_XP_EARNED_SUBTYPE_3							= PUZZLE_PIECE_COLLECTED;
	
	private const string PUZZLE_BOARD_XP_EARNED_EVENT_NAME_SUFFIX			= SUFFIX_REWARD; 
	private const string PUZZLE_BOARD_XP_EARNED_SUBTYPE_3					= PUZZLE_REWARD;
	
	// =============================
	// Regen Limit constants
	// =============================

	private const string REGEN_LIMIT_EVENT_NAME_PREFIX					= "RegenLimit_";
	/// <summary>
	/// Regen limit event names are the prefix plus State.RegenLimitString. Subtype 3 records
	/// whether leveling raised the limit or a prize line tier moved it up or down.
	/// </summary>
	private const string REGEN_LIMIT_EVENT_SUBTYPE_2					= "RegenLimit";
	private const string LEVEL_REGEN_LIMIT_INCREASED_EVENT_SUBTYPE_3	= "RegenLimitIncreasedLeveling";
	private const string PRIZE_REGEN_LIMIT_INCREASED_EVENT_SUBTYPE_3	= "RegenLimitIncreasedPrizeline";
	private const string PRIZE_REGEN_LIMIT_DECREASED_EVENT_SUBTYPE_3	= "RegenLimitDecreasedPrizeline";	

	// =============================
	// Coin Earned constants
	// =============================
	
	private const string COIN_EARNED_SUBTYPE_2								= "CoinEarned";
	
	/// <summary>
	/// Coins bought in-app are logged as the product type plus this suffix, under
	/// CoinEconomy/CoinEarned with subtype 3 IAP.
	/// </summary>
	private const string IAP_COIN_EARNED_EVENT_NAME_SUFFIX					= "_Purchased";
	private const string IAP_COIN_EARNED_SUBTYPE_3							= "IAP";

	// =============================
	// Dozer Dollars Earned
	// =============================
	
	private const string DOZER_DOLLAR_EARNED_SUBTYPE_2						= "DozerDollarsEarned";
	
	private const string IAP_DOZER_DOLLAR_EARNED_SUBTYPE_3					= "IAP";
	private const string IAP_DOZER_DOLLAR_EARNED_EVENT_NAME_SUFFIX			= "_Purcashed";
	
	/// <summary>
	/// In on_dozer_dollar_earned, the puzzle board, puzzle piece, notification and ValneRo earn
	/// types each pair one of these subtype 3 values with the suffix declared beside it.
	/// </summary>
	private const string PUZZLE_BOARD_DOZER_DOLLAR_EARNED_SUBTYPE_3			= "PuzzleReward";
	private const string PUZZLE_BOARD_DOZER_DOLLAR_EARNED_EVENT_NAME_SUFFIX	= SUFFIX_REWARD;
	
	private const string PUZZLE_PIECE_DOZER_DOLLAR_EARNED_SUBTYPE_3			= "RidePieceReward";
	private const string PUZZLE_PIECE_DOZER_DOLLAR_EARNED_EVENT_NAME_SUFFIX	= SUFFIX_COLLECTED;

	private const string NOTIFICATION_DOZER_DOLLAR_EARNED_SUBTYPE_3			= "Notifications";
	private const string NOTIFICATION_DOZER_DOLLAR_EARNED_EVENT_NAME_SUFFIX	= SUFFIX_REWARD;

	private const string VALNERO_DOZER_DOLLAR_EARNED_SUBTYPE_3			= PROMO;
	private const string VALNERO_DOZER_DOLLAR_EARNED_EVENT_NAME_SUFFIX	= SUFFIX_REWARD;
	
	/// <summary>
	/// Used with the UI subtype 1 for every menu button press reported by Menus.
	/// </summary>
	private const string BUTTON_PRESSED_SUBTYPE_2							= "ButtonPress";

	// =============================
	// Dozer Dollars Spent
	// =============================
	
	private const string DOZER_DOLLAR_SPENT_SUBTYPE_2						= "DozerDollarsSpent";
	
	/// <summary>
	/// on_dozer_dollar_spent pairs each spend type with one of these subtype 3 / suffix pairs. The
	/// unlock cases share the _Unlocked suffix and differ only by subtype 3.
	/// </summary>
	private const string UNLOCK_PUZZLE_DOZER_DOLLAR_SPENT_SUBTYPE_3			= "UnlockPuzzle";
	private const string UNLOCK_PUZZLE_DOZER_DOLLAR_SPENT_EVENT_NAME_SUFFIX	= SUFFIX_UNLOCKED;
	
	private const string SPAWN_PUZZLE_DOZER_DOLLAR_SPENT_SUBTYPE_3			= "SpawnPuzzlePiece";
	private const string SPAWN_PUZZLE_DOZER_DOLLAR_SPENT_EVENT_NAME_SUFFIX	= SUFFIX_SPAWNED;

	private const string UNLOCK_PRIZE_TIERS_UNLOCK_DOZER_DOLLAR_SPENT_SUBTYPE_3			= "UnlockTierLimit";
	private const string UNLOCK_PRIZE_TIERS_UNLOCK_DOZER_DOLLAR_SPENT_EVENT_NAME_SUFFIX	= SUFFIX_UNLOCKED;

	private const string BONUS_ITEM_DOZER_DOLLAR_SPENT_SUBTYPE_3						= "BonusItem";
	private const string BONUS_ITEM_DOZER_DOLLAR_SPENT_EVENT_NAME_SUFFIX				= "_Used";

	// =============================
	// Prize Collected And Lost
	// =============================
	
	private const string PRIZE_SPAWNED_SUBTYPE_2								= "PrizeSpawned";
	/// <summary>
	/// A spawned prize is logged as its space-stripped name plus _Spawned. Subtype 3 is one of
	/// these three values, chosen from the spawn type.
	/// </summary>
	private const string PRIZE_SPAWNED_EVENT_NAME_SUFFIX						= SUFFIX_SPAWNED;
	private const string NORMAL_PRIZE_SPAWNED_SUBTYPE_3							= "Normal";
	private const string GIANT_COIN_PRIZE_LINE_PRIZE_SPAWNED_SUBTYPE_3			= "GiantCoin";
	private const string BONUS_ITEM_PRIZE_BOX_PRIZE_SPAWNED_SUBTYPE_3 			= "BonusItemPrizeBox";

	private const string PRIZE_COLLECTED_SUBTYPE_2								= PRIZE_COLLECTED;
	private const string PRIZE_COLLECTED_EVENT_NAME_SUFFIX						= SUFFIX_COLLECTED;

	/// <summary>
	/// A saved gutter prize and a lost one both sit under the Prizes subtype 1. Subtype 2 and the
	/// suffix tell them apart.
	/// </summary>
	private const string GUTTER_PRIZE_SAVED_SUBTYPE_2							= "GutterPrizeCollected";
	private const string GUTTER_PRIZE_SAVED_EVENT_NAME_SUFFIX					= SUFFIX_COLLECTED;
	
	private const string GUTTER_PRIZE_LOST_SUBTYPE_2							= "GutterPrizeLost";
	private const string GUTTER_PRIZE_LOST_EVENT_NAME_SUFFIX					= SUFFIX_LOST;
	
	// =============================
	// Unlock Tier Limit
	// =============================
	
	private const string UNLOCK_TIER_LIMIT_EVENT_NAME					= "UnlockedBonus";
	/// <summary>
	/// Tier change events are named Rank_ plus the new tier as two digits. The fixed UnlockedBonus
	/// name is used only by on_unlock_tier_limit.
	/// </summary>
	private const string UNLOCK_TIER_LIMIT_EVENT_NAME_PREFIX			= "Rank_";
	private const string TIER_INCREASED_SUBTYPE_3						= "Increased";
	private const string TIER_DECREASED_SUBTYPE_3						= "Decreased";	

	// =============================
	// Puzzle Piece
	// =============================
	
	private const string PUZZLE_SPAWNED_SUBTYPE_2											= "PuzzlePieceSpawned";
	private const string PUZZLE_SPAWNED_EVENT_NAME_SUFFIX									= SUFFIX_SPAWNED;

	private const string PUZZLE_COLLECTED_SUBTYPE_2											= PUZZLE_PIECE_COLLECTED;
	private const string PUZZLE_COLLECTED_EVENT_NAME_SUFFIX									= SUFFIX_COLLECTED;

	private const string PUZZLE_GUTTERED_SUBTYPE_2											= "PuzzlePieceLost";
	private const string PUZZLE_GUTTERED_EVENT_NAME_SUFFIX									= SUFFIX_LOST;
	
	// =============================
	// Internal Ad
	// =============================
	private const string INTERNAL_AD_DISPLAYED_EVENT_NAME_SUFFIX	= "_Displayed";
	private const string INTERNAL_AD_TAPPED_EVENT_NAME_SUFFIX	= "_ClickedThrough";
	
	private const string INTERNAL_AD_SUBTYPE_2 					= "InternalAd";
	
	/// <summary>
	/// Displays and taps of the same ad share the InternalAd subtype 2 and differ in both suffix
	/// and subtype 3.
	/// </summary>
	private const string INTERNAL_AD_DISPLAYED_SUBTYPE_3		= "InternalAdDisplayed";
	private const string INTERNAL_AD_TAPPED_SUBTYPE_3			= "InternalAdClickthrough";
	
	// =============================
	// In App Purchasing
	// =============================
	
	private const string PURCHASE_ATTEMPTED_EVENT_NAME_SUFFIX					= "_Attemped";
	private const string PURCHASE_ATTEMPTED_SUBTYPE_2							= "PurchaseAttempted";
	private const string PURCHASE_COMPLETED_EVENT_NAME_SUFFIX					= "_Completed";
	private const string PURCHASE_COMPLETED_SUBTYPE_2							= "PurchaseCompleted";
	/// <summary>
	/// Purchase failures always use this one event name. The failure type constants fill subtype 2
	/// and separate real failures from cancellations.
	/// </summary>
	private const string PURCHASE_FAILED_EVENT_NAME								= "PurchaseFailure";
	private const string PURCHASE_FAILED_TYPE_CANCEL							= "Cancelled";
	private const string PURCHASE_FAILED_TYPE_FAILURE							= "Failed";
	
	private const string VALIDATION_CODE_REDCIEVED_SUBTYPE_2					= "IAPVal";
	
	// =============================
	// Social
	// =============================

	private const string FACEBOOK_SUBTYPE_2										= "Facebook";

	/// <summary>
	/// Every social event uses the Social/Facebook subtypes. Gifting, inviting and sharing events
	/// add one of the subtype 3 values below, while login and logout events leave subtype 3 null.
	/// </summary>
	private const string LOGIN_SUCCESS_EVENT_NAME								= "LoginSuccess";
	private const string LOGIN_FAIL_EVENT_NAME									= "LoginFailure";
	private const string LOGOUT_EVENT_NAME										= "Logout";
	
	private const string GIFT_SENT_EVENT_NAME									= "GiftsSent";
	private const string GIFT_RECEIVED_EVENT_NAME								= "GiftsReceived";
	private const string GIFTING_SUBTYPE_3										= "Gifting";
	
	private const string INVITE_SENT_EVENT_NAME									= "InvitesSent";
	private const string INVITING_SUBTYPE_3										= "Inviting";

	private const string WALL_POST_EVENT_NAME									= "WallPost";
	private const string SHARING_SUBTYPE_3										= "Sharing";
	
	// =============================
	// Monetization
	// =============================
	// Coin Stats
	private const string COIN_STATS_SUBTYPE_2										= "CoinStats";
	/// <summary>
	/// The name of the once-per-session coin balance event sent by on_session_end_coin_count.
	/// </summary>
	private const string COIN_STATS_ENDING_COINS_NAME								= "EndingCoins";
	
	// Tapjoy
	private const string MONETIZATION_TAPJOY_SUBTYPE_2 								= "Tapjoy";
	/// <summary>
	/// Each offer-wall provider has its own subtype 2 and event name. The redeemed points go in the
	/// value slot.
	/// </summary>
	private const string TAPJOY_COIN_EARNED_EVENT_NAME								= "TapjoyReward";
	
	// Aarki
	private const string MONETIZATION_AARKI_SUBTYPE_2 								= "Aarki";
	private const string AARKI_COIN_EARNED_EVENT_NAME								= "AarkiReward";
	
	// NativeX
	private const string MONETIZATION_NATIVEX_SUBTYPE_2 							= "NativeX";
	private const string NATIVEX_COIN_EARNED_EVENT_NAME								= "NativeXReward";

#endregion

#region	Private Functions

	///////////////////////////
	//// Private Functions ////
	///////////////////////////
	
//------------------------------------------------------------------------------
	// Initialization Functions
//------------------------------------------------------------------------------
	public void init (OfferWallManager offerwall_manager) {
		// Offer-wall redemptions are logged only after this call, since Awake does not subscribe
		// to them. A null manager is skipped and those events go unlogged. Each extra call adds
		// the handler again, so one redemption would then be logged once per call.
		if (offerwall_manager != null) {
			offerwall_manager.on_points_redeemed_event += on_offerwall_points_redeemed;
		}
	}

	/// <summary>
	/// Subscribes every handler except on_offerwall_points_redeemed. Events raised before this
	/// component wakes are therefore never logged. The login, login-failed and logout events are
	/// registered through GCFacebook's add_ methods instead of +=.
	/// </summary>
	void Awake()
	{
		// Global Events
		Kontagent.s_on_before_stop_session				+= on_session_end_coin_count;
		
		Progression.on_level_change_event				+= on_level_change;
		
		Pan_Player.s_on_coin_collected_event			+= on_coin_collected;
		Pan_Player.s_on_prize_collected_event			+= on_prize_collected;
		
		PuzzleManager.on_puzzle_piece_collected_event	+= on_puzzle_piece_collected;
		PuzzleManager.on_puzzle_board_completed_event	+= on_puzzle_board_completed;
		
		PuzzleManager.on_puzzle_piece_spawned_event		+= this.on_puzzle_piece_spawned;
		PuzzleManager.on_puzzle_piece_guttered_event	+= this.on_puzzle_piece_guttered;
		
		LevelBonusManager.on_level_bonus_rewarded_event				+= on_bonus_rewarded;
		Collection.on_prize_line_tier_changed_event					+= this.on_prize_line_changed;
		CollectionsManager.on_prize_spawned_event					+= on_prize_spawned;
		Collection.on_unlock_tier_limit_event 						+= on_unlock_tier_limit;

		InAppPurchasing.on_iap_attempt_event							+= on_iap_attempt;
		InAppPurchasing.on_iap_complete_event							+= on_iap_complete;
		InAppPurchasing.on_iap_failed_event								+= on_iap_failed;
		InAppPurchasing.on_validation_code_received_event				+= on_validation_code_received;
		
		State.on_dozer_dollar_earned_event								+= on_dozer_dollar_earned;
		State.on_dozer_dollar_spent_event								+= on_dozer_dollar_spent;
		
		Pan_Carnie.on_prize_guttered_event								+= this.on_prize_guttered;
	
		GiftManager.on_gifts_sent_event								+= on_gifts_sent;
		GiftManager.on_gifts_received_event							+= on_gifts_received;
		GCFacebook.add_login_succeeded_event(on_login_successful);
		GCFacebook.add_login_failed_event(on_login_failed);
		GCFacebook.add_logout_event(on_logoff_successful);
		SocialScreen.on_invite_friends_event						+= on_invite_friends;
		SocialScreen.on_share_to_wall_event							+= on_share_to_wall;
		
		CaseStudy.on_new_ab_case_event								+= on_new_ab_case;
		CaseStudy.on_kontagent_ab_case_event						+= on_kontagent_ab_case;
		MultivariativeTestMetrics.on_new_test_started_event			+= on_kontagent_ab_case;
		
		AdSystem.on_internal_ad_shown_event							+= on_internal_ad_shown;
		AdSystem.on_internal_ad_tapped_event						+= on_internal_ad_tapped;
		
		Menus.on_ui_button_tapped 									+= on_main_ui_button_pressed;
		
		// IAP
		InAppPurchasing.on_iap_coins_received_event						+= this.on_iap_coins_received;
	}

	// This event gets triggered on pause so we dont send it multiple times so we must send it just before Kontagent sessions ends.
	private void on_session_end_coin_count() {
		// Logs the player's coin balance as the value and the current level as context. Subtype 3
		// is null.
		MetricsManager.log_event(	COIN_STATS_ENDING_COINS_NAME,
									STATS_SUBTYPE_1, COIN_STATS_SUBTYPE_2,
									null,									
									State.PlayerCoins.ToString(),
									Progression.CurrentLevelString );	
	}

	// Progression.on_level_change()
	private void on_level_change(int current_level, int old_current_level) {
		// Logs one completion event for each level crossed, including the new level. Going from 3
		// to 5 gives Level_004_Completed, then Level_005_Completed. When the level stays the same
		// or drops, the loop never runs.
		for(int i=old_current_level+1; i <= current_level; i++){
			MetricsManager.log_event(	LEVEL_UP_EVENT_NAME_PREFIX + i.ToString("D3") + LEVEL_UP_EVENT_NAME_SUFFIX,
										STATS_SUBTYPE_1, LEVEL_UP_EVENT_SUBTYPE_2,
										null,									
										null,
										null );
		}
		
		// Level ups
		MetricsManager.log_event(	LEVELS_EVENT_NAME_PREFIX + old_current_level.ToString("D3"),
									STATS_SUBTYPE_1, LEVELS_EVENT_SUBTYPE_2,
									null,									
									LEVELS_EVENT_VALUE_OLD_LEVEL,
									old_current_level.ToString() );
									
		// Together with the record just before it, this logs the level left (value -1) and the
		// level reached (value 1). Both are logged even when the level goes down. For example, 3
		// to 5 logs Level_003 with -1 and Level_005 with 1.
		MetricsManager.log_event(	LEVELS_EVENT_NAME_PREFIX + current_level.ToString("D3"),
									STATS_SUBTYPE_1, LEVELS_EVENT_SUBTYPE_2,
									null,
									LEVELS_EVENT_VALUE_NEW_LEVEL,
									current_level.ToString() );
	}
	
	// Pan_Player.on_coin_collected()
	private void on_coin_collected (Coin.Type coin_type, int coins_earned, int xp_earned, bool saved_from_gutter) {
		// Only XP from coins is logged, and only when it is above zero. Adding the Coin.Type enum
		// to a string uses the member name, so the event name is that name plus _Collected.
		if (xp_earned > 0) {
			MetricsManager.log_event(	coin_type + COIN_XP_EARNED_EVENT_NAME_SUFFIX,
										STATS_SUBTYPE_1, 
										XP_EARNED_SUBTYPE_2,
										COIN_XP_EARNED_SUBTYPE_3,									
										xp_earned.ToString(),
										Progression.CurrentLevelString );
		}
	}

	// Pan_Player.on_prize_collected()
	private void on_prize_collected(string prize_name, int xp_earned, bool saved_from_gutter) {
		// Log XP Earned
		if (xp_earned > 0) {
			// XP from a prize is logged only when positive. The collection record below is logged
			// every time, whether or not any XP was earned.
			MetricsManager.log_event(	prize_name + PRIZE_XP_EARNED_EVENT_NAME_SUFFIX,
										STATS_SUBTYPE_1,
										XP_EARNED_SUBTYPE_2,
										PRIZE_XP_EARNED_SUBTYPE_3,
										xp_earned.ToString(),
										Progression.CurrentLevelString );
		}
		
		// Saved and normal collections share the same event name, prize name plus _Collected. Only
		// subtype 2 differs: GutterPrizeCollected when the prize was saved from the gutter,
		// PrizeCollected otherwise.
		if (saved_from_gutter == true) {
			MetricsManager.log_event(	prize_name + SUFFIX_COLLECTED,
										PRIZES_SUBTYPE_1, 
										GUTTER_PRIZE_SAVED_SUBTYPE_2,
										null,
										null,
										Progression.CurrentLevelString );
			
		} else {
			MetricsManager.log_event(	prize_name + SUFFIX_COLLECTED,
										PRIZES_SUBTYPE_1, 
										PRIZE_COLLECTED,
										null,
										null,
										Progression.CurrentLevelString );
		}	
	}
	
	// PuzzleManager.on_puzzle_piece_collected()
	private void on_puzzle_piece_collected(string puzzle_piece_name, int coin_earned, int xp_earned) {
		// Log XP Earned
		if (xp_earned > 0) {
			// The piece name is used exactly as given, spaces included. Its XP record appears only
			// when XP is positive, and the Puzzles collection record below is always logged.
			MetricsManager.log_event(	puzzle_piece_name + PUZZLE_XP_EARNED_EVENT_NAME_SUFFIX,
										STATS_SUBTYPE_1,
										XP_EARNED_SUBTYPE_2,
										PUZZLE_XP_EARNED_SUBTYPE_3,									
										xp_earned.ToString(),
										Progression.CurrentLevelString );
		}
		
		MetricsManager.log_event(	puzzle_piece_name + PUZZLE_COLLECTED_EVENT_NAME_SUFFIX,
									PUZZLES_SUBTYPE_1, 
									PUZZLE_COLLECTED_SUBTYPE_2,
									null,
									null,
									Progression.CurrentLevelString );
	}
	
	// PuzzleManager.on_puzzle_board_completed()
	private void on_puzzle_board_completed(string puzzle_board_name, int coin_earned, int xp_earned) {
		// Remove spaces
		puzzle_board_name = puzzle_board_name.Replace(" ", null);	
		
		// Log XP Earned
		if (xp_earned > 0) {
			// The board name has had its spaces removed, so Big Board is logged as
			// BigBoard_Reward. Completing a board logs nothing when no XP was earned.
			MetricsManager.log_event(	puzzle_board_name + PUZZLE_BOARD_XP_EARNED_EVENT_NAME_SUFFIX,
										STATS_SUBTYPE_1,
										XP_EARNED_SUBTYPE_2,
										PUZZLE_BOARD_XP_EARNED_SUBTYPE_3,									
										xp_earned.ToString(),
										Progression.CurrentLevelString );
		}
	}

	// LevelBonusManager.on_level_bonus_rewarded()
	private void on_bonus_rewarded(LevelBonus.Type bonus_type) {
		// Only the RegenLimit bonus type is logged. Any other bonus type matches no case and
		// produces no record.
		switch (bonus_type) {
		case LevelBonus.Type.RegenLimit:
			// The event name holds whatever State.RegenLimitString contains when this event fires.
			MetricsManager.log_event(	REGEN_LIMIT_EVENT_NAME_PREFIX + State.RegenLimitString,
										STATS_SUBTYPE_1,
										REGEN_LIMIT_EVENT_SUBTYPE_2,
										LEVEL_REGEN_LIMIT_INCREASED_EVENT_SUBTYPE_3,
										null,
										Progression.CurrentLevelString );		
			
			break;
		}
	}
	
	// Collection.on_prize_line_tier_changed()
	private void on_prize_line_changed(CollectionsManager.PrizeLineIndex prize_line_index, int new_tier_level, int old_tier_level) {
		string subtype_3 = null;
		
		// Log regen limit change
		if (prize_line_index == CollectionsManager.PrizeLineIndex.Yoyos) {
			// Only the Yoyos prize line affects the regen limit, so only its changes log a regen
			// record. A new tier equal to the old one counts as a decrease, here and in the tier
			// record below.
			subtype_3 = new_tier_level > old_tier_level ? PRIZE_REGEN_LIMIT_INCREASED_EVENT_SUBTYPE_3 : PRIZE_REGEN_LIMIT_DECREASED_EVENT_SUBTYPE_3;
			
			MetricsManager.log_event(	REGEN_LIMIT_EVENT_NAME_PREFIX + State.RegenLimitString,
										STATS_SUBTYPE_1, REGEN_LIMIT_EVENT_SUBTYPE_2,
										subtype_3,
										null,
										Progression.CurrentLevelString );
		}
		
		// Log tier change
		subtype_3 = new_tier_level > old_tier_level ? TIER_INCREASED_SUBTYPE_3 : TIER_DECREASED_SUBTYPE_3;
		
		// Every prize line logs a tier record. Subtype 2 is the line's name from the collections
		// manager, so State.s_collections_manager_script must be set. The tier is zero-padded to
		// two digits: tier 4 becomes Rank_04.
		MetricsManager.log_event(	UNLOCK_TIER_LIMIT_EVENT_NAME_PREFIX + new_tier_level.ToString("D2"),
									COLLECTION_BONUS_SUBTYPE_1, State.s_collections_manager_script.get_prize_line_name_from_index(prize_line_index),
									subtype_3,
									null,
									Progression.CurrentLevelString );
	}	
	
	// OfferWallManager.on_points_redeemed()
	private void on_offerwall_points_redeemed(int points, OfferWallProviders provider) {
		
		// The debug line is written for every redemption. A provider other than the three handled
		// below gets only this line and no metrics record.
		DebugManager.Log("Metrics.on_offerwall_points_redeemed(" + points + "," + provider + ")");

		switch (provider) {
		case OfferWallProviders.TapJoy:
			MetricsManager.log_event(	TAPJOY_COIN_EARNED_EVENT_NAME,
										MONETIZATION_SUBTYPE_1, MONETIZATION_TAPJOY_SUBTYPE_2,
										null,
										points.ToString(),
										Progression.CurrentLevelString );
				
			break;

		case OfferWallProviders.Aarki:
			MetricsManager.log_event(	AARKI_COIN_EARNED_EVENT_NAME,
			                         	MONETIZATION_SUBTYPE_1, MONETIZATION_AARKI_SUBTYPE_2,
			                         	null,
			                         	points.ToString(),
			                         	Progression.CurrentLevelString );
			
			break;
		
		case OfferWallProviders.NativeX:
			MetricsManager.log_event(	NATIVEX_COIN_EARNED_EVENT_NAME,
										MONETIZATION_SUBTYPE_1, MONETIZATION_NATIVEX_SUBTYPE_2,
										null,
										points.ToString(),
										Progression.CurrentLevelString );
			
			break;
		}
	}

	// State.on_dozer_dollar_earned()
	private void on_dozer_dollar_earned(int dozer_dollars, State.DozerDollarEarnType earn_type, string source_name){
		// Prepare the source name for logging by removing spaces
		source_name = source_name.Replace(" ", null);
		
		// Determine the suffix and subtype
		string suffix = null;
		string subtype_3 = null;
		// Each handled earn type sets a suffix and a subtype 3. An unhandled type writes a warning
		// and returns before logging. A null source_name would already have failed at the Replace
		// call above.
		switch (earn_type) {
		case State.DozerDollarEarnType.InAppPurchase:
			suffix = IAP_DOZER_DOLLAR_EARNED_EVENT_NAME_SUFFIX;
			subtype_3 = IAP;
			break;
		case State.DozerDollarEarnType.PuzzleBoardReward:
			suffix = PUZZLE_BOARD_DOZER_DOLLAR_EARNED_EVENT_NAME_SUFFIX;
			subtype_3 = PUZZLE_BOARD_DOZER_DOLLAR_EARNED_SUBTYPE_3;
			break;
		case State.DozerDollarEarnType.PuzzlePieceReward:
			suffix = PUZZLE_PIECE_DOZER_DOLLAR_EARNED_EVENT_NAME_SUFFIX;
			subtype_3 = PUZZLE_PIECE_DOZER_DOLLAR_EARNED_SUBTYPE_3;
			break;
		case State.DozerDollarEarnType.Notification:
			suffix = NOTIFICATION_DOZER_DOLLAR_EARNED_EVENT_NAME_SUFFIX;
			subtype_3 = NOTIFICATION_DOZER_DOLLAR_EARNED_SUBTYPE_3;
			break;
		case State.DozerDollarEarnType.ValneRo:
			suffix = VALNERO_DOZER_DOLLAR_EARNED_EVENT_NAME_SUFFIX;
			subtype_3 = VALNERO_DOZER_DOLLAR_EARNED_SUBTYPE_3;
			break;
			
		default:
			Debug.LogWarning ("No case setup for " + earn_type.ToString(), this);
			return;
		}
		
		// Log event
		MetricsManager.log_event(	source_name + suffix,
									DOZER_DOLLAR_ECONOMY_SUBTYPE_1, DOZER_DOLLAR_EARNED_SUBTYPE_2,
									subtype_3,
									dozer_dollars.ToString(),
									Progression.CurrentLevelString );
	}
	
	// State.on_dozer_dollar_spent()
	private void on_dozer_dollar_spent(int dozer_dollars, State.DozerDollarSpendType spend_type, string source_name){
		// Prepare the source name for logging by removing spaces
		source_name = source_name.Replace(" ", null);
		
		// Determine the suffix and subtype
		string suffix = null;
		string subtype_3 = null;
		// Same pattern as the earn handler: each handled spend type picks a suffix and a subtype
		// 3, and any other type warns and logs nothing.
		switch (spend_type) {
		case State.DozerDollarSpendType.UnlockPuzzleBoard:
			suffix = UNLOCK_PUZZLE_DOZER_DOLLAR_SPENT_EVENT_NAME_SUFFIX;
			subtype_3 = UNLOCK_PUZZLE_DOZER_DOLLAR_SPENT_SUBTYPE_3;
			break;
		case State.DozerDollarSpendType.SpawnPuzzlePiece:
			suffix = SPAWN_PUZZLE_DOZER_DOLLAR_SPENT_EVENT_NAME_SUFFIX;
			subtype_3 = SPAWN_PUZZLE_DOZER_DOLLAR_SPENT_SUBTYPE_3;
			break;
		case State.DozerDollarSpendType.UnlockPrizeLineTier:
			suffix = UNLOCK_PRIZE_TIERS_UNLOCK_DOZER_DOLLAR_SPENT_EVENT_NAME_SUFFIX;
			subtype_3 = UNLOCK_PRIZE_TIERS_UNLOCK_DOZER_DOLLAR_SPENT_SUBTYPE_3;
			break;
		case State.DozerDollarSpendType.ActivateBonusItem:
			suffix = BONUS_ITEM_DOZER_DOLLAR_SPENT_EVENT_NAME_SUFFIX;
			subtype_3 = BONUS_ITEM_DOZER_DOLLAR_SPENT_SUBTYPE_3;
			break;
			
		default:
			Debug.LogWarning ("No case setup for " + spend_type.ToString(), this);
			return;
		}
		
		// Log event
		MetricsManager.log_event(	source_name + suffix,
									DOZER_DOLLAR_ECONOMY_SUBTYPE_1, DOZER_DOLLAR_SPENT_SUBTYPE_2,
									subtype_3,
									dozer_dollars.ToString(),
									Progression.CurrentLevelString );
	}
	
	// Pan_Carnie.on_prize_guttered()
	private void on_prize_guttered(string prize_name, int shake_points_earned){
		// The value slot carries the shake points earned when the prize fell into the gutter, not
		// a coin amount.
		MetricsManager.log_event(	prize_name + GUTTER_PRIZE_LOST_EVENT_NAME_SUFFIX,
									PRIZES_SUBTYPE_1, GUTTER_PRIZE_LOST_SUBTYPE_2,
									null,
									shake_points_earned.ToString(),
									Progression.CurrentLevelString );
	}
	
	// CollectionsManager.on_prize_spawned()
	private void on_prize_spawned(string prize_name, CollectionsManager.PrizeSpawnType spawn_type){
		// Prepare spawn type Kontagent subtype
		prize_name = prize_name.Replace(" ", null);
		string spawn_type_string = null;
		// Normal, giant-coin and bonus-box spawns map to subtype 3 values. Debug-cheat spawns
		// return without logging or warning, and any other spawn type warns and is skipped.
		switch (spawn_type) {
			case CollectionsManager.PrizeSpawnType.Normal:
				spawn_type_string = NORMAL_PRIZE_SPAWNED_SUBTYPE_3;
				break;
				
			case CollectionsManager.PrizeSpawnType.GiantCoinPrizeLineBonus:
				spawn_type_string = GIANT_COIN_PRIZE_LINE_PRIZE_SPAWNED_SUBTYPE_3;
				break;
				
			case CollectionsManager.PrizeSpawnType.BonusItemPrizeBox:
				spawn_type_string = BONUS_ITEM_PRIZE_BOX_PRIZE_SPAWNED_SUBTYPE_3;
				break;
			
			case CollectionsManager.PrizeSpawnType.DebugCheat:
				return;
			
			default:
				Debug.LogWarning ("No case setup for " + spawn_type.ToString(), this);
				return;
		}
		
		// Log event
		MetricsManager.log_event(	prize_name + SUFFIX_SPAWNED,
									PRIZES_SUBTYPE_1, PRIZE_SPAWNED_SUBTYPE_2,
									spawn_type_string,
									null,
									Progression.CurrentLevelString );
	}        
	
	// Collection.on_unlock_tier_limit_event()
	private void on_unlock_tier_limit(string prize_line_name){
		// Subtype 2 here is the prize line name passed in by the caller, not a constant. The event
		// name is always UnlockedBonus.
		MetricsManager.log_event(UNLOCK_TIER_LIMIT_EVENT_NAME,
		                         COLLECTION_BONUS_SUBTYPE_1, prize_line_name,
		                         null,
		                         null,
		                         Progression.CurrentLevelString);
	}
	
	private void on_puzzle_piece_spawned(string puzzle_piece_name){
		// The piece name is used exactly as given, with _Spawned appended, under
		// Puzzles/PuzzlePieceSpawned.
		MetricsManager.log_event(	puzzle_piece_name + PUZZLE_SPAWNED_EVENT_NAME_SUFFIX,
									PUZZLES_SUBTYPE_1, PUZZLE_SPAWNED_SUBTYPE_2,
									null,									
									null,
									Progression.CurrentLevelString );
	}
	
	private void on_puzzle_piece_guttered(string puzzle_piece_name){
		// A lost piece is logged as its name plus _Lost under PuzzlePieceLost. Unlike the
		// collection record, it carries no XP.
		MetricsManager.log_event(	puzzle_piece_name + PUZZLE_GUTTERED_EVENT_NAME_SUFFIX,
									PUZZLES_SUBTYPE_1, PUZZLE_GUTTERED_SUBTYPE_2,
									null,									
									null,
									Progression.CurrentLevelString );
    }

	////////////////////////////
	//// AdSystem.InternalAd////
	////////////////////////////
	private void on_internal_ad_shown(string ad_name){
		// Internal ad records pass null context, so they carry no level, unlike most gameplay
		// records.
		MetricsManager.log_event(	ad_name + INTERNAL_AD_DISPLAYED_EVENT_NAME_SUFFIX,
									MONETIZATION_SUBTYPE_1, INTERNAL_AD_SUBTYPE_2,
									INTERNAL_AD_DISPLAYED_SUBTYPE_3,
									null,
									null);
	}
	
	private void on_internal_ad_tapped(string ad_name){
		MetricsManager.log_event(	ad_name + INTERNAL_AD_TAPPED_EVENT_NAME_SUFFIX,
									MONETIZATION_SUBTYPE_1, INTERNAL_AD_SUBTYPE_2,
									INTERNAL_AD_TAPPED_SUBTYPE_3,
									null,
									null);
	}
	
	//////////////////////////////////
	//// InAppPurchasing.Purchase ////
	//////////////////////////////////
	private void on_main_ui_button_pressed(string button_name){
		// The button name supplied by Menus becomes the event name prefix, and the current level
		// is sent as context.
		MetricsManager.log_event(	button_name + SUFFIX_PRESSED,
		                           	UI_SUBTYPE_1, BUTTON_PRESSED_SUBTYPE_2,
		                            null,
		                            null,
									Progression.CurrentLevelString);
	}

	private void on_iap_attempt(string product_name){
		// Attempts and completions are logged as separate records keyed by product name. Comparing
		// the two counts shows how many purchases were started but not finished.
		MetricsManager.log_event(	product_name + PURCHASE_ATTEMPTED_EVENT_NAME_SUFFIX,
									MONETIZATION_SUBTYPE_1, PURCHASE_ATTEMPTED_SUBTYPE_2,
									null,
									null,
									Progression.CurrentLevelString);
	}
	
	private void on_iap_complete(string product_name){
		// A completion is logged under its own PurchaseCompleted subtype 2, separate from any coin
		// record made when the purchased coins arrive.
		MetricsManager.log_event(	product_name + PURCHASE_COMPLETED_EVENT_NAME_SUFFIX,
				                	MONETIZATION_SUBTYPE_1, PURCHASE_COMPLETED_SUBTYPE_2,
				                	null,
				                 	null,
									Progression.CurrentLevelString);
	}
	
	private void on_iap_failed(bool failed, string reason){
		// The boolean alone chooses subtype 2: true logs Failed and false logs Cancelled. Subtype
		// 3, value and context are all null.
		MetricsManager.log_event(	PURCHASE_FAILED_EVENT_NAME,
									MONETIZATION_SUBTYPE_1, (failed ? PURCHASE_FAILED_TYPE_FAILURE : PURCHASE_FAILED_TYPE_CANCEL),
									null,
									null,
									null);
	}
	
	private void on_validation_code_received(string validation_code){
		// The received validation code itself becomes the event name, under the IAPVal subtype 2.
		MetricsManager.log_event(	validation_code,
									MONETIZATION_SUBTYPE_1, VALIDATION_CODE_REDCIEVED_SUBTYPE_2,
									null,
									null,
									null);
	}
	
	////////////////////////////
	//// Social Integration ////
	////////////////////////////
	
	private void on_login_successful() {
		MetricsManager.log_event(	LOGIN_SUCCESS_EVENT_NAME,
									SOCIAL_SUBTYPE_1, FACEBOOK_SUBTYPE_2,
									null,
									null,
									Progression.CurrentLevelString);	
	}
	
	private void on_login_failed(string error) {
		MetricsManager.log_event(	LOGIN_FAIL_EVENT_NAME,
									SOCIAL_SUBTYPE_1, FACEBOOK_SUBTYPE_2,
									null,
									null,
									Progression.CurrentLevelString);	
	}
	
	private void on_logoff_successful() {
		MetricsManager.log_event(	LOGOUT_EVENT_NAME,
									SOCIAL_SUBTYPE_1, FACEBOOK_SUBTYPE_2,
									null,
									null,
									Progression.CurrentLevelString);	
	}
	
	private void on_gifts_sent(int num_gifts_sent) {
		MetricsManager.log_event(	GIFT_SENT_EVENT_NAME,
									SOCIAL_SUBTYPE_1, FACEBOOK_SUBTYPE_2,
									GIFTING_SUBTYPE_3,
									num_gifts_sent.ToString(),
									Progression.CurrentLevelString);	
	}
	
	private void on_gifts_received(int num_gifts_received) {
		MetricsManager.log_event(	GIFT_RECEIVED_EVENT_NAME,
									SOCIAL_SUBTYPE_1, FACEBOOK_SUBTYPE_2,
									GIFTING_SUBTYPE_3,
									num_gifts_received.ToString(),
									Progression.CurrentLevelString);	
	}
	
	private void on_invite_friends(int num_of_friends) {
		MetricsManager.log_event(	INVITE_SENT_EVENT_NAME,
									SOCIAL_SUBTYPE_1, FACEBOOK_SUBTYPE_2,
									INVITING_SUBTYPE_3,
									num_of_friends.ToString(),
									Progression.CurrentLevelString);	
	}
	
	private void on_share_to_wall() {
		MetricsManager.log_event(	WALL_POST_EVENT_NAME,
									SOCIAL_SUBTYPE_1, FACEBOOK_SUBTYPE_2,
									SHARING_SUBTYPE_3,
									null,
									Progression.CurrentLevelString);	
	}
	
	///////////////////////////////////
	//// A/B Case Study Plug-in ////
	///////////////////////////////////
	
	private void on_new_ab_case(string test_name, string case_selected){
		// The selected case becomes the event name and the test name goes in subtype 2, so records
		// for one test group under that subtype.
		MetricsManager.log_event(	case_selected,
									AB_TEST_SUBTYPE_1, test_name,
									null,
									null,
									null);
	}
	
	private void on_kontagent_ab_case(KontagentData data){
		// Forwards every field of the supplied data unchanged. Both CaseStudy's and
		// MultivariativeTestMetrics' events reach this handler, so data must not be null.
		MetricsManager.log_event(	data.EventName,
									data.Subtype1, data.Subtype2,
									data.Subtype3,
									data.EventValue,
									data.Context);
	}
	
	////////////
	//// IAP ///
	////////////
	
	private void on_iap_coins_received(string product_type, int coins) {
		// The product type plus _Purchased forms the event name, and the number of coins received
		// is the value.
		MetricsManager.log_event(	product_type + IAP_COIN_EARNED_EVENT_NAME_SUFFIX,
									COIN_ECONOMY_SUBTYPE_1, COIN_EARNED_SUBTYPE_2,
									IAP_COIN_EARNED_SUBTYPE_3,
									coins.ToString(),
									Progression.CurrentLevelString );	
	}
#endregion
}
