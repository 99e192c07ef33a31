/*
 * A MonoBehaviour for one puzzle board. It owns a list of PuzzlePiece objects and loads their
 * saved collection counts. From those counts it works out a completion percentage, capped per
 * piece at m_max_tiers. It chooses which piece may spawn next, scores collected pieces and pays
 * their rewards, and routes touches to the open and close buttons, the piece buttons and any
 * ButtonCallback objects. Lock state comes from the Prerequisite and UnlockCondition components on
 * the same object, and is pushed to PuzzleUnlockCallback components and a scrolling border. init
 * must run first: it sets the Progression used for XP, loads saved data and gathers the condition
 * components. Persistent flags live in PlayerPrefs under keys built from m_puzzle_board_id.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class PuzzleBoard : MonoBehaviour 
{
	/// <summary>
	/// When false, display_percent_complete, open_sub_puzzle and close_sub_puzzle return at once,
	/// and validity_checks expects both button fields to be left unassigned.
	/// </summary>
	[SerializeField] private bool m_i_have_a_button = true;
	[SerializeField] protected GameObject m_my_button_open = null;
	/// <summary>
	/// Read from PlayerPrefs in load and set only once, in set_glow_flags; is_button_glowing uses
	/// it to decide whether the locked board's button still glows.
	/// </summary>
	protected bool m_first_time_click_open_subpuzzle_button = false;
	/// <summary>
	/// Same as the flag above, but for the first click made while the board is unlocked.
	/// </summary>
	protected bool m_first_time_click_after_unlock_open_subpuzzle_button = false;

	[SerializeField] protected GameObject m_my_button_close = null;
	
	[SerializeField] private string m_display_name = string.Empty;
	/// <summary>
	/// Used to build the PlayerPrefs keys, passed to each piece's load and save, and matched
	/// against a trinket's m_board_id. Boards 0, 1 and 2 are exempt from some popup checks, and
	/// board 1 alone can skip its unlock requirements.
	/// </summary>
	public int m_puzzle_board_id = 0;
    
    [SerializeField] private GameObject m_reward_text = null;
    [SerializeField] private GameObject m_pulsating_arrow = null;
    [SerializeField] private TextMesh m_completion_text = null;
	[SerializeField] private SubPuzzle m_sub_puzzle = null;
	/// <summary>
	/// Only checked for being non-negative and returned by get_count_modifier within this class.
	/// </summary>
	[SerializeField] private int m_count_modifier = 0;
	[SerializeField] private bool m_spawns_ride_pieces = false;
	/// <summary>
	/// How many collections of each piece count toward completion; the board is complete when every
	/// piece reaches this count. For example, 4 pieces with 3 tiers need a capped total of 12.
	/// </summary>
	[SerializeField] private int m_max_tiers = 1;
	
	public List<PuzzlePiece> m_puzzle_pieces = new List<PuzzlePiece>();

	public int m_xp_reward = 0;
	public int m_coin_reward = 0;
	public int m_dozer_dollar_reward = 0;
	
	/// <summary>
	/// Recomputed by update_percent_complete; completion is tested as exactly 100.
	/// </summary>
	private int m_percent_complete = 0;
	
	/// <summary>
	/// Sum of the raw, uncapped collection counts of all pieces.
	/// </summary>
	private int m_num_of_puzzles_collected = 0;
	
	/// <summary>
	/// Smallest collection count across all pieces. Ride-piece selection and the return value of
	/// score_piece depend on it, so it is refreshed in init and after every score.
	/// </summary>
	private int m_lowest_num_collected = 0;

	/// <summary>
	/// Guards load so saved data is read only once per instance.
	/// </summary>
	private bool m_loaded_puzzle_pieces = false;
	
	[SerializeField] protected GameObject m_popup_window_puzzle_locked = null;
	[SerializeField] protected GameObject m_popup_window_puzzle_unlocked = null;
	[SerializeField] protected GameObject m_popup_window_piece_collected = null;
	[SerializeField] protected GameObject m_popup_window_piece_uncollected = null;
	[SerializeField] private ButtonCallback[] m_button_callbacks = null;

	[SerializeField] protected int m_dozer_dollar_unlock_cost = 0;
	
	[SerializeField] public PuzzleScreen m_puzzle_screen = null;

	[SerializeField] private PuzzleUnlockCallback[] m_unlock_callbacks = null;
	
	/// <summary>
	/// Empty until init fills it. With both lists empty, are_conditions_satisfied returns true.
	/// </summary>
	private List<Component> m_prerequisites = new List<Component>();
	protected List<Component> m_unlock_conditions = new List<Component>();

	private Progression m_progression = null;

	/// <summary>
	/// Index of the PuzzleScreen scrolling border that follows the unlock state; a negative value
	/// leaves the borders alone.
	/// </summary>
	[SerializeField] public int m_scrolling_border_to_enable = -1;
	
	/// <summary>
	/// Calls are compiled only when UNITY_EDITOR is defined. The method only logs configuration
	/// errors and changes no state.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if (m_i_have_a_button && m_my_button_open == null)
		{
			UnityEngine.Debug.LogError( gameObject.name + ": m_my_button_open is null" , this );
		}

		if (!m_i_have_a_button)
		{
			if (m_my_button_open != null || m_my_button_close != null)
			{
				UnityEngine.Debug.LogError(gameObject.name + ": m_i_have_a_button is false, but my buttons are assigned. Should this be happening?", this);
			}
		}

		if (m_i_have_a_button && m_my_button_close == null)
		{
			UnityEngine.Debug.LogError( gameObject.name + ": m_my_button_close is null" , this );
		}

		if (m_xp_reward < 0)
		{
			UnityEngine.Debug.LogError( gameObject.name + ": m_xp_reward is less than 0", this );
		}
		
		if (m_coin_reward < 0)
		{
			UnityEngine.Debug.LogError( gameObject.name + ": m_coin_reward is less than 0", this );
		}

		if (m_dozer_dollar_reward < 0)
		{
			UnityEngine.Debug.LogError( gameObject.name + ": m_dozer_dollar_reward is less than 0", this );
		}
		
		if (m_count_modifier < 0)
		{
			UnityEngine.Debug.LogError( gameObject.name + ": m_count_modifier is less than 0", this );
		}

		if (m_i_have_a_button)
		{
			if (m_sub_puzzle == null)
			{
				UnityEngine.Debug.LogError(gameObject.name + ": m_sub_puzzle is null", this);
			}

			if (m_completion_text == null)
			{
				UnityEngine.Debug.LogError(gameObject.name + ": m_completion_text is null", this);
			}

			if (m_reward_text == null)
			{
				UnityEngine.Debug.LogError(gameObject.name + ": m_reward_text is null", this);
				UnityEngine.Debug.LogError("Puzzle[" + m_puzzle_board_id.ToString() + "] (" + gameObject.name + ") ---> m_reward_text = null", this);
			}		
		}

		if (m_display_name.Length < 1)
		{
			UnityEngine.Debug.LogError( gameObject.name + ": m_display_name is empty", this );
		}

		if (m_max_tiers < 1)
		{
			UnityEngine.Debug.LogError( gameObject.name + ": m_max_tiers < 1", this );
		}

		// Boards 0 and 1 need no locked popup, and boards 0, 1 and 2 need no unlocked popup.
		if (m_puzzle_board_id != 0 && m_puzzle_board_id != 1)
		{
			if (m_popup_window_puzzle_locked == null)
			{
				UnityEngine.Debug.LogError(gameObject.name + ": m_popup_window_puzzle_locked is null", this);
			}
		}
		
		if (m_puzzle_board_id != 0 && m_puzzle_board_id != 1 && m_puzzle_board_id != 2)
		{
			if (m_popup_window_puzzle_unlocked == null)
			{
				UnityEngine.Debug.LogError(gameObject.name + ": m_popup_window_puzzle_unlocked is null", this);
			}
		}

		if (m_puzzle_board_id == PuzzleManager.RIDE_PUZZLE_INDEX)
		{
			if (m_max_tiers != PuzzleManager.RIDE_PUZZLE_MAX_TIERS)
			{
				UnityEngine.Debug.LogError("m_max_tiers != RIDE_PUZZLE_MAX_TIERS", this);
			}
		}

		if (m_popup_window_piece_collected == null)
		{
			UnityEngine.Debug.LogError(gameObject.name + ": m_popup_window_piece_collected is null", this);
		}

		if (m_popup_window_piece_uncollected == null)
		{
			UnityEngine.Debug.LogError(gameObject.name + ": m_popup_window_piece_uncollected is null", this);
		}
		
		if (m_puzzle_pieces.Count < 1)
		{
			UnityEngine.Debug.LogError("Puzzle[" + m_puzzle_board_id.ToString() + "] (" + gameObject.name + ") ---> m_puzzle_pieces is empty", this);
		}
		
		for (int i = 0; i < m_puzzle_pieces.Count; i++)
		{
			if (m_puzzle_pieces[i] == null)
			{
				UnityEngine.Debug.LogError("Puzzle[" + m_puzzle_board_id.ToString() + "][" + i.ToString() + "] (" + gameObject.name + ") ---> puzzle = null", this);
			}
		}
		
		// Compares every ordered pair, so each duplicated id is logged twice, once as (i, j) and
		// once as (j, i).
		for (int i = 0; i < m_puzzle_pieces.Count; i++)
		{
			for (int j = 0; j < m_puzzle_pieces.Count; j++)
			{
				if (i != j && m_puzzle_pieces[i].get_puzzle_id() == m_puzzle_pieces[j].get_puzzle_id())
				{
					UnityEngine.Debug.LogError( "Puzzle[" + m_puzzle_board_id.ToString() + "] (" + gameObject.name + ") ---> " + m_puzzle_pieces[i].name + " ID is duplicated with " + m_puzzle_pieces[j].name , this );
				}
			}
		}
	}
	
	/// <summary>
	/// Reports when two Prerequisite components share a runtime type. It is only meaningful after
	/// init has filled m_prerequisites.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public void check_for_duplicate_prereqs()
	{
		for (int i = 0; i < m_prerequisites.Count; ++i)
		{
			for (int j = i + 1; j < m_prerequisites.Count; ++j)
			{
				if (m_prerequisites[i].GetType() == m_prerequisites[j].GetType())
				{
					UnityEngine.Debug.LogError(gameObject.name + ": more than one " + (m_prerequisites[i].GetType()).ToString() + " attached" , this);
				}
			}
		}
	}

	/// <summary>
	/// Only one UnlockCondition component is expected per board.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public void check_for_duplicate_unlock_conditions()
	{
		if (m_unlock_conditions.Count > 1)
		{
			UnityEngine.Debug.LogError(gameObject.name + ": more than 1 unlock condition in m_unlock_conditions, " + m_unlock_conditions.Count, this);
		}
	}

	/// <summary>
	/// The order matters. load must read the saved counts before the lowest count and the
	/// percentage are computed. The percentage must be current before it is displayed and before
	/// version_patch and the reward-text check test completeness. The condition components must be
	/// gathered before update_unlock_status evaluates them.
	/// </summary>
	public virtual void init(Progression progression)
	{
		m_progression = progression;

		load();
		
		update_lowest_num_collected();
		
		update_puzzle_overlays();
		
		update_percent_complete();
		
		display_percent_complete();
		
		if (sGame.is_new_version())
		{
			version_patch();
		}
		
		// A board that is already complete when loaded starts with its reward text hidden.
		if (is_puzzle_board_complete() && m_reward_text != null)
		{
			m_reward_text.SetActive(false);
		}

		m_prerequisites = new List<Component>(GetComponents<Prerequisite>());
		m_unlock_conditions = new List<Component>(GetComponents<UnlockCondition>());

		update_unlock_status();
	}

	public int get_count_modifier()
	{
		return m_count_modifier;
	}
	
	public int get_percent_complete()
	{
		return m_percent_complete;
	}
	
	public bool is_puzzle_board_complete()
	{
		return get_percent_complete() == 100;
	}
	
	public int get_number_of_puzzles_collected()
	{
		return m_num_of_puzzles_collected;
	}
	
	public string get_display_name()
	{
		return m_display_name;
	}

	/// <summary>
	/// Returns null when the board is complete. Ride boards pick at random among their
	/// least-collected pieces. Other boards return the first piece, in list order, that has never
	/// been collected and has no trinket on the field. For example, with counts A=1, B=0 (on field)
	/// and C=0, it returns C. If every uncollected piece is already on the field, it returns null.
	/// </summary>
	public PuzzlePiece get_next_puzzle_piece()
	{
		if (is_puzzle_board_complete())
		{
			return null;
		}

		if (spawns_ride_pieces())
		{
			return get_next_piece_random_not_collected();
		}
		
		// Entries that are destroyed or have no PuzzleTrinket component are skipped.
		List<GameObject> pieces_spawned = State.s_puzzle_manager_script.get_all_spawned_puzzle_pieces();
		List<PuzzleTrinket> trinkets = new List<PuzzleTrinket>();

		foreach (GameObject go in pieces_spawned)
		{
			if (go != null)
			{
				PuzzleTrinket script = go.GetComponent<PuzzleTrinket>();		
				if (script != null)
				{
					trinkets.Add(script);
				}
			}
		}
		
		for (int i = 0; i < m_puzzle_pieces.Count; ++i)
		{
			if (m_puzzle_pieces[i].get_total_collected() == 0)
			{
				bool piece_is_on_field = false;
				foreach (PuzzleTrinket trinket in trinkets)
				{
					// A match needs both the board id and the piece id, because trinkets from
					// other boards can carry the same piece id.
					if (trinket.m_board_id == m_puzzle_board_id &&
						trinket.m_puzzle_id == m_puzzle_pieces[i].get_puzzle_id())
					{
						piece_is_on_field = true;
					}
				}

				if (!piece_is_on_field)
				{
					return m_puzzle_pieces[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Rebuilds the trinket list from the manager's spawned objects on every call.
	/// </summary>
	public bool is_piece_on_field(int piece_id)
	{
		List<GameObject> pieces_spawned = State.s_puzzle_manager_script.get_all_spawned_puzzle_pieces();
		List<PuzzleTrinket> trinkets = new List<PuzzleTrinket>();

		foreach (GameObject go in pieces_spawned)
		{
			if (go != null)
			{
				PuzzleTrinket script = go.GetComponent<PuzzleTrinket>();		
				if (script != null)
				{
					trinkets.Add(script);
				}
			}
		}

		foreach (PuzzleTrinket trinket in trinkets)
		{
			if (trinket.m_board_id == m_puzzle_board_id && trinket.m_puzzle_id == piece_id)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Calls is_piece_on_field once per piece, so the whole spawned list is scanned once for each
	/// piece.
	/// </summary>
	private int get_total_spawned_pieces_on_field()
	{
		int count = 0;
		foreach (PuzzlePiece piece in m_puzzle_pieces)
		{
			if (is_piece_on_field(piece.get_puzzle_id()))
			{
				count++;
			}
		}

		return count;
	}
	
	/// <summary>
	/// Uncapped, so a piece collected more than m_max_tiers times still adds its full count.
	/// </summary>
	private int get_total_collected_pieces()
	{
		int count = 0;
		foreach (PuzzlePiece piece in m_puzzle_pieces)
		{
			count += piece.get_total_collected();
		}
		
		return count;
	}

	/// <summary>
	/// Chooses uniformly among the pieces whose count equals m_lowest_num_collected; the integer
	/// overload of Random.Range excludes its upper bound. For example, with counts 2, 1, 1 it picks
	/// one of the two pieces at 1.
	/// </summary>
	public PuzzlePiece get_next_piece_random_not_collected()
	{
		List<PuzzlePiece> lowest_pieces = new List<PuzzlePiece>();
		
		for (int i = 0; i < m_puzzle_pieces.Count; ++i)
		{
			if (m_puzzle_pieces[i].get_total_collected() == m_lowest_num_collected)
			{
				lowest_pieces.Add(m_puzzle_pieces[i]);
			}	
		}

		if (lowest_pieces.Count < 1)
		{
			return null;
		}

		return lowest_pieces[Random.Range(0, lowest_pieces.Count)];
	}

	/// <summary>
	/// Each piece adds at most m_max_tiers to the capped sum, and the result is truncated. For
	/// example, 4 pieces, 2 tiers and counts 3, 1, 0, 2 give a capped sum of 2+1+0+2=5, and 5/8
	/// gives 62. The raw total of 6 is stored as m_num_of_puzzles_collected. Because of the
	/// truncation, 100 is reached only when the capped sum equals pieces × tiers.
	/// </summary>
	public void update_percent_complete()
	{
		// With no pieces, the previous percentage is kept.
		if (m_puzzle_pieces.Count == 0)
		{
			UnityEngine.Debug.LogError( gameObject.name + ": I have no Puzzle Pieces?", this );
			return;
		}

		int puzzles_collected = 0;
		int capped_collected = 0;
		
		for (int i = 0; i < m_puzzle_pieces.Count; ++i)
		{
			if (m_puzzle_pieces[i].get_total_collected() > 0)
			{
				puzzles_collected += m_puzzle_pieces[i].get_total_collected();
				capped_collected += Mathf.Min(m_puzzle_pieces[i].get_total_collected(), m_max_tiers);
			}
		}
		
		m_num_of_puzzles_collected = puzzles_collected;
		
		int num_pieces_to_complete = 0;
		
		num_pieces_to_complete = m_puzzle_pieces.Count * m_max_tiers;
		
		int completion_percentage = (int)(((float)capped_collected/(float)num_pieces_to_complete)*100.0f);
		// Counts are capped at m_max_tiers per piece, so the ratio stays at most 1. The value is
		// still clamped so that is_puzzle_board_complete() sees exactly 100.
		if (completion_percentage > 100)
		{
			UnityEngine.Debug.LogError( gameObject.name + ": percentage complete is more than 100", this );
			
			completion_percentage = 100;
		}
		
		m_percent_complete = completion_percentage;
	}
	
	public void display_percent_complete()
	{
		if (!m_i_have_a_button || m_completion_text == null)
		{
			return;
		}
		
		m_completion_text.text = get_percent_complete().ToString() + "%";
	}

	/// <summary>
	/// Rewards are paid before the count is incremented and saved under this board's id. The lowest
	/// count, the percentage, the displayed text and the overlays are then refreshed in that order.
	/// An unknown id returns false with no reward. Ride boards always return false. Other boards
	/// return true once every piece has been collected at least once, and keep returning true on
	/// each later score.
	/// </summary>
	public bool score_piece(int piece_id)
	{
		PuzzlePiece piece = get_piece(piece_id);
		if (piece == null)
		{
			UnityEngine.Debug.LogError( "PuzzleManager: no PuzzlePiece component" , this );
 			return false;
		}
		
		give_puzzle_piece_rewards(piece);

		piece.increment_collected();
		piece.save_puzzle(m_puzzle_board_id);
		
		update_lowest_num_collected();

		update_percent_complete();
		
		display_percent_complete();
		
		update_puzzle_overlays();

		if (spawns_ride_pieces())
		{
			return false;
		}

		if (m_lowest_num_collected >= 1)
		{
			if (m_reward_text)
			{
				m_reward_text.SetActive(false);
			}

			return true;
		}
		
		return false;		
	}

	/// <summary>
	/// The range check assumes piece ids run from 0 to Count-1. An id outside that range logs an
	/// error and returns null, even if some piece holds that id.
	/// </summary>
	public PuzzlePiece get_piece(int piece_id)
	{
		if (piece_id >= 0 && piece_id < m_puzzle_pieces.Count)
		{
			for (int i = 0; i < m_puzzle_pieces.Count; ++i)
			{
				if (m_puzzle_pieces[i].get_puzzle_id() == piece_id)
				{
					return m_puzzle_pieces[i];
				}
			}	
		}
		
		UnityEngine.Debug.LogError( gameObject.name + ": Couldn't find piece " + piece_id.ToString() , this );
		return null;
	}

	/// <summary>
	/// Each non-null piece loads its saved state under this board's id. Stored ints of 1 become
	/// true and anything else becomes false.
	/// </summary>
	private void load()
	{
		if (m_loaded_puzzle_pieces)
		{
			UnityEngine.Debug.LogError( "PuzzleBoard[" + m_display_name + "]: attempting to load data again", this );
			return;
		}
		
		for (int i = 0; i < m_puzzle_pieces.Count; i++)
		{
			if (m_puzzle_pieces[i] == null)
			{
				UnityEngine.Debug.LogError("Puzzle[" + m_puzzle_board_id.ToString() + "][" + i.ToString() + "] ("+ gameObject.name + ") ---> puzzle = null", this);
			}
			else
			{
				m_puzzle_pieces[i].load_puzzle(m_puzzle_board_id);
			}
		}
		
		m_first_time_click_open_subpuzzle_button = PlayerPrefs.GetInt("PuzzleBoard[" + m_puzzle_board_id.ToString() + "]::open_button::first_time_click", 0) == 1;
		m_first_time_click_after_unlock_open_subpuzzle_button = PlayerPrefs.GetInt("PuzzleBoard[" + m_puzzle_board_id.ToString() + "]::open_button::first_time_click_after_unlock", 0) == 1;
		
		// This key has no board id, so it is shared by all boards: once any sub-puzzle has been
		// opened, every board destroys its arrow on load.
		if (PlayerPrefs.GetInt("clicked_on_subpuzzle_icon", 0) == 1)
		{
			Destroy(m_pulsating_arrow);
		}
		
		m_loaded_puzzle_pieces = true;
	}

	/// <summary>
	/// While the board is locked, the button glows until the first click. Once unlocked, it glows
	/// again until a click is made in the unlocked state, because a separate flag is used.
	/// </summary>
	public bool is_button_glowing()
	{
		if (are_conditions_satisfied())
		{
			return !m_first_time_click_after_unlock_open_subpuzzle_button;	
		}
		else
		{
			return !m_first_time_click_open_subpuzzle_button;
		}
	}
	
	/// <summary>
	/// Pays this board's dozer dollar reward again when a completed board is carried over from a
	/// version below a threshold that differs per platform. The label records the move as
	/// "old-&gt;current".
	/// </summary>
	private void version_patch()
	{
		float old_version = sGame.get_previous_version();
		float cur_version = sGame.get_current_version();
	
		// Platforms other than the three checked get nothing here.
		if (Platforms.platform == Platform.WindowsCL)
		{
			if (old_version < 10.0f && is_puzzle_board_complete())
			{
				State.add_dozer_dollars(m_dozer_dollar_reward, State.DozerDollarEarnType.VersionPatch, old_version + "->" + cur_version);
			}
		}
		else if (Platforms.platform == Platform.WindowsDemo)
		{
			if (old_version < 6.0f && is_puzzle_board_complete())
			{
				State.add_dozer_dollars(m_dozer_dollar_reward, State.DozerDollarEarnType.VersionPatch, old_version + "->" + cur_version);
			}
		}
        else if (Platforms.platform == Platform.Amazon)
        {
            if (!Platforms.isAmazon && old_version < 4.1f && is_puzzle_board_complete())
            {
                State.add_dozer_dollars(m_dozer_dollar_reward, State.DozerDollarEarnType.VersionPatch, old_version + "->" + cur_version);
            }
        }
	}
	
	/// <summary>
	/// An iterator, so the body runs only when it is started as a coroutine. It waits one frame at
	/// a time while the completed-puzzle popup is active, then pays the board's coins, XP and dozer
	/// dollars.
	/// </summary>
	public System.Collections.IEnumerator give_puzzle_board_rewards()
	{
		while (PuzzleManager.PuzzleCompletedPopupActive)
		{
			yield return new WaitForEndOfFrame();
		}

		give_reward_coins(m_coin_reward);
		give_reward_xp(m_xp_reward);
		give_reward_dozer_dollars(m_dozer_dollar_reward);
	}

	private void give_puzzle_piece_rewards(PuzzlePiece piece)
	{
		if (piece == null)
		{
			UnityEngine.Debug.LogError("give_puzzle_piece_rewards()--->Null reference", this);
			return;
		}

		give_reward_coins(piece.get_reward_coins());
		give_reward_xp(piece.get_reward_xp());
		give_reward_dozer_dollars(piece.get_reward_dozer_dollars());
	}
	
	/// <summary>
	/// Rewards of zero or less are ignored. Coins are dropped without any message if no player
	/// script is present.
	/// </summary>
	private static void give_reward_coins(int reward)
	{
		if (reward <= 0)
		{
			return;
		}

		if(State.s_pan_player_script)
		{
			State.s_pan_player_script.add_coin_to_player(reward, true);
		}
	}

	/// <summary>
	/// Needs m_progression, which is set only by init.
	/// </summary>
	private void give_reward_xp(int reward)
	{
		if (reward <= 0)
		{
			return;
		}

		m_progression.Add_XP(reward, true);
	}
	
	/// <summary>
	/// The board's display name is passed as the label for the earned dollars.
	/// </summary>
	private void give_reward_dozer_dollars(int reward)
	{
		if (reward <= 0)
		{
			return;
		}
	
		State.add_dozer_dollars(reward, State.DozerDollarEarnType.PuzzleBoardReward, get_display_name());
	}
	
	/// <summary>
	/// With no pieces, it logs an error and leaves the old minimum in place.
	/// </summary>
	private void update_lowest_num_collected()
	{
		if (m_puzzle_pieces.Count > 0)
		{
			m_lowest_num_collected = m_puzzle_pieces[0].get_total_collected();
			for (int i = 1; i < m_puzzle_pieces.Count; i++)
			{
				if (m_puzzle_pieces[i].get_total_collected() < m_lowest_num_collected)
				{
					m_lowest_num_collected = m_puzzle_pieces[i].get_total_collected();
				}
			}
		}
		else
		{
			UnityEngine.Debug.LogError( "m_puzzle_pieces.Count < 0, trying to access an empty array", this );
		}
	}
	
	/// <summary>
	/// Called after loading and after every score so each piece refreshes its overlays.
	/// </summary>
	private void update_puzzle_overlays()
	{
		for (int i = 0; i < m_puzzle_pieces.Count; ++i)
		{
			m_puzzle_pieces[i].setPuzzle_overlays(1);
		}
	}

	/// <summary>
	/// Checked in this order. First, board 1 unlocks when the puzzle manager exists and
	/// s_ignore_requirements is set. Next, any single satisfied UnlockCondition unlocks the board,
	/// whatever the prerequisites say. Otherwise every Prerequisite must be satisfied. With no
	/// components of either kind, the result is true.
	/// </summary>
	public bool are_conditions_satisfied()
	{
		if (State.s_puzzle_manager_script && 
			PuzzleManager.s_ignore_requirements && 
			m_puzzle_board_id == 1)
		{
			return true;
		}

		if (m_unlock_conditions == null)
		{
			UnityEngine.Debug.LogError("m_unlock_conditions is null", this);
			return false;
		}

		// The casts hold because init fills these lists using GetComponents of the matching type.
		foreach (UnlockCondition condition in m_unlock_conditions)
		{
			if (condition.are_conditions_satisfied())
			{
				return true;
			}
		}

		if (m_prerequisites == null)
		{
			UnityEngine.Debug.LogError("m_prerequisites is null", this);
			return false;
		}

		foreach (Prerequisite prereq in m_prerequisites)
		{
			if (!prereq.are_conditions_satisfied())
			{
				return false;
			}
		}

		return true;
	}

	public GameObject get_open_button()
	{
		return m_my_button_open;
	}

	/// <summary>
	/// Switches off the GlowPulse on the open button's parent and saves each first-click flag once.
	/// The after-unlock flag is set only if the board is unlocked at the moment of the click.
	/// </summary>
	protected void set_glow_flags()
	{
		if (m_my_button_open && m_my_button_open.transform.parent)
		{
			GlowPulse glow = m_my_button_open.transform.parent.GetComponent<GlowPulse>();
			if (glow != null)
			{
				glow.enable_glow(false);
			}
		}
		
		if (!m_first_time_click_open_subpuzzle_button)
		{
			m_first_time_click_open_subpuzzle_button = true;
			PlayerPrefs.SetInt("PuzzleBoard[" + m_puzzle_board_id.ToString() + "]::open_button::first_time_click", m_first_time_click_open_subpuzzle_button ? 1 : 0);
		}

		if (!m_first_time_click_after_unlock_open_subpuzzle_button && are_conditions_satisfied())
		{
			m_first_time_click_after_unlock_open_subpuzzle_button = true;
			PlayerPrefs.SetInt("PuzzleBoard[" + m_puzzle_board_id.ToString() + "]::open_button::first_time_click_after_unlock", m_first_time_click_after_unlock_open_subpuzzle_button ? 1 : 0);
		}
	}

	/// <summary>
	/// Ignored while any sub-puzzle is open. The open attempt happens before the glow flags are
	/// updated.
	/// </summary>
	public void on_open_button()
	{
		if (PuzzleScreen.get_is_sub_puzzle_open())
		{
			return;
		}
		
		button_up_open_puzzle();
		
		set_glow_flags();
	}

	/// <summary>
	/// Touches are tried in this order: the open button, the close button, each piece's Button_Up,
	/// then handle_buttons. The first match wins, and true means the touch was consumed.
	/// </summary>
	public bool button_up(GameObject touched_object)
	{
		if (touched_object == m_my_button_open)
		{
			on_open_button();
			return true;
		}
		else if (touched_object == m_my_button_close)
		{
			PuzzleScreen.close_sub_puzzle(true);
			return true;
		}
		else
		{
			for (int i = 0; i < m_puzzle_pieces.Count; i++)
			{
				// test if a puzzle's button was touched
				PuzzlePiece piece = m_puzzle_pieces[i].Button_Up(touched_object, m_puzzle_board_id);
				if (piece)
				{
					// Without a popup manager, the piece touch is reported as not handled.
					if(State.s_popup_window_manager == null)
					{
						return false;
					}
				
					GameObject popup_window = null; 
					string display_details = string.Empty; 
					PopupWindowParam[] parameter_list = null;
					
					// Ride pieces that have been collected get all three parameters, including the
					// piece itself; every other case passes only the display object and the text.
					// The parameters are initialized after the arrays are built, which works
					// because the arrays hold references.
					PopupWindowParam display_game_object_param = ScriptableObject.CreateInstance<PopupWindowParam>();
					PopupWindowParam display_text_param = ScriptableObject.CreateInstance<PopupWindowParam>();
					PopupWindowParam puzzle_piece_param = ScriptableObject.CreateInstance<PopupWindowParam>();
					
					if (piece.get_is_ride_piece())
					{
						if (piece.get_total_collected() > 0)
						{	
							// The plural follows the count: 1 gives "Piece" and 3 gives "Pieces".
							display_details = "You collected\n" + piece.get_total_collected() + " " + piece.get_display_name() + " Piece" + (piece.get_total_collected() == 1 ? "" : "s") + "!" ;
							parameter_list = new PopupWindowParam[] {display_game_object_param, display_text_param, puzzle_piece_param};
							popup_window = m_popup_window_piece_collected;
						}
						else
						{	
							display_details = "\nYou must collect the\n" + piece.get_display_name() + " Piece\nto get the reward.\nThis piece is very heavy!" + "\n\n\n\n\n";
							parameter_list = new PopupWindowParam[] {display_game_object_param, display_text_param};
							popup_window = m_popup_window_piece_uncollected;
						}
					}
					else if (piece.get_total_collected() > 0)
					{	
						display_details = m_display_name + " Puzzle is\n" + get_percent_complete() + "% Complete!";
						parameter_list = new PopupWindowParam[] {display_game_object_param, display_text_param};
						popup_window = m_popup_window_piece_collected;
					}
					else if (piece.get_total_collected() == 0)
					{
						display_details = "You must collect the\n" + piece.get_display_name() + " Prize";
						parameter_list = new PopupWindowParam[] {display_game_object_param, display_text_param};
						popup_window = m_popup_window_piece_uncollected;
					}

					puzzle_piece_param.init(PopupWindowParam.Type.PuzzlePiece, piece);
					display_game_object_param.init(PopupWindowParam.Type.DisplayObject, piece.get_prefab());
					display_text_param.init(PopupWindowParam.Type.TextMain, display_details);
					State.s_popup_window_manager.show_popup_window(popup_window, parameter_list);
					
					// The parameters are destroyed as soon as show_popup_window returns, so the
					// popup has to read them during that call.
					Destroy(display_game_object_param);
					Destroy(display_text_param);
					Destroy(puzzle_piece_param);
					
					return true;
				}
			}

			if (handle_buttons(touched_object))
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// A ButtonCallback matches when the touched object is its own GameObject or a direct child;
	/// deeper descendants do not match. Every ButtonCallback on the matched object is then called,
	/// and the scan ends at the first match.
	/// </summary>
	public bool handle_buttons(GameObject touched_object)
	{
		if (m_button_callbacks == null)
		{
			return false;
		}

		foreach (ButtonCallback button in m_button_callbacks)
		{
			if (button != null)
			{
				bool found = false;
				if (button.gameObject == touched_object)
				{
					UnityEngine.Debug.Log("Clicked on button " + touched_object.name, this);
					found = true;
				}

				foreach (Transform child_transform in button.transform)
				{
					if (child_transform.gameObject == touched_object)
					{
						UnityEngine.Debug.Log("Clicked on button " + touched_object.name, this);
						found = true;
					}
				}

				if (found)
				{
					ButtonCallback[] callbacks = button.GetComponents<ButtonCallback>();
					foreach (ButtonCallback callback in callbacks)
					{
						if (callback != null)
						{
							callback.button_up(touched_object);
						}
					}
					return true;
				}
			}	
		}

		return false;
	}
	
	/// <summary>
	/// When the board is locked, the locked popup is shown only if both the popup manager and the
	/// popup exist; otherwise an error is logged.
	/// </summary>
	protected virtual void button_up_open_puzzle()
	{
		if (are_conditions_satisfied())
		{
			open_sub_puzzle();
		}
		else if (State.s_popup_window_manager && m_popup_window_puzzle_locked)
		{
			State.s_popup_window_manager.show_popup_window(m_popup_window_puzzle_locked);
		}
		else
		{
			UnityEngine.Debug.LogError("No Case Setup for puzzle board " + gameObject.name + " with popup window puzzle locked set to " + m_popup_window_puzzle_locked + "!", this);	
		}
	}
	
	/// <summary>
	/// Does nothing without a button or sub-puzzle, or while another sub-puzzle is open. The first
	/// opening on any board destroys the pulsating arrow and sets the shared PlayerPrefs flag. The
	/// open button's position is passed as the sub-puzzle's origin.
	/// </summary>
	public void open_sub_puzzle()
	{
		if (!m_i_have_a_button || m_sub_puzzle == null)
		{
			return;
		}
		
		if (PuzzleScreen.get_is_sub_puzzle_open())
		{
			return;
		}

		if (PlayerPrefs.GetInt("clicked_on_subpuzzle_icon", 0) == 0)
		{
			Destroy(m_pulsating_arrow);
			PlayerPrefs.SetInt("clicked_on_subpuzzle_icon", 1);
		}

		m_sub_puzzle.Open_Sub_Puzzle(m_my_button_open.transform.position, this);
	}

	/// <summary>
	/// Glow effects are refreshed through the puzzle manager before the sub-puzzle closes.
	/// </summary>
	public virtual void close_sub_puzzle(bool show_popup)
	{
		if (!m_i_have_a_button || m_sub_puzzle == null)
		{
			return;
		}

		if (!PuzzleScreen.get_is_sub_puzzle_open())
		{
			return;
		}
		
		if (State.s_puzzle_manager_script != null)
		{
			State.s_puzzle_manager_script.update_glow_effects();
		}
		
		m_sub_puzzle.Close_Sub_Puzzle();
	}
	
	/// <summary>
	/// Compares the board's full capacity with the pieces already collected plus those on the
	/// field. For example, 3 pieces × 2 tiers = 6; with 4 collected and 2 on the field, the result
	/// is false.
	/// </summary>
	public bool can_spawn_more_pieces()
	{
		int total_collected = get_total_collected_pieces();
		int total_on_field = get_total_spawned_pieces_on_field();
		return (m_max_tiers*m_puzzle_pieces.Count != (total_collected + total_on_field));
	}
	
	/// <summary>
	/// Each listed PuzzleUnlockCallback is used to fetch every PuzzleUnlockCallback on its
	/// GameObject, so listing two components from one object calls that object's callbacks twice.
	/// </summary>
	public void update_unlock_status()
	{
		bool conditions_met = are_conditions_satisfied();

		if (m_unlock_callbacks != null)
		{
			foreach (PuzzleUnlockCallback callback in m_unlock_callbacks)
			{
				PuzzleUnlockCallback[] callbacks = callback.GetComponents<PuzzleUnlockCallback>();
				foreach (PuzzleUnlockCallback puc in callbacks)
				{
					if (puc != null)
					{
						puc.call(conditions_met);
					}
				}
			}
		}

		if (m_puzzle_screen != null && m_scrolling_border_to_enable >= 0)
		{
			m_puzzle_screen.set_scrolling_borders_enabled(m_scrolling_border_to_enable, conditions_met);
		}
	}

	public int get_unlock_cost(){ return m_dozer_dollar_unlock_cost; }
   
	/// <summary>
	/// Negative costs are clamped to 0.
	/// </summary>
	public void set_unlock_cost(int dozer_dollars_in) { m_dozer_dollar_unlock_cost = Mathf.Max(0, dozer_dollars_in); }
	public bool spawns_ride_pieces(){ return m_spawns_ride_pieces; }
}
