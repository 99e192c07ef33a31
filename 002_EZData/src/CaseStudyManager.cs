/*
 * Exposes the game's A/B test outcomes. Awake publishes the instance through State, and init
 * loads, patches and registers the five serialized case studies once. Each query method turns its
 * study's selected case into a flag or string, and falls back to a fixed default when the study
 * returns no case.
 */
using UnityEngine;
using System.Collections.Generic;

public class CaseStudyManager : MonoBehaviour {
	public const string WELCOME_INTERSTITIAL_A = "ShowWelcomeInterstitialA";
	public const string NEW_PLAYER_SALE_A = "after_3_days";
	public const string NEW_PLAYER_SALE_B = "on_first_day";

	/// <summary>
	/// HUD_NEW and IAP_SCREEN_NEW share the same text but are compared against different studies,
	/// so each can change alone.
	/// </summary>
	public const string HUD_NEW = "New";
	
	// physics
	public const string SOLVER_COUNT_DEFAULT = "4";
	
	public const string IAP_SCREEN_NEW = "New";

	[SerializeField] CaseStudy m_welcome_interstitial_case_study;
	[SerializeField] NewPlayerCaseStudy m_new_player_sale_case_study;
	[SerializeField] NewPlayerCaseStudy m_hud_case_study;
	[SerializeField] AllPlayersCaseStudy m_physics_solver_count_case_study;
	[SerializeField] NewPlayerCaseStudy m_iap_screen_case_study;
	
	bool m_initialized = false;

	List<CaseStudy> m_all_case_studies = new List<CaseStudy>();
	
	void Awake() {
		State.s_case_study_manager_script = this;
	}
	
	// can be called from multiple states, but will only do
	// its initial tasks once.
	public void init() {
		// Repeated calls return here; without the guard the list would gain duplicates and each
		// study would log its load-twice error.
		if (m_initialized) {
			return;
		}
		
		m_all_case_studies.Add(m_welcome_interstitial_case_study);
		m_all_case_studies.Add(m_new_player_sale_case_study);
		m_all_case_studies.Add(m_hud_case_study);
		m_all_case_studies.Add(m_physics_solver_count_case_study);
		m_all_case_studies.Add(m_iap_screen_case_study);
		
		foreach(CaseStudy cs in m_all_case_studies) {
			cs.load_profile_case();
			// patch_code runs after the load, so an override sees the loaded case.
			if (sGame.is_new_version()) {
				cs.patch_code();
			}
			// Registration returns early when no case was chosen, for example a NewPlayerCaseStudy
			// whose conditions failed and whose key is not yet saved.
			cs.register_ab_test_for_kontagent_json_data();
		}

		m_initialized = true;
	}
	
	/* --- TEST MANAGER API. ALWAYS CALL init() BEFORE USING THE METHODS BELOW: --- */
	public bool should_show_welcome_interstitial_a() {
		Case c = m_welcome_interstitial_case_study.get_selected_case();
		// get_selected_case gives null on a platform outside the study's list or when no case was
		// stored or drawn, and Unity's bool conversion treats that as false.
		if (c) {
			return (c.m_parameter_value == WELCOME_INTERSTITIAL_A);
		}
		return false;
	}
	
	public string get_new_player_sale_case_selected() {
		Case c = m_new_player_sale_case_study.get_selected_case();
		if (c) {
			return c.m_parameter_value;
		}
		
		// With no case this returns NEW_PLAYER_SALE_A instead of null.
		return NEW_PLAYER_SALE_A;
	}
	
	public string get_physics_solver_count_case_selected() {
		Case c = m_physics_solver_count_case_study.get_selected_case();
		if (c) {
			return c.m_parameter_value;
		}
		// Falls back to "4" when the study yields no case.
		return SOLVER_COUNT_DEFAULT;
	}

	public bool should_show_new_hud() {
		Case c = m_hud_case_study.get_selected_case();
		if (c) {
			return (c.m_parameter_value == HUD_NEW);
		}
		return false;
	}
	
	public bool should_show_new_iap_screen() {
		Case c = m_iap_screen_case_study.get_selected_case();
		if (c) {
			return (c.m_parameter_value == IAP_SCREEN_NEW);
		}
		return false;
	}

	/* ----------------------------------------------------------------------------- */
}
