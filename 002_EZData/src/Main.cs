using UnityEngine;

public class Main : MonoBehaviour
{
	[SerializeField] private State m_state = null;
	[SerializeField] private sGame m_s_game = null;
	[SerializeField] private LevelBonusManager m_level_bonus_manager = null;
	[SerializeField] private Progression m_progression = null;
	[SerializeField] private Pan_Player m_pan_player = null;
	[SerializeField] private PuzzleManager m_puzzle_manager = null;
	[SerializeField] private DebugMenu m_debug_menu = null;
	[SerializeField] private OriginalMachine m_machine = null;
	[SerializeField] private CaseStudyManager m_case_study_manager = null;
	[SerializeField] private Menus m_menus = null;
	[SerializeField] private Metrics m_metrics = null;
	[SerializeField] private AdvertisingManager m_ad_manager = null;
	private OfferWallManager m_offerwall_manager;

	private void Start()
	{ 
		initialize();
	}

	/// <summary>
	/// Compiled out of player builds, so the null checks cost nothing there.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_state == null)
		{
			Debug.LogError("m_state is null!", this);
		}
		
		if (m_s_game == null)
		{
			Debug.LogError("m_s_game is null!", this);
		}
		
		if (m_level_bonus_manager == null)
		{
			Debug.LogError("m_level_bonus_manager is null!", this);
		}
		
		if (m_progression == null)
		{
			Debug.LogError("m_progression is null!", this);
		}

		if (m_pan_player == null)
		{
			Debug.LogError("m_pan_player is null!", this);
		}
		
		if (m_puzzle_manager == null)
		{
			Debug.LogError("m_puzzle_manager is null!", this);
		}
		
		if (m_machine == null)
		{
			Debug.LogError("m_machine is null!", this);
		}
		
		if (m_case_study_manager == null)
		{
			Debug.LogError("m_case_study_manager is null!", this);
		}

		if (m_menus == null)
		{
			Debug.LogError("m_menus is null!", this);
		}
		
		if (m_metrics == null)
		{
			Debug.LogError("m_metrics is null!", this);
		}
		
		if (m_ad_manager == null)
		{
			Debug.LogError("m_ad_manager is null!", this);
		}
	}

	/// <summary>
	/// Every system is started here in a fixed order because later ones take earlier ones as
	/// arguments.
	/// </summary>
	private void initialize()
	{
		// Make sure everything is initialized in the correct order so that we don't break the game.
		if (Debug.isDebugBuild)
		{
			GCPluginUtilities.set_log_level(GCPluginUtilities.LOG_LEVEL.VERBOSE);
		}

		// One offer wall manager is shared by progression, game, ads, menus and metrics.
		m_offerwall_manager = new OfferWallManagerCoinDozer();
		m_case_study_manager.init();
		// Receives progression before progression's own init, so it should only keep the reference
		// here.
		m_level_bonus_manager.init(m_progression);
		// Need to initialize the progression before the pan so that any upgrade info gets passed to the pan..
		m_progression.init(m_level_bonus_manager, m_offerwall_manager);
		m_pan_player.init(m_s_game, m_progression);
		m_puzzle_manager.init(m_progression);
		// Need to initialize the debug menu after the progression because the buttons need the progression to exist.
		m_debug_menu.init(m_progression);
		
		// State follows level bonuses since it takes that manager.
		m_state.init(m_level_bonus_manager);
		m_s_game.init(m_offerwall_manager);
		
		// Machine comes after state because plows read its game speed.
		m_machine.init(m_state);

		m_ad_manager.initialize(m_offerwall_manager, OfferWallProviders.TapJoy);

		m_menus.init(m_offerwall_manager);
		m_metrics.init(m_offerwall_manager);

		string case_selected = State.s_case_study_manager_script.get_physics_solver_count_case_selected();
		int physics_solver_count = 1;
		// The solver count only changes when the selected case parses as a positive integer;
		// otherwise the engine default stays.
		if (int.TryParse(case_selected, out physics_solver_count) && physics_solver_count > 0)
		{
			UnityEngine.Physics.solverIterationCount = physics_solver_count;
		}

		// Reguardless of phyiscs steps we want to enforce that the
		// game always runs at 30FPS for equal game balance.
		Application.targetFrameRate = 30;
	}
}
