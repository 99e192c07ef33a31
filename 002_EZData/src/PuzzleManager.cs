/*
 * Decides when puzzle piece prefabs are dropped onto the field, tracks the live pieces, and
 * resolves each one as scored or guttered. increment_puzzle_counter moves spawn counters toward a
 * threshold and starts spawn_puzzle_coroutine, which instantiates the piece, tags it with a
 * PuzzleTrinket holding board and piece ids, and adds it to m_spawned_puzzle. score_puzzle_piece
 * and gutter_puzzle read those ids back, update the board and UI, then remove and destroy the
 * object, which lets the next spawn happen. init must run first: it restores saved pieces,
 * initialises the boards, then loads the counters. The save methods refuse to write until the
 * matching load flag is set. Pieces on the field are written to PlayerPrefs on pause and quit, and
 * the counters are written as they change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// A MonoBehaviour so it can run the spawn, reward and unlock-popup coroutines; init publishes it
/// through State.s_puzzle_manager_script.
/// </summary>
public class PuzzleManager : MonoBehaviour
{
#region PUZZLE_INDEXES
	/// <summary>
	/// Positions in m_puzzle_boards. The inspector array must be ordered to match, because
	/// get_next_puzzle_board, the ride spawn paths and the cheats look boards up by these indexes,
	/// not by m_puzzle_board_id.
	/// </summary>
	public 	const	int 		RIDE_PUZZLE_INDEX 						= 0;
	public 	const	int 		COIN_DOZER_PUZZLE_INDEX 				= 1;
	public 	const	int 		FROG_TOSS_PUZZLE_INDEX 					= 2;
	public 	const	int 		HORSE_FRENZY_PUZZLE_INDEX 				= 3;
	public 	const	int 		PRIZE_CLAW_PUZZLE_INDEX 				= 4;
	public 	const	int 		PAPLINKO_PUZZLE_INDEX 					= 5;
	public 	const	int 		NORTH_A_PUZZLE_INDEX 					= 6;
#endregion
	
#region DATA_MEMBERS
	/// <summary>
	/// Player level for the unlock popup; on_level_change reacts only when a level change crosses
	/// it from below.
	/// </summary>
	[SerializeField]			int			m_puzzle_system_unlock_level			= 5;
	/// <summary>
	/// Board ids stored in trinkets and PlayerPrefs are used directly as indexes into this array
	/// after puzzle_id_bounds_check, so each board's position and id must agree.
	/// </summary>
	[SerializeField]			PuzzleBoard[]m_puzzle_boards;
	[SerializeField]			GameObject	m_puzzle_piece_fx;
	/// <summary>
	/// Handed to each RidePieceEffect added to a spawned ride piece.
	/// </summary>
	[SerializeField]			Transform	m_ride_piece_explosion_target;
	[SerializeField]			GameObject	back_prizes_puzzle_bar			= null;
								/// <summary>
								/// Counts calls to increment_puzzle_counter that pass its
								/// eligibility checks since the last regular spawn; persisted as
								/// "puzzle_spawn_counter".
								/// </summary>
								int 		m_puzzle_counter;
								/// <summary>
								/// Rises together with m_puzzle_counter; a value of 20 or more
								/// allows a Ride or North A spawn when the regular threshold is not
								/// reached.
								/// </summary>
								int 		m_ride_puzzle_counter;
								/// <summary>
								/// Loaded with a default of 20 and raised by 2 for each scored ride
								/// piece. Half of it becomes the ride counter after a ride piece is
								/// guttered.
								/// </summary>
								int 		m_ride_puzzle_counter_limit;
	/// <summary>
	/// Live pieces on the field. Any entry makes is_puzzle_piece_spawned true, so removing each
	/// piece when it is scored or guttered is what allows the next normal spawn.
	/// </summary>
	private						List<GameObject> m_spawned_puzzle 				= new List<GameObject>();
	
	public	const	int 		RIDE_PUZZLE_MAX_TIERS 					= 5;
	
	/// <summary>
	/// Static so the unlock cheat can set it without an instance; load_status overwrites it from
	/// PlayerPrefs and from the per-platform upgrade rules.
	/// </summary>
	public						static bool	s_ignore_requirements			= false;
	
	                    		/// <summary>
	                    		/// Set once saved field pieces are restored. save_puzzles_on_field
	                    		/// refuses to write before this, so an empty, not yet loaded list
	                    		/// cannot replace the saved count with zero.
	                    		/// </summary>
	                    		bool        m_loaded_field;
	                    		/// <summary>
	                    		/// Set at the end of load_status; save_counters and
	                    		/// save_ride_counter_limit write nothing before it, so
	                    		/// zero-initialised fields do not overwrite stored values.
	                    		/// </summary>
	                    		bool        m_loaded_status;
	
	private 				Progression m_progression;
	
	// Events
	public static event System.Action<string, int, int> on_puzzle_piece_collected_event;
	/// <summary>
	/// Raised from score_puzzle_piece only when score_piece reports the board complete. It passes
	/// the board display name with spaces removed, plus the board's coin and xp rewards.
	/// </summary>
	public static event System.Action<string, int, int> on_puzzle_board_completed_event;
	/// <summary>
	/// Raised with the piece display name once the piece, its trinket data and its sparkle effect
	/// are in place.
	/// </summary>
	public static event System.Action<string> 			on_puzzle_piece_spawned_event;
	/// <summary>
	/// Raised only for pieces whose trinket ids pass puzzle_id_bounds_check, and only after the
	/// piece has been removed from the list and destroyed.
	/// </summary>
	public static event System.Action<string> 			on_puzzle_piece_guttered_event;
	
	/// <summary>
	/// Ride spawns look up the floor by this name and duplicate it in place; the copy gets the
	/// explosion name and the original is left unchanged.
	/// </summary>
	private	const	string		MACHINE_FLOOR_NAME		= "MBP_Floor";	
	private	const	string		MACHINE_FLOOR_EXPLOSION_NAME		= "MBP_Floor_Explosion";	
	public	const	string		PUZZLE_GAMEOBJECT_TAG		= "Puzzle";	
#endregion

	
	
	
#region NGUIBINDING
	/// <summary>
	/// Each popup flag is a static EZData property that UI bindings can observe; the bool wrappers
	/// read and write through GetValue and SetValue.
	/// </summary>
	public static EZData.Property<bool> PuzzleCollectedPopupActiveProperty { get { return _privatePuzzleCollectedPopupActiveProperty; } }
        private static readonly EZData.Property<bool> _privatePuzzleCollectedPopupActiveProperty = new EZData.Property<bool>();
        public static bool PuzzleCollectedPopupActive
        {
            get { return PuzzleCollectedPopupActiveProperty.GetValue(); }
            set { PuzzleCollectedPopupActiveProperty.SetValue(value); }
        }

        public static EZData.Property<bool> PuzzleCompletedPopupActiveProperty { get { return _privatePuzzleCompletedPopupActiveProperty; } }
        private static readonly EZData.Property<bool> _privatePuzzleCompletedPopupActiveProperty = new EZData.Property<bool>();
        public static bool PuzzleCompletedPopupActive
        {
            get { return PuzzleCompletedPopupActiveProperty.GetValue(); }
            set { PuzzleCompletedPopupActiveProperty.SetValue(value); }
        }

        public static EZData.Property<bool> PuzzlesUnlockedPopupActiveProperty { get { return _privatePuzzlesUnlockedPopupActiveProperty; } }
        private static readonly EZData.Property<bool> _privatePuzzlesUnlockedPopupActiveProperty = new EZData.Property<bool>();
        public static bool PuzzlesUnlockedPopupActive
        {
            get { return PuzzlesUnlockedPopupActiveProperty.GetValue(); }
            set { PuzzlesUnlockedPopupActiveProperty.SetValue(value); }
        }

        public static EZData.Property<bool> RidePuzzlePiecePopupActiveProperty { get { return _privateRidePuzzlePiecePopupActiveProperty; } }
        private static readonly EZData.Property<bool> _privateRidePuzzlePiecePopupActiveProperty = new EZData.Property<bool>();
        public static bool RidePuzzlePiecePopupActive
        {
            get { return RidePuzzlePiecePopupActiveProperty.GetValue(); }
            set { RidePuzzlePiecePopupActiveProperty.SetValue(value); }
        }
#endregion
	
	/// <summary>
	/// Under the Conditional attribute, calls to this method run only when UNITY_EDITOR is defined.
	/// It only logs and changes no state.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if( back_prizes_puzzle_bar == null ){
			Debug.LogError("back_prizes_puzzle_bar not hooked up.", this);
		}
		if( m_puzzle_piece_fx == null ){
			Debug.LogError("m_puzzle_piece_fx not hooked up.", this);
		}
		
		if( m_puzzle_boards.Length < 1 ){
			Debug.LogError("m_puzzle_boards is empty!", this);
		}
		
		if( m_ride_piece_explosion_target == null ){
			Debug.LogError("m_ride_piece_explosion_target not hooked up.", this);
		}
		
		for(int i=0; i<m_puzzle_boards.Length; i++){
			if(m_puzzle_boards[i] == null){
				Debug.LogError("m_puzzle_boards["+i+"] puzzle is null", this);
			}
		}
		
		// Compares every pair of board ids, so each duplicated pair is logged twice, once from
		// each side.
		for(int i=0; i<m_puzzle_boards.Length; i++){
			for(int j=0; j<m_puzzle_boards.Length; j++){
				if(i!=j){
					if( m_puzzle_boards[i].m_puzzle_board_id == m_puzzle_boards[j].m_puzzle_board_id ){
						Debug.LogError("m_puzzle_boards["+i+"] ---> "+m_puzzle_boards[i].name+" ID is duplicated with "+m_puzzle_boards[j].name, this);
					}
				}
			}
		}
	}

	// We have to wait for Progression to finish 'init' before starting init, but order from game manager won't allow.
	// So progression is handling initializing trinkets
	public void init( Progression progression )
	{
		// Stored before init_puzzle_boards, which passes it on to every board.
		m_progression = progression;
		State.s_puzzle_manager_script = this;
		// These subscriptions save on pause and quit, show the unlock popup on a level change, and
		// refresh glows when the puzzle screen opens.
		SessionManager.on_application_pause_event += on_application_pause;
		SessionManager.on_application_quit_event += on_application_quit;
		Progression.on_level_change_event += on_level_change;	
		Menus.on_before_screen_change_event += on_before_screen_change_event;
		
		// Order matters: the field is restored first and the boards are initialised next. Only
		// then does load_status set m_loaded_status, so any save_counters call before that logs an
		// error and writes nothing.
		load_puzzle_on_field();
		init_puzzle_boards();
		load_status();
	}
	
	
	/**
	 *	Check if PuzzleManager can spawn a puzzle (i.e. puzzle piece is not already spawned, next puzzle board exists and is not completed, and that the next puzzle board has a valid puzzle piece yet to be collected)
	 */
	public bool can_spawn_puzzle_piece()
	{
		// Pre-checks
		if( is_puzzle_piece_spawned() ) { return false; }	// A puzzle piece is already spawned
		
		// Check for eligible puzzle
		PuzzleBoard puzzle_board = get_next_puzzle_board();
		if( puzzle_board == null ) { return false; }		// Next puzzle board doesn't exist or it is completed
		PuzzlePiece puzzle_piece = puzzle_board.get_next_puzzle_piece();
		if( puzzle_piece == null ) { return false; }		// Next puzzle board doesn't have a valid puzzle piece yet to be collected
		
		// Passed all checks
		return true;
	}
	
	
	/// <summary>
	/// Called once per spawn opportunity. Returns true only when it started a spawn coroutine. A
	/// regular board wins once m_puzzle_counter exceeds the threshold; otherwise the ride counter
	/// can trigger a Ride or North A piece. Counters are saved on every path past the early checks.
	/// </summary>
	public bool increment_puzzle_counter()
	{
		// Pre-checks
		if( is_puzzle_piece_spawned() ) { return false; }	// A puzzle piece is already spawned
		
		// Check for eligible puzzle
		PuzzleBoard puzzle_board = get_next_puzzle_board();
		if( puzzle_board == null ) { return false; }		// Next puzzle board doesn't exist or it is completed
		
		if( !puzzle_board.are_conditions_satisfied() ) { return false; }	// Level or item duplicator requirements not satisfied

		m_puzzle_counter++;
		m_ride_puzzle_counter++;	 // spawn counter for ride piece only
		int number_of_pieces_collected = puzzle_board.get_number_of_puzzles_collected();
		int count_modifier = puzzle_board.get_count_modifier();
		// Example: with 2 pieces collected, a drop bonus index of 1 and a modifier of 0, the
		// threshold is 3+4+1+0 = 8. The call that brings the counter to 9 spawns, because 9 > 8.
		// Any positive bonus index or modifier raises the threshold.
		int chance_for_tokens_to_spawn = 3 + (2 * number_of_pieces_collected) + State.s_drop_frequency_bonus_index + count_modifier;	// chance decreases with each piece collected
		if(m_puzzle_counter > chance_for_tokens_to_spawn){
			spawn_puzzle( puzzle_board );	// Starts spawning Puzzle Coroutine
			// Checks to see if the Ride Piece Counter Needs to be pulled back
			if(m_ride_puzzle_counter >= 20){
				m_ride_puzzle_counter = 15;
			}
			// Reset the general counter
			m_puzzle_counter = 0;
			save_counters();
			return true;
		}
		else if(should_spawn_ride_puzzle_piece() && (m_ride_puzzle_counter >= 20)) 
		{
			// The bare board test uses Unity's object-to-bool conversion, which is false for a
			// null or destroyed board.
			if( m_puzzle_boards[RIDE_PUZZLE_INDEX] && m_puzzle_boards[RIDE_PUZZLE_INDEX].are_conditions_satisfied() && !m_puzzle_boards[RIDE_PUZZLE_INDEX].is_puzzle_board_complete())
			{
				spawn_puzzle( m_puzzle_boards[RIDE_PUZZLE_INDEX] );	// No need to count up the main puzzle counter here?
				// Only the ride counter is reset here; m_puzzle_counter keeps counting toward the
				// next regular spawn.
				m_ride_puzzle_counter = 0;
				save_counters();
				return true;
			}
			else if(m_puzzle_boards[NORTH_A_PUZZLE_INDEX] && m_puzzle_boards[NORTH_A_PUZZLE_INDEX].are_conditions_satisfied() && !m_puzzle_boards[NORTH_A_PUZZLE_INDEX].is_puzzle_board_complete())
			{
				spawn_puzzle( m_puzzle_boards[NORTH_A_PUZZLE_INDEX] );	// No need to count up the main puzzle counter here?
				m_ride_puzzle_counter = 0;
				save_counters();
				return true;
			}
		}
		save_counters();
		return false;
	}
	

	//
	// We only allow to spawn one puzzle piece on the board table at a time.
	//
	public bool is_puzzle_piece_spawned()
	{
		// Any entry counts, including one whose object was destroyed. Such entries are pruned only
		// in save_puzzles_on_field.
		return m_spawned_puzzle.Count > 0;
	}
	
	public List<GameObject> get_all_spawned_puzzle_pieces()
	{
		// Returns the live list itself, so a caller that changes it changes the spawn state this
		// class relies on.
		return m_spawned_puzzle;
	}
	
	
	/// <summary>
	/// Handles a piece that left the field without being collected. It removes and destroys the
	/// piece, refreshes the timer boards and raises the guttered event, and no board score changes.
	/// </summary>
	public void gutter_puzzle( GameObject puzzle_piece_guttered )
	{
		// Invalid calls still destroy the object so it does not remain on the field unlisted.
		if( puzzle_piece_guttered == null  || !is_puzzle_piece_spawned() ){
			Debug.LogError("PuzzleManager: puzzle reference or gameobject is null.", this);
			Destroy(puzzle_piece_guttered);
			return;
		}
		
		if( !is_this_puzzle_on_the_field(puzzle_piece_guttered) ){
			Debug.LogError("PuzzleManager: m_spawned_puzzle could not find "+puzzle_piece_guttered.name, this);
			Destroy(puzzle_piece_guttered);
			return;
		}
		
		PuzzleTrinket puzzle_trinket = puzzle_piece_guttered.GetComponent<PuzzleTrinket>();
		if (puzzle_trinket != null)
		{
			if(puzzle_trinket.m_is_ride_piece){
				// Example: with a limit of 20 the counter becomes 10, so ten more counted calls to
				// increment_puzzle_counter reach the 20 needed for the next ride spawn.
				m_ride_puzzle_counter = (m_ride_puzzle_counter_limit / 2);
			}
		}
		else
		{
			Debug.LogError("PuzzleManager: "+puzzle_piece_guttered.name+" doesn't have a PuzzleTrinket component", this);
			m_spawned_puzzle.Remove(puzzle_piece_guttered);
			Destroy(puzzle_piece_guttered);
			update_puzzle_board_timer_status();
			return;
		}
		
		// The ids are copied out first because the event below needs them after the object is
		// gone.
		int guttered_board_id = puzzle_trinket.m_board_id;
		int guttered_puzzle_id = puzzle_trinket.m_puzzle_id;

		m_spawned_puzzle.Remove(puzzle_piece_guttered);
		Destroy(puzzle_piece_guttered);
		
		update_puzzle_board_timer_status();

		if(puzzle_id_bounds_check(guttered_board_id, guttered_puzzle_id) && on_puzzle_piece_guttered_event != null)
			on_puzzle_piece_guttered_event(m_puzzle_boards[guttered_board_id].get_piece(guttered_puzzle_id).get_display_name());
		
		
	}
	
	
	private bool is_this_puzzle_on_the_field( GameObject puzzle_piece )
	{
		for(int i=0; i<m_spawned_puzzle.Count; i++){
			if( m_spawned_puzzle[i] == puzzle_piece ) {
				return true;
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// For valid ids it scores the piece on its board, raises the collected event and, if the board
	/// completes, the completed event and the reward coroutine. Either way it opens the puzzle
	/// screen on that board. The piece is then removed and destroyed, and timers, glows and unlock
	/// states are refreshed.
	/// </summary>
	public void score_puzzle_piece( GameObject puzzle_piece_collected )
	{
		if( puzzle_piece_collected == null  || !is_puzzle_piece_spawned() ){
			Debug.LogError("PuzzleManager: puzzle reference or gameobject is null.", this);
			Destroy(puzzle_piece_collected);
			return;
		}
		
		if( !is_this_puzzle_on_the_field(puzzle_piece_collected) ){
			Debug.LogError("PuzzleManager: m_spawned_puzzle could not find "+puzzle_piece_collected.name, this);
			Destroy(puzzle_piece_collected);
			return;
		}
		
		PuzzleTrinket puzzle_trinket = puzzle_piece_collected.GetComponent<PuzzleTrinket>();
		if (puzzle_trinket == null)
		{
			Debug.LogError("PuzzleManager: "+puzzle_piece_collected.name+" doesn't have a PuzzleTrinket component", this);
			m_spawned_puzzle.Remove(puzzle_piece_collected);
			Destroy(puzzle_piece_collected);
			return;
		}
		
		int collected_board_id = puzzle_trinket.m_board_id;
		int collected_puzzle_id = puzzle_trinket.m_puzzle_id;
		
		// If the trinket ids are out of range nothing is scored, but the piece still falls through
		// to removal and destruction below.
		if(puzzle_id_bounds_check(collected_board_id, collected_puzzle_id)){
			PuzzleBoard puzzle_board = m_puzzle_boards[collected_board_id];  // This board's id is correct
			PuzzlePiece puzzle_piece = puzzle_board.get_piece(collected_puzzle_id);  // This piece's id is correct
			
			// The return value reports whether this piece completed the board and selects the
			// completed or collected branch.
			bool board_is_complete = puzzle_board.score_piece(collected_puzzle_id);

			if(on_puzzle_piece_collected_event != null)
				on_puzzle_piece_collected_event(puzzle_piece.name, puzzle_piece.get_reward_coins(), puzzle_piece.get_reward_xp());

			if(board_is_complete){
				if(on_puzzle_board_completed_event != null)
					on_puzzle_board_completed_event(puzzle_board.get_display_name().Replace(" ",""), puzzle_board.m_coin_reward, puzzle_board.m_xp_reward);
				State.s_sound_script.play_sfx(Sound.SoundFX.CollectionUnlocked, 0f);
				PuzzleCompletedPopupActive = true;
				PuzzleScreen.close_sub_puzzle(false);
				Menus.set_screen(ScreenType.Puzzle,true);
				State.s_puzzle_screen_script.opened_puzzle_screen();
				puzzle_board.open_sub_puzzle();
				// The reward coroutine runs on this manager's StartCoroutine.
				StartCoroutine(puzzle_board.give_puzzle_board_rewards());
				
			} else {
				State.s_sound_script.play_sfx(Sound.SoundFX.PrizeReceived, 0f);
				PuzzleCollectedPopupActive = true;
				PuzzleScreen.close_sub_puzzle(false);
				Menus.set_screen(ScreenType.Puzzle,true);
				State.s_puzzle_screen_script.opened_puzzle_screen();
				puzzle_board.open_sub_puzzle();
								
			}
			
			// Each scored ride piece raises the limit by 2 and saves it at once; the limit only
			// sets how far the counter falls back after a gutter.
			if( puzzle_trinket.m_is_ride_piece ){
				m_ride_puzzle_counter_limit += 2;
				save_ride_counter_limit();
			}
			
			if(State.s_ad_system_script != null)
			{
				State.s_ad_system_script.show_interstitial_on_back_button_press();
				State.s_ad_system_script.set_valnero_placement_id(AppIDs.ValneRoInterstitialContentID03);
			}
		}
		
		
		// Removal comes after the popup and screen calls, so is_puzzle_piece_spawned is still true
		// while they run; the refresh calls after it see the board's new score.
		m_spawned_puzzle.Remove(puzzle_piece_collected);
		Destroy(puzzle_piece_collected);

		update_puzzle_board_timer_status();
		update_glow_effects();
		update_unlock_statuses();
	}
	
	

	/// <summary>
	/// Returns nothing. The checks inside the coroutine decide whether a piece is actually spawned.
	/// </summary>
	public void spawn_puzzle(PuzzleBoard puzzle_board)
	{
		StartCoroutine( spawn_puzzle_coroutine(puzzle_board) );
	}
	
	
	private IEnumerator spawn_puzzle_coroutine(PuzzleBoard puzzle_board)
	{
		if( puzzle_board == null ){ yield break; }
		
		// The one-piece rule is waived for PuzzleBoardLockedByDozerDollars boards, which can add a
		// piece while another is on the field.
		if( is_puzzle_piece_spawned() && puzzle_board as PuzzleBoardLockedByDozerDollars == null ) {
			Debug.LogWarning("PuzzleManager: A puzzle piece is already spawned.", this);
			yield break; // Can't spawn more than one at a time
		}
		
		// Choose next puzzle for board
		PuzzlePiece puzzle = puzzle_board.get_next_puzzle_piece();
		if(puzzle == null){
			Debug.LogWarning("PuzzleManager: no more puzzles to spawn?", this);
			yield break;
		}
		
		// Get Prefab
		GameObject puzzle_prefab = puzzle.get_prefab();
		if(puzzle_prefab == null){
			Debug.LogError("PuzzleManager: puzzle_prefab is null.", this);
			yield break;
		}

		if(State.s_collections_manager_script.TRANS_TRINKET_SPAWN == null){
			Debug.LogError("PuzzleManager: TRANS_TRINKET_SPAWN is null.", this);
			yield break;
		}
		Quaternion spawn_rotation = puzzle_prefab.transform.rotation;
		Vector3 spawn_position = State.s_collections_manager_script.TRANS_TRINKET_SPAWN.position;
		// X is assigned, not offset, so the piece appears within 0.3 either side of x = 0 whatever
		// the spawn transform's x is.
		spawn_position.x = Random.Range(-0.3f, 0.3f);
		
		if(puzzle_board.spawns_ride_pieces())
		{
			RidePuzzlePiecePopupActive = true;
			// SoundScript will be null for 3 oclock release. Disable this for 3 O'Clock release only.
			if(State.s_sound_script != null)
				State.s_sound_script.play_sfx(Sound.SoundFX.GiantCoinFalling, 0f);

			// Ride pieces start 2.5 higher in y and 0.2 lower in z than regular pieces.
			spawn_position.y += 2.5f;
			spawn_position.z -= 0.2f;
			
			// Create the Replacement Floor First
			GameObject orig_floor = GameObject.Find(PuzzleManager.MACHINE_FLOOR_NAME);
			if(orig_floor != null){
				GameObject new_floor = Instantiate(orig_floor, orig_floor.transform.position, orig_floor.transform.rotation) as GameObject;
				if(new_floor != null){
					new_floor.name = PuzzleManager.MACHINE_FLOOR_EXPLOSION_NAME;
					new_floor.layer = 8; // Spawning Layer (DOZER)
				}
			}
			
		}
		// SoundScript will be null for 3 oclock release. Disable this for 3 O'Clock release only.
		else if(State.s_sound_script != null)
			State.s_sound_script.play_sfx(Sound.SoundFX.NewPrizeAppears, 0f);
		
		GameObject spawned_piece = Instantiate(puzzle_prefab, spawn_position, spawn_rotation) as GameObject;
		if(spawned_piece == null){
			Debug.LogError("PuzzleManager: spawned_piece is null.", this);
			yield break;
		}
		// From here the piece is listed, so it blocks further normal spawns until it is scored or
		// guttered.
		m_spawned_puzzle.Add(spawned_piece);
		
		// score_puzzle_piece, gutter_puzzle and save_puzzles_on_field read these ids back from the
		// trinket.
		PuzzleTrinket trinket = spawned_piece.AddComponent<PuzzleTrinket>();
		if(trinket == null){
			Debug.LogError("PuzzleManager: could not add PuzzleTrinket component to spawned puzzle piece", this);
			yield break;
		}
		trinket.m_board_id = puzzle_board.m_puzzle_board_id;
		trinket.m_puzzle_id = puzzle.get_puzzle_id();
		trinket.m_is_heavy_piece = puzzle.get_is_heavy_piece();
		trinket.m_is_ride_piece = puzzle.get_is_ride_piece();
		
		if(puzzle.get_is_ride_piece()){
			// Ride pieces get an effect aimed at the explosion target and go on layer 8, the same
			// layer given to the floor copy.
			RidePieceEffect ride_piece_effect = spawned_piece.AddComponent<RidePieceEffect>();
			ride_piece_effect.set_explosion_target(m_ride_piece_explosion_target);
			spawned_piece.layer = 8; // Spawning Layer (DOZER)
		}
		
		Rigidbody puzzle_rigidbody = spawned_piece.rigidbody;
		if( puzzle_rigidbody == null ){
			Debug.LogError("PuzzleManager: No rigid body attached to puzzle piece.", this);
			yield break;
		}
		
		// Rotation is locked and z velocity set to -1.15 for the start of the fall; rotation is
		// released after one wait of GameSpeed seconds.
		puzzle_rigidbody.freezeRotation = true;
		Vector3 new_velocity = puzzle_rigidbody.velocity;
		new_velocity.z = -1.15f;
		puzzle_rigidbody.velocity = new_velocity;
		Transform puzzle_transform = spawned_piece.transform;
		
		// Attach spawn effect
		if(m_puzzle_piece_fx == null){
			Debug.LogError("PuzzleManager: TRINKET sparkle prefab is null.", this);
			yield break;
		}
		GameObject new_puzzle_piece_fx = Instantiate(m_puzzle_piece_fx, puzzle_transform.position, puzzle_transform.rotation) as GameObject;
		if(new_puzzle_piece_fx == null){
			Debug.LogError("PuzzleManager: new_puzzle_piece_fx is null.", this);
			yield break;
		} 
		
		update_puzzle_board_timer_status();
		if( on_puzzle_piece_spawned_event != null ){
			on_puzzle_piece_spawned_event(puzzle.get_display_name());
		}
		// Parented to the piece so the sparkle follows it and is destroyed with it.
		new_puzzle_piece_fx.transform.parent = puzzle_transform;
		
		// HACK: slow down trinket falling using the same method as for coin falling
		yield return new WaitForSeconds(State.s_state_script.GameSpeed);
		
		// The piece may have been scored or guttered during the wait; Unity's null check on
		// destroyed objects skips it in that case.
		if( spawned_piece != null && new_puzzle_piece_fx != null && puzzle_rigidbody != null) {
			puzzle_rigidbody.freezeRotation = false;
		}
	}
	
	
	/// <summary>
	/// Chooses the board for regular spawns in a fixed priority: Coin Dozer, Frog Toss, Ride, then
	/// North A. It takes the first whose conditions hold and which is incomplete, and returns null
	/// when none qualify. Boards at other indexes are never chosen here.
	/// </summary>
	private PuzzleBoard get_next_puzzle_board()
	{
		if( m_puzzle_boards.Length < 2 ){
			Debug.LogWarning("Should m_puzzle_boards only have 2 elements?", this);
			return null;
		}
		
		if( m_puzzle_boards[COIN_DOZER_PUZZLE_INDEX].are_conditions_satisfied()		&& 
		    !m_puzzle_boards[COIN_DOZER_PUZZLE_INDEX].is_puzzle_board_complete()		){
			return m_puzzle_boards[COIN_DOZER_PUZZLE_INDEX];
		}
		
		if( m_puzzle_boards[FROG_TOSS_PUZZLE_INDEX].are_conditions_satisfied()		&& 
		    !m_puzzle_boards[FROG_TOSS_PUZZLE_INDEX].is_puzzle_board_complete() 	){
			return m_puzzle_boards[FROG_TOSS_PUZZLE_INDEX];
		}
		
		// If the ride puzzle is un-lockable, use the ride puzzle until its complete.
		if( m_puzzle_boards[RIDE_PUZZLE_INDEX].are_conditions_satisfied() && 
		    !m_puzzle_boards[RIDE_PUZZLE_INDEX].is_puzzle_board_complete() ){
			return m_puzzle_boards[RIDE_PUZZLE_INDEX];
		}

		// Otherwise use the North A puzzle until it is complete.
		if( m_puzzle_boards[NORTH_A_PUZZLE_INDEX].are_conditions_satisfied() && 
		    !m_puzzle_boards[NORTH_A_PUZZLE_INDEX].is_puzzle_board_complete() ){
			return m_puzzle_boards[NORTH_A_PUZZLE_INDEX];
		}
		
		return null;
	}
	
	
	/// <summary>
	/// True when either the Ride or the North A board could take a piece; increment_puzzle_counter
	/// then checks them again in the same order to pick one.
	/// </summary>
	private bool should_spawn_ride_puzzle_piece()
	{
		// If it can start a ride piece puzzle or, North A, start one of those
		if( (m_puzzle_boards[RIDE_PUZZLE_INDEX] != null)							&&
				    m_puzzle_boards[RIDE_PUZZLE_INDEX].are_conditions_satisfied()				&& 
				    !m_puzzle_boards[RIDE_PUZZLE_INDEX].is_puzzle_board_complete()  )
		{
			return true;
		}
		if( (m_puzzle_boards[NORTH_A_PUZZLE_INDEX] != null)							&&
				    m_puzzle_boards[NORTH_A_PUZZLE_INDEX].are_conditions_satisfied()			&& 
				    !m_puzzle_boards[NORTH_A_PUZZLE_INDEX].is_puzzle_board_complete()  )
		{
			return true;
		}
		return false;
	}
	

	/// <summary>
	/// Null entries are skipped; every present board gets the shared Progression.
	/// </summary>
	private void init_puzzle_boards()
	{
		for(int i=0; i<m_puzzle_boards.Length; i++){
			if( m_puzzle_boards[i] != null ){
				m_puzzle_boards[i].init(m_progression);
			}
		}
	}


	/// <summary>
	/// Compares exact types, so only boards whose runtime type is PuzzleBoardWithTimer are updated.
	/// Called whenever the spawned list changes.
	/// </summary>
	private void update_puzzle_board_timer_status()
	{
		foreach (PuzzleBoard board in m_puzzle_boards)
		{
			if(board.GetType() == typeof(PuzzleBoardWithTimer)){
				PuzzleBoardWithTimer board_with_timer = board as PuzzleBoardWithTimer;
				if( board_with_timer != null ){
					board_with_timer.update_timer_status();
				}
			}
		}
	}


	/// <summary>
	/// Both counters are written together under their own keys, which load_status reads back.
	/// </summary>
	private void save_counters()
	{
		if(!m_loaded_status){
			Debug.LogError("PuzzleManager: save_counters() attempting to save before it load", this);
			return;
		}
		PlayerPrefs.SetInt("puzzle_spawn_counter", m_puzzle_counter);
		PlayerPrefs.SetInt("Ride_Puzzle_spawn_counter", m_ride_puzzle_counter);
	}
	private void save_ride_counter_limit()
	{
		if(!m_loaded_status){
			Debug.LogError("PuzzleManager: save_ride_counter_limit() attempting to save before load", this);
			return;
		}
		PlayerPrefs.SetInt("Ride_Puzzle_spawn_counter_limit", m_ride_puzzle_counter_limit);
	}

	
	/// <summary>
	/// Reads the counters with defaults 0, 0 and 20. s_ignore_requirements comes from the saved
	/// cheat flag, or is set true for returning players whose previous version is at or below a
	/// per-platform threshold.
	/// </summary>
	private void load_status()
	{
		m_puzzle_counter 				= PlayerPrefs.GetInt("puzzle_spawn_counter", 0);
		m_ride_puzzle_counter 			= PlayerPrefs.GetInt("Ride_Puzzle_spawn_counter", 0);
		m_ride_puzzle_counter_limit 	= PlayerPrefs.GetInt("Ride_Puzzle_spawn_counter_limit", 20);
		
		s_ignore_requirements 			= PlayerPrefs.GetInt("No_Puzzle_Requirements", 0) == 1;
		if(Platforms.platform == Platform.AmazonOld)
			if( !Platforms.isAmazon &&  !State.IsFirstAppSession && (sGame.get_previous_version() <= 3.2f))
					s_ignore_requirements = true;
		
		if(Platforms.platform == Platform.iOS)
		{
			if(!State.IsFirstAppSession && (sGame.get_previous_version() <= 9.1f))
				s_ignore_requirements = true;
		}
		else if(Platforms.platform == Platform.GooglePlay)
		{
			if(!State.IsFirstAppSession && (sGame.get_previous_version() <= 5.0f))
				s_ignore_requirements = true;
		}
		
		m_loaded_status = true;
	}

	
	/// <summary>
	/// Pause and quit both run save for the field pieces and timer boards; the counters are saved
	/// separately whenever they change.
	/// </summary>
	private void on_application_pause(bool session_ending)
	{
		save();
	}

	
	private void on_application_quit()
	{
		save();
	}

	
	private void save()
	{
		save_puzzles_on_field();
		
		foreach (PuzzleBoard board in m_puzzle_boards)
		{
			// As in update_puzzle_board_timer_status, only boards whose exact type is
			// PuzzleBoardWithTimer save a timer.
			if(board.GetType() == typeof(PuzzleBoardWithTimer)){
				PuzzleBoardWithTimer board_with_timer = board as PuzzleBoardWithTimer;
				if( board_with_timer != null ){
					board_with_timer.save_timer();
				}
			}
		}
	}
	
	
	/// <summary>
	/// Keys use "s_puzzle" for the first piece and "s_puzzle[i]" for later ones, each with _board,
	/// _piece, position and Euler-angle suffixes; load_puzzle_on_field rebuilds the same names from
	/// the saved count.
	/// </summary>
	public void save_puzzles_on_field()
	{
		if( !m_loaded_field ){
			Debug.LogError("PuzzleManager: attempting to save field before it loaded.", this);
			return;
		}

		if( !is_puzzle_piece_spawned() ){
			// A zero count is enough for the next load to restore nothing; older per-piece keys
			// stay but are not read.
			PlayerPrefs.SetInt("puzzles_saved", 0);
			return;
		}
		
		const string str = "s_puzzle";
		
		// After RemoveAt the loop steps back, so the entry that moved into slot i is checked too.
		// Keys are written by list index, and the count is written after the loop.
		for(int i=0; i<m_spawned_puzzle.Count; i++){
			if( m_spawned_puzzle[i] == null ){
				m_spawned_puzzle.RemoveAt(i--);	// remove null entries
				continue;
			}
			
			string store = str;
			if(i > 0){
				store = str + "[" + i + "]";
			}
			
			Transform puzzle_transform = m_spawned_puzzle[i].transform;
			if( puzzle_transform == null ){
				Debug.LogError("PuzzleManager: puzzle_transform is null.", this);
			}
			
			PuzzleTrinket puzzle_trinket = m_spawned_puzzle[i].GetComponent<PuzzleTrinket>();
			if( puzzle_trinket != null ){
				PlayerPrefs.SetInt(store+"_board", puzzle_trinket.m_board_id);
				PlayerPrefs.SetInt(store+"_piece", puzzle_trinket.m_puzzle_id);
				
				PlayerPrefs.SetFloat(store+"_pos_x", puzzle_transform.position.x);
				PlayerPrefs.SetFloat(store+"_pos_y", puzzle_transform.position.y);
				PlayerPrefs.SetFloat(store+"_pos_z", puzzle_transform.position.z);
				PlayerPrefs.SetFloat(store+"_angle_x", puzzle_transform.eulerAngles.x);
				PlayerPrefs.SetFloat(store+"_angle_y", puzzle_transform.eulerAngles.y);
				PlayerPrefs.SetFloat(store+"_angle_z", puzzle_transform.eulerAngles.z);
			}
			else
			{
				Debug.LogError("PuzzleManager: Puzzle can't be saved because it is missing a PuzzleTrinket component.", this);
			}
		}

		// The count is the list size after null entries were pruned, matching the indexes used in
		// the key names.
		PlayerPrefs.SetInt("puzzles_saved", m_spawned_puzzle.Count);

	}
	
	
	/// <summary>
	/// Runs from init before load_status. Each restored piece gets a trinket with its board and
	/// piece ids, its saved pose, a bounds check and a sparkle effect. Unlike
	/// spawn_puzzle_coroutine, it sets only the ids on the trinket and does not touch the
	/// rigidbody.
	/// </summary>
	private void load_puzzle_on_field()
	{
		int num_saved_puzzles = PlayerPrefs.GetInt("puzzles_saved", 0);
		// With nothing saved, the field counts as loaded straight away.
		if( num_saved_puzzles <= 0 ){
			m_loaded_field = true;
			return;
		}
		
		const string str = "s_puzzle";
		
		for(int i=0; i<num_saved_puzzles; i++){
			string store = str;
			if(i > 0){
				store = str + "[" + i + "]";
			}
			
			int board_id = PlayerPrefs.GetInt(store+"_board", -1);
			int puzzle_id = PlayerPrefs.GetInt(store+"_piece", -1);
			// Missing id keys read as -1, so an absent entry stops loading here.
			if( board_id < 0 || puzzle_id < 0 ){
				Debug.LogError("load_puzzle_on_field(), Invalid ID's [ "+board_id+", "+puzzle_id+"]", this);
				return;
			}
			if(puzzle_id_bounds_check(board_id, puzzle_id)){
				GameObject puzzle_prefab = m_puzzle_boards[board_id].m_puzzle_pieces[puzzle_id].get_prefab();
				if(puzzle_prefab == null){
					Debug.LogError("PuzzleManager: puzzle_prefab is null.", this);
					return;
				}
				GameObject saved_puzzle_piece = (GameObject)Instantiate(puzzle_prefab);
				if(saved_puzzle_piece == null){
					Debug.LogError("PuzzleManager: saved_puzzle_piece is null.", this);
					return;
				}
				m_spawned_puzzle.Add(saved_puzzle_piece);
				
				PuzzleTrinket trinket = saved_puzzle_piece.AddComponent<PuzzleTrinket>();
				if(trinket == null){
					Debug.LogError("PuzzleManager: could not add PuzzleTrinket component to the loaded puzzle piece.", this);
					return;
				}
				trinket.m_board_id = board_id;
				trinket.m_puzzle_id = puzzle_id;
				
				Transform puzzle_transform = saved_puzzle_piece.transform;
				if( puzzle_transform == null ){
					Debug.LogError("PuzzleManager: puzzle_transform is null.", this);
				}
				
				if( !PlayerPrefs.HasKey(store+"_pos_x")
				   ||  !PlayerPrefs.HasKey(store+"_pos_y")   
				   ||  !PlayerPrefs.HasKey(store+"_pos_z")   
				   ||  !PlayerPrefs.HasKey(store+"_angle_x")
				   ||  !PlayerPrefs.HasKey(store+"_angle_y")
				   ||  !PlayerPrefs.HasKey(store+"_angle_z") ){
					Debug.LogError("load_puzzle_on_field() ["+i+"] Missing Keys for transform data", this);
					return;
				}
				
				// The fallback value of 1 is not reached here, since all six keys were checked
				// above.
				puzzle_transform.position    = new Vector3(PlayerPrefs.GetFloat(store+"_pos_x", 1),
				                                         	PlayerPrefs.GetFloat(store+"_pos_y", 1),
				                                         	PlayerPrefs.GetFloat(store+"_pos_z", 1));
				puzzle_transform.eulerAngles = new Vector3(PlayerPrefs.GetFloat(store+"_angle_x", 1),
				                                         	PlayerPrefs.GetFloat(store+"_angle_y", 1),
				                                         	PlayerPrefs.GetFloat(store+"_angle_z", 1));
				
				// Destroys the restored piece if its position falls outside the CollectionsManager
				// load limits on any axis.
				puzzle_bounds_check( puzzle_transform );
				
				if(m_puzzle_piece_fx == null){
					Debug.LogError("PuzzleManager: TRINKET sparkle prefab is null.", this);
					return;
				}
				GameObject new_puzzle_piece_fx = (GameObject)Instantiate(m_puzzle_piece_fx, puzzle_transform.position, puzzle_transform.rotation);
				if(new_puzzle_piece_fx == null){
					Debug.LogError("PuzzleManager: new_puzzle_piece_fx is null.", this);
					return;
				}
				new_puzzle_piece_fx.transform.parent = puzzle_transform;
			}
		}
		
		m_loaded_field = true;
	}
	
	/// <summary>
	/// The board index is checked first, so the piece count is read only for a board inside the
	/// array; any out-of-range pair is logged and rejected.
	/// </summary>
	private bool puzzle_id_bounds_check(int board_id, int puzzle_id)
	{
		if( board_id < 0 || board_id >= m_puzzle_boards.Length
		   ||  puzzle_id < 0 || puzzle_id >= (m_puzzle_boards[board_id].m_puzzle_pieces.Count)
		){
			Debug.LogError("PuzzleManager: loaded puzzle is out of range! " + board_id +" , "+ puzzle_id, this);
			return false;
		}
		return true;
	}

	
	/// <summary>
	/// Static, so it calls Object.Destroy directly; the first axis out of range destroys the object
	/// and the remaining checks are skipped.
	/// </summary>
	private static void puzzle_bounds_check( Transform puzzle_transform )
	{
		if( puzzle_transform.position.x < CollectionsManager.LOAD_MIN_X || puzzle_transform.position.x > CollectionsManager.LOAD_MAX_X ){ // side to side (~65cm to either size)
			Destroy(puzzle_transform.gameObject);
			return;
		}
		
		if( puzzle_transform.position.y < CollectionsManager.LOAD_MIN_Y || puzzle_transform.position.y > CollectionsManager.LOAD_MAX_Y ) { // height (~90cm)
			Destroy(puzzle_transform.gameObject);
			return;
		}
		
		if( puzzle_transform.position.z < CollectionsManager.LOAD_MIN_Z || puzzle_transform.position.z > CollectionsManager.LOAD_MAX_Z ) { // too close to machine
			Destroy(puzzle_transform.gameObject);
			return;
		}
	}
	
	
	/// <summary>
	/// Offers the touch to each board in array order and stops at the first one that handles it.
	/// </summary>
	public bool button_up( GameObject touched_object )
	{
		for(int i=0; i<m_puzzle_boards.Length; i++){
			if(m_puzzle_boards[i].button_up(touched_object)){
				return true;
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// Glow is set through a GlowPulse on the parent of each board's open button; boards without a
	/// button, parent or component are skipped.
	/// </summary>
	public void update_glow_effects()
	{
		for(int i=0; i<m_puzzle_boards.Length; i++){
			if( m_puzzle_boards[i] == null ){ continue; }  // exists?
			
			GameObject icon_button = m_puzzle_boards[i].get_open_button();
			if(icon_button && icon_button.transform.parent){
				GlowPulse glow_pulse_script = icon_button.transform.parent.GetComponent<GlowPulse>();
				if( glow_pulse_script != null ){
					glow_pulse_script.enable_glow(m_puzzle_boards[i].is_button_glowing());
				}
			}
		}
	}
	
	
	private void update_unlock_statuses()
	{
		foreach (PuzzleBoard board in m_puzzle_boards) {
			if(board != null) {
				board.update_unlock_status();
			}
		}
	}
	
	
	/// <summary>
	/// Glows refresh whenever a transition to the puzzle screen begins, from any screen.
	/// </summary>
	private void on_before_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		if( screen_after_change == ScreenType.Puzzle ){
			update_glow_effects();
		}
	}

	
	public int get_puzzle_system_unlock_level()
	{
		return m_puzzle_system_unlock_level;
	}
	
	
	/// <summary>
	/// Fires only on a change that crosses the unlock level. With the default 5, a change from 4 to
	/// 5 or 3 to 6 fires, but 5 to 6 does not.
	/// </summary>
	private void on_level_change(int new_level, int old_level)
	{
		// Wait until level reaches the unlock level.
		if( new_level >= m_puzzle_system_unlock_level && old_level < m_puzzle_system_unlock_level ){
			StartCoroutine(wait_to_show_puzzle_unlocked_popup());
		}
	}
	
	
	/// <summary>
	/// Polls each frame until the level-up popup closes, then shows the unlock popup and spawns
	/// from the next board. If no board qualifies, spawn_puzzle_coroutine exits at once on null.
	/// </summary>
	private IEnumerator wait_to_show_puzzle_unlocked_popup()
	{
		while(Progression.LevelUpPopupActive) {
			yield return new WaitForEndOfFrame();
		}
		PuzzlesUnlockedPopupActive = true;
		
		// Spawn a puzzle piece to grab attention.
		PuzzleBoard puzzle_board = get_next_puzzle_board();
		spawn_puzzle(puzzle_board);
	}
	
	
	/// <summary>
	/// Bypasses both counters; the spawn coroutine still applies the one-piece rule.
	/// </summary>
	public void SPAWN_PUZZLE_CHEAT()
	{
		if( get_next_puzzle_board() != null ){
			spawn_puzzle( get_next_puzzle_board() );
		}
	}
	
	
	/// <summary>
	/// Same Ride-then-North-A choice as increment_puzzle_counter, but neither counter changes.
	/// </summary>
	public void SPAWN_RIDE_PUZZLE_CHEAT()
	{
		if( m_puzzle_boards[RIDE_PUZZLE_INDEX].are_conditions_satisfied() && 
		    !m_puzzle_boards[RIDE_PUZZLE_INDEX].is_puzzle_board_complete() ){
			spawn_puzzle( m_puzzle_boards[RIDE_PUZZLE_INDEX] );
		}else if(m_puzzle_boards[NORTH_A_PUZZLE_INDEX].are_conditions_satisfied() && 
		    !m_puzzle_boards[NORTH_A_PUZZLE_INDEX].is_puzzle_board_complete() ){
			spawn_puzzle( m_puzzle_boards[NORTH_A_PUZZLE_INDEX] );
		}
	}

	
	
	/// <summary>
	/// Writes the key load_status reads, so the requirement bypass persists across restarts.
	/// </summary>
	public static void UNLOCK_PUZZLE_SCREEN_CHEAT()
	{
		s_ignore_requirements = true;
		PlayerPrefs.SetInt("No_Puzzle_Requirements", 1);
	}
}
