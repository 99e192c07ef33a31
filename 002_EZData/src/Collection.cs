/*
 * Manages one prize line's collectable items. Each item's owned count lives in PlayerPrefs under
 * "collectable" + line index + item index, and the line's tier is the smallest of those counts.
 * The tier is clamped to a limit, which is DOZER_DOLLAR_TIER by default and MAX_TIER once tiers
 * are unlocked, then saved, and State is asked to reapply the matching bonus. set_prize_line_index
 * must run before start_collection or any count read, because every key is built from the index.
 * Selling lowers the selected item's count, grants coins and re-runs update_tier_status, and
 * static events report tier changes, sales and tier-limit unlocks.
 */
using UnityEngine;
using System.Collections;

/**
 * As far as I can tell, these are called "trinkets" for the majority of the game.
 */
public class Collection : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs key of a running total that sell_trinket raises by one for each successful sale.
	/// </summary>
	public static string PLAYER_PREF_PRIZE_SOLD_COUNTER = "PrizesSold";
	/// <summary>
	/// Raised only from update_tier_status, and only when the stored tier actually moved up or
	/// down.
	/// </summary>
	public static event System.Action<CollectionsManager.PrizeLineIndex, int /*NewTier*/, int /*OldTier*/> on_prize_line_tier_changed_event;
	public static event System.Action<string /*prizeName*/, int /*coinsGranted*/ > on_prize_sold_event;
	public static event System.Action<string /*prize_line_name*/> on_unlock_tier_limit_event;

	/// <summary>
	/// Joined by get_sell_prize_confirmation_text as verb, item name, preposition, sell value and
	/// currency, e.g. "Sell 1 " + name + " for " + 25 + " Coins.".
	/// </summary>
	const string SELL_TEXT_VERB = "Sell 1 ";
	const string SELL_TEXT_PREPOSITION = " for ";
	const string SELL_TEXT_CURRENCY = " Coins.";

	/// <summary>
	/// Key under which update_tier_status saves the clamped tier on every call.
	/// </summary>
	[SerializeField]
	string m_player_pref_key = string.Empty;
	[SerializeField]
	string m_prize_line_name = string.Empty;
	[SerializeField]
	int m_sell_value;

	[SerializeField]
	string m_item_name_singular = string.Empty;

	[SerializeField]
	string m_default_bonus_description = string.Empty;
	[SerializeField]
	string m_default_bonus_description_extra = string.Empty;
	[SerializeField]
	float m_default_bonus_description_text_scale_multiplier = 1.0f;
	[SerializeField]
	float m_default_bonus_description_text_y_pos_modifier = 0.0f;

	// new set up
	[SerializeField]
	bool m_has_upgraded_description_values = true;

	/// <summary>
	/// The upgraded values replace the defaults in the four description getters only while
	/// m_has_upgraded_description_values is true and the Dozer Dollars feature is unlocked.
	/// </summary>
	[SerializeField]
	string m_upgraded_bonus_description = string.Empty;
	[SerializeField]
	string m_upgraded_bonus_description_extra = string.Empty;
	[SerializeField]
	float m_upgraded_bonus_description_text_scale_multiplier = 1.0f;
	[SerializeField]
	float m_upgraded_bonus_description_text_y_pos_modifier = 0.0f;

	/// <summary>
	/// Parallel to A_COLLECTABLES_TEXT: item i's prefab and its count label share index i, which is
	/// also the item part of its PlayerPrefs key.
	/// </summary>
	[SerializeField]
	public GameObject[] A_TRINKET_PREFABS;
	[SerializeField]
	public TextMesh[] A_COLLECTABLES_TEXT;

	[SerializeField]
	public float BEST_VISIBILITY_POS_Y;

	[SerializeField]
	public GameObject OBJ_LOCK;

	[SerializeField]
	public GameObject m_dozer_dollars_badge = null;

	/// <summary>
	/// Forms the middle of every PlayerPrefs key and selects the State bonus index in get_tier and
	/// apply_collection_bonus.
	/// </summary>
	CollectionsManager.PrizeLineIndex m_prize_line_index;

	/// <summary>
	/// Highest tier update_tier_status may record. It is 6 until unlock_tiers or a saved unlock
	/// raises it to 9, matching the 0..6 and 0..9 index ranges used in switch_tier_icon.
	/// </summary>
	int m_tier_limit = DOZER_DOLLAR_TIER;
	public const int MAX_TIER = 9;
	public const int DOZER_DOLLAR_TIER = 6;

	/// <summary>
	/// Item selected by clicked_collectable and used by the sell, deselect and lock-warning
	/// methods. It stays 0 until a click matches a label.
	/// </summary>
	int m_object_on_display_index;
	bool m_tier_unlocked = false;
	/// <summary>
	/// Makes load_tier_limit a one-time step and lets save_tier_limit detect a save attempted
	/// before the load.
	/// </summary>
	bool m_loaded_tier_limit = false;

	void Awake()
	{
		// Lets this line refresh its badge whenever the manager reports Dozer Dollars as unlocked.
		CollectionsManager.on_dozer_dollars_unlocked_event += on_dozer_dollars_unlocked;
	}

	public void awake_collection()
	{
		// set the tier badges off for default.
		m_dozer_dollars_badge.SetActive(false);
	}

	public void start_collection()
	{
		// Loading comes first because m_tier_unlocked, set here, decides which texture set
		// switch_tier_icon reads from.
		load_tier_limit();
		switch_tier_icon(get_tier());
		update_dozer_dollar_lock_state();
	}

	public bool get_tier_unlocked()
	{
		return m_tier_unlocked;
	}

	public void attach_lock_icon()
	{
		StartCoroutine(attach_lock_icon_coroutine());
	}

	IEnumerator attach_lock_icon_coroutine()
	{
		// The lock is reparented 0.1 s after attach_lock_icon is called, not during the call.
		yield return new WaitForSeconds(0.1f);
		OBJ_LOCK.transform.parent = this.transform;
	}

	public void switch_tier_icon(int tier)
	{
		if (m_tier_unlocked) {

			// Unlocked lines use the extended texture set, so the tier is clamped to 0..9 here.
			// Locked lines are clamped to 0..6 below.
			tier = Mathf.Clamp(tier, 0, MAX_TIER);

			if (State.s_collections_manager_script.TEXTURE_LOCK_AND_TIERS_EXTRA[tier] == null)
			{
				Debug.LogError(this + ": TEXTURE_LOCK_AND_TIERS_EXTRA out of range", this);
				return;
			}

			OBJ_LOCK.renderer.material.mainTexture = State.s_collections_manager_script.TEXTURE_LOCK_AND_TIERS_EXTRA[tier];
		} else {

			tier = Mathf.Clamp(tier, 0, DOZER_DOLLAR_TIER);

			if (State.s_collections_manager_script.TEXTURE_LOCK_AND_TIERS[tier] == null)
			{
				Debug.LogError(this + ": TEXTURE_LOCK_AND_TIERS out of range", this);
				return;
			}

			OBJ_LOCK.renderer.material.mainTexture = State.s_collections_manager_script.TEXTURE_LOCK_AND_TIERS[tier];
		}
	}

	public bool update_tier_status()
	{
		int oldTier = get_tier();
		// A completed set needs one of every item, so counts 3, 1 and 2 give 1.
		int currentTier = number_sets_completed();

		bool tier_changed = false;

		// Example: 8 completed sets with a limit of 6 are recorded as tier 6.
		if(currentTier > m_tier_limit)
		{
			currentTier = m_tier_limit;
		}

		// A drop swaps the icon after a 0.5 s delay. A rise is handed to the manager's unlocking
		// display.
		if (oldTier > currentTier)
		{
			drop_tier(currentTier);
			tier_changed = true;
		}
		else if (currentTier > oldTier)
		{
			raise_tier(currentTier);
			tier_changed = true;

			if(Platforms.platform == Platform.ios)
			{
				// Game Center prize achievements are refreshed only on iOS, and only on reaching
				// tier 1 or tier 6.
				if(currentTier == 1 || currentTier == DOZER_DOLLAR_TIER)
				{
					State.s_game_center_script.updatePrizeAchievements(false);
				}
			}
		}

		// Written even when the tier is unchanged.
		PlayerPrefs.SetInt(m_player_pref_key, currentTier);

		// State recomputes this line's bonus. get_tier is then read again, so the event reports
		// State's current index as the new tier.
		apply_collection_bonus();

		update_dozer_dollar_lock_state();

		if (tier_changed && on_prize_line_tier_changed_event != null) {
			on_prize_line_tier_changed_event(m_prize_line_index, get_tier(), oldTier);
		}

		return tier_changed;
	}

	/**
	 * Return number of sets player has collected.
	 */
	public int number_sets_completed()
	{
		// Starts from item 0 and keeps the minimum. Keys that are missing read as 0, so one item
		// never collected makes the result 0.
		int setCompleted = PlayerPrefs.GetInt("collectable" + ((int)m_prize_line_index).ToString() + "0");

		for(int i = 1; i < A_COLLECTABLES_TEXT.Length; i++)
		{
			int tempSet = PlayerPrefs.GetInt("collectable" + ((int)m_prize_line_index).ToString() + i.ToString());
			if(tempSet < setCompleted)
			{
				setCompleted = tempSet;
			}
		}

		return setCompleted;
	}

	void drop_tier(int new_tier)
	{
		StartCoroutine(drop_tier_coroutine(new_tier));
	}

	IEnumerator drop_tier_coroutine(int new_tier)
	{
		yield return new WaitForSeconds(0.5f);
		switch_tier_icon(new_tier);
		State.s_sound_script.play_sfx(Sound.SoundFX.CollectionRelocked);
	}

	void raise_tier(int tier)
	{
		State.s_collections_manager_script.unlocking_display(m_prize_line_index, tier);
	}

	/// <summary>
	/// Maps the prize line to its State bonus index. Lines with no case log an error and return 0.
	/// </summary>
	public int get_tier()
	{
		int tier = 0;
		switch(m_prize_line_index)
		{
			case CollectionsManager.PrizeLineIndex.Bears:
				tier = State.s_coin_regen_bonus_index;
				break;
			case CollectionsManager.PrizeLineIndex.Dice:
				tier = State.s_coin_walls_bonus_index;
				break;
			case CollectionsManager.PrizeLineIndex.Gems:
				tier = State.s_special_coin_value_bonus_index;
				break;
			case CollectionsManager.PrizeLineIndex.Hearts:
				tier = State.s_drop_frequency_bonus_index;
				break;
			case CollectionsManager.PrizeLineIndex.Whistles:
				tier = State.s_save_from_sides_bonus_index;
				break;
			case CollectionsManager.PrizeLineIndex.Yoyos:
				tier = State.s_regen_limit_bonus_index;
				break;
			case CollectionsManager.PrizeLineIndex.Umbrellas:
				tier = State.s_coin_shower_bonus_index;
				break;
			case CollectionsManager.PrizeLineIndex.Sunglasses:
				tier = (int)State.s_xp_bonus_index;
				break;
			case CollectionsManager.PrizeLineIndex.Fish:
				tier = State.s_giant_coin_prize_bonus_index;
				break;
			case CollectionsManager.PrizeLineIndex.Puppy:
				tier = State.s_silver_coin_collection_bonus_index;
				break;
			case CollectionsManager.PrizeLineIndex.Cars:
				tier = State.s_cars_collection_bonus_index;
				break;
			default:
				Debug.LogError("No case setup for " + m_prize_line_index, this);
				break;
		}

		return tier;
	}

	public void sell_trinket()
	{
		// Only the selected item is sold. A count of zero or less plays the refusal sound, and no
		// coins or events follow.
		string keyName = "collectable" + ((int)m_prize_line_index).ToString() + m_object_on_display_index.ToString();
		int quantityOwned = PlayerPrefs.GetInt(keyName);

		if(quantityOwned > 0)
		{
			// play sell sound here
			State.s_sound_script.play_sfx(Sound.SoundFX.Sell);

			quantityOwned --;
			PlayerPrefs.SetInt(keyName, quantityOwned);
			A_COLLECTABLES_TEXT[m_object_on_display_index].text = "x" + quantityOwned.ToString();

			if(State.s_pan_player_script)
			{
				State.s_pan_player_script.add_coin_to_player(m_sell_value, true);
			}

			Utility.increment_pref(PLAYER_PREF_PRIZE_SOLD_COUNTER, 1);
			// The sale event fires only if the selected prefab has a GameplayItem to supply the
			// name.
			GameplayItem gameplayItem = A_TRINKET_PREFABS[m_object_on_display_index].GetComponent<GameplayItem>();
			if(gameplayItem != null && on_prize_sold_event != null) {
				on_prize_sold_event(gameplayItem.get_name(), m_sell_value);
			}
		}
		else
		{
			State.s_sound_script.play_sfx(Sound.SoundFX.CannotSell);
		}

		// Runs after every attempt. Example: counts 1, 2, 2 with item 0 sold become 0, 2, 2, so
		// the tier drops from 1 to 0.
		update_tier_status();
	}

	public void unclick_collectable()
	{
		Vector3 tempVec = State.s_collections_manager_script.TRANS_SELECTION_BOX.position;
		// Moves the selection box 100 units down instead of disabling it.
		tempVec.y -= 100;
		State.s_collections_manager_script.TRANS_SELECTION_BOX.position = tempVec;

		A_COLLECTABLES_TEXT[m_object_on_display_index].renderer.material.color = Color.white;
	}

	public GameObject clicked_collectable(GameObject clicked_object)
	{
		// If no label matches, the previous selection stays in effect.
		for(int i = 0; i < A_COLLECTABLES_TEXT.Length; i++)
		{
			if(clicked_object == A_COLLECTABLES_TEXT[i].gameObject)
			{
				m_object_on_display_index = i;
				break;
			}
		}

		State.s_collections_manager_script.TRANS_SELECTED_LOCK_BOX.gameObject.SetActive(false);

		A_COLLECTABLES_TEXT[m_object_on_display_index].renderer.material.color = Color.black;
		// A queue of 3400 draws the selected label after the standard transparent queue (3000).
		A_COLLECTABLES_TEXT[m_object_on_display_index].renderer.material.renderQueue = 3400;

		State.s_collections_manager_script.TRANS_SELECTION_BOX.position = A_COLLECTABLES_TEXT[m_object_on_display_index].transform.position;
		State.s_collections_manager_script.TRANS_SELECTION_BOX.parent = State.s_collections_manager_script.transform;

		State.s_collections_manager_script.set_sell_display_text(get_sell_prize_confirmation_text());

		return A_TRINKET_PREFABS[m_object_on_display_index];
	}

	/// <summary>
	/// True only when the selected item's count is exactly 1 and every item has at least 1.
	/// Example: counts 1, 3, 2 with item 0 selected return true, because selling would break a
	/// complete set.
	/// </summary>
	public bool selling_will_lock_bonus()
	{
		if (PlayerPrefs.GetInt("collectable" + ((int)m_prize_line_index).ToString() + m_object_on_display_index.ToString(), 0) != 1)
		{
			return false;
		}

		for (int i = 0; i < A_COLLECTABLES_TEXT.Length; i++)
		{
			if (PlayerPrefs.GetInt("collectable" + ((int)m_prize_line_index).ToString() + i.ToString(), 0) < 1)
			{
				return false;
			}
		}

		return true;
	}

	/**
	 * applies changes based on the bonuses the user has unlocked.
	 */
	void apply_collection_bonus()
	{
		switch(m_prize_line_index)
		{
			case CollectionsManager.PrizeLineIndex.Bears:
				State.set_coin_regeneration_index();
				break;
			case CollectionsManager.PrizeLineIndex.Dice:
				State.set_current_barrier_duration_index();
				break;
			case CollectionsManager.PrizeLineIndex.Gems:
				State.set_current_special_coin_value_index();
				break;
			case CollectionsManager.PrizeLineIndex.Hearts:
				State.set_current_drop_frequency_index();
				break;
			case CollectionsManager.PrizeLineIndex.Whistles:
				State.set_current_chance_to_save_index();
				break;
			case CollectionsManager.PrizeLineIndex.Yoyos:
				State.set_current_coin_regeneration_index();
				break;
			case CollectionsManager.PrizeLineIndex.Umbrellas:
				State.set_current_coin_shower_index();
				break;
			case CollectionsManager.PrizeLineIndex.Sunglasses:
				State.set_current_xp_bonus_value();
				break;
			case CollectionsManager.PrizeLineIndex.Fish:
				State.set_giant_coin_prize_bonus_value();
				break;
			case CollectionsManager.PrizeLineIndex.Puppy:
				State.set_bonus_coin_chance_bonus_value();
				break;
			case CollectionsManager.PrizeLineIndex.Cars:
				State.set_cars_bonus_value();
				break;
			default:
				Debug.LogError("No case setup for " + m_prize_line_index, this);
				break;
		}
	}

	void update_dozer_dollar_lock_state()
	{
		// Nothing to do once the feature is unlocked or this line already has extended tiers.
		if(!State.DozerDollarsFeatureLocked || m_tier_unlocked)
		{
			return;
		}

		// Reaching tier 6 on any line asks the manager to unlock Dozer Dollars.
		if(get_tier() >= DOZER_DOLLAR_TIER && State.s_collections_manager_script)
		{
			State.s_collections_manager_script.unlock_dozer_dollars();
		}
	}

	public void show_tier_badges(bool on_off)
	{
		if(on_off)
		{
			show_tier_badges();
		}
		else
		{
			set_tier_badge_active(false);
		}
	}

	public void show_tier_badges()
	{
		// The badge shows only when the feature is unlocked and this line's tiers have not been
		// extended yet.
		if(!m_tier_unlocked && !State.DozerDollarsFeatureLocked)
		{
			set_tier_badge_active(true);
		}
		else
		{
			set_tier_badge_active(false);
		}
	}

	void set_tier_badge_active(bool on_off)
	{
		m_dozer_dollars_badge.SetActive(on_off);
	}

	public void unlock_tiers()
	{
		// The flag is set before saving so that 1 is stored. The limit is raised before
		// update_tier_status so sets above 6 can now count.
		m_tier_unlocked = true;
		save_tier_limit();
		m_tier_limit = MAX_TIER;
		show_tier_badges();
		switch_tier_icon(get_tier());

		// If the tier did not change, a sparkle still marks the unlock.
		if(!update_tier_status())
		{
			upgrade_tier_effect();
		}

		if(State.s_collections_manager_script && State.s_collections_manager_script.OBJ_B_UPGRADE) {
			State.s_collections_manager_script.OBJ_B_UPGRADE.SetActive(false);
		}

		if(on_unlock_tier_limit_event != null) {
			on_unlock_tier_limit_event(m_prize_line_name);
		}
	}

	void load_tier_limit()
	{
		if(m_loaded_tier_limit)
		{
			Debug.LogError(gameObject.name + ": trying to load tier limit again?", this);
			return;
		}

		// A stored value of 1 means tiers were unlocked earlier. Any other value, including a
		// missing key, keeps the default limit.
		m_tier_unlocked = PlayerPrefs.GetInt("Set" + ((int)m_prize_line_index).ToString() + "::TierUnlock", 0) == 1;
		if(m_tier_unlocked)
		{
			m_tier_limit = MAX_TIER;
		}
		else
		{
			m_tier_limit = DOZER_DOLLAR_TIER;
		}

		m_loaded_tier_limit = true;
	}

	void save_tier_limit()
	{
		// When called before load, the method still writes an unlock, so it is not lost, but it
		// never writes a 0.
		if(!m_loaded_tier_limit)
		{
			Debug.LogError(gameObject.name + ": Trying to save m_loaded_tier_limit before load", this);
			if(!m_tier_unlocked)
			{
				return;
			}
		}

		PlayerPrefs.SetInt("Set" + ((int)m_prize_line_index).ToString() + "::TierUnlock", m_tier_unlocked ? 1 : 0);
	}

	void upgrade_tier_effect()
	{
		StartCoroutine(upgrade_tier_effect_coroutine());
	}

	IEnumerator upgrade_tier_effect_coroutine()
	{
		// The sparkle emits for 1 s, stops emitting, and is destroyed 3 s later. Nothing happens
		// if the manager or the prefab is absent.
		if(State.s_collections_manager_script && State.s_collections_manager_script.PREFAB_FX_NEW_TRINKET_SPARKLE)
		{
			GameObject sparkle_object = (GameObject)Object.Instantiate(State.s_collections_manager_script.PREFAB_FX_NEW_TRINKET_SPARKLE, OBJ_LOCK.transform.position, OBJ_LOCK.transform.rotation);
			yield return new WaitForSeconds(1f);
			ParticleEmitter emitter = sparkle_object.GetComponent<ParticleEmitter>();
			if(emitter)
			{
				emitter.emit = false;
			}
			yield return new WaitForSeconds(3f);
			Object.Destroy(sparkle_object);
		}
	}

	public int get_tier_limit()
	{
		return m_tier_limit;
	}

	public void set_prize_line_index(CollectionsManager.PrizeLineIndex index)
	{
		m_prize_line_index = index;
	}

	public CollectionsManager.PrizeLineIndex get_prize_line_index()
	{
		return m_prize_line_index;
	}

	public string get_prize_line_primary_description()
	{
		// All four description getters use this same condition to choose between upgraded and
		// default values.
		if(!State.DozerDollarsFeatureLocked && m_has_upgraded_description_values)
		{
			return m_upgraded_bonus_description;
		}

		return m_default_bonus_description;
	}

	public string get_prize_line_secondary_description()
	{
		if(!State.DozerDollarsFeatureLocked && m_has_upgraded_description_values)
		{
			return m_upgraded_bonus_description_extra;
		}

		return m_default_bonus_description_extra;
	}

	public float get_bonus_description_text_scale_multiplier()
	{
		if(!State.DozerDollarsFeatureLocked && m_has_upgraded_description_values)
		{
			return m_upgraded_bonus_description_text_scale_multiplier;
		}

		return m_default_bonus_description_text_scale_multiplier;
	}

	public float get_bonus_description_text_y_pos_modifier()
	{
		if(!State.DozerDollarsFeatureLocked && m_has_upgraded_description_values)
		{
			return m_upgraded_bonus_description_text_y_pos_modifier;
		}

		return m_default_bonus_description_text_y_pos_modifier;
	}

	string get_sell_prize_confirmation_text()
	{
		return SELL_TEXT_VERB + m_item_name_singular + SELL_TEXT_PREPOSITION + m_sell_value + SELL_TEXT_CURRENCY;
	}

	void on_dozer_dollars_unlocked()
	{
		show_tier_badges();
	}

	public string get_prize_line_name() {
		return m_prize_line_name;
	}
}
