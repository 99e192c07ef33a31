/*
 * A generic A/B test that assigns the player to one of several VariativeCase values and keeps that
 * choice in PlayerPrefs under the save key. The first pick is random, and weighted when every case
 * has a weight. All the work happens in the constructor: load the stored case ID, enroll the
 * player if nothing is stored and are_test_conditions_met allows it, save the choice, then report
 * enrollment and the active case to MultivariativeTestMetrics. Callers then read get_value, which
 * falls back to the default value whenever no case is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MultivariativeTest<T> {

	public MultivariativeTest(T default_value, string name, string save_data_key, VariativeCase<T>[] variative_cases) {

		m_default_value = default_value;

		Name = name;
		m_save_data_key = save_data_key;
		m_variative_cases = variative_cases;

		// If the case list is null, empty or contains a null, the constructor stops here. Nothing
		// is loaded or reported, and get_value returns the default.
		if(!VariativeCase<T>.integrity_check(m_variative_cases)) {
			Debug.LogError("MultivariativeTest[" + m_save_data_key + "]: m_variative_cases is null or empty");
			return;
		}

		m_selected_case_index = load_case_index(m_save_data_key, m_variative_cases);

		// are_test_conditions_met is virtual and called from this constructor, so an override runs
		// before a derived class's constructor body and cannot rely on fields set there. If the
		// conditions fail, nothing is chosen or saved, and the draw is tried again on the next
		// construction.
		if(!has_case_selected() && are_test_conditions_met()) {
			m_selected_case_index = get_random_weighted_case(m_variative_cases);
			save_case_index(m_save_data_key, m_variative_cases, m_selected_case_index);
			// report server that a client had a new enrollment
			if(m_selected_case_index.HasValue) {
				MultivariativeTestMetrics.register_new_test_started(Name, m_variative_cases[m_selected_case_index.Value].Name);
			}
		}

		// report server test being active
		if(m_selected_case_index.HasValue) {
			// Reported on every construction, whether the case was just enrolled or restored.
			// register_new_test_started above fires only for a fresh enrollment.
			MultivariativeTestMetrics.register_test(Name, m_variative_cases[m_selected_case_index.Value].Name);
		}
	}


	public string Name { get; private set; }


	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks() {
		if(string.IsNullOrEmpty(m_save_data_key)) {
			Debug.LogError("MultivariativeTest: m_save_data_key is null or empty");
		}

		List<int> variation_ids = new List<int>();
		int cases_with_weights = 0;
		for(int i = 0; i < m_variative_cases.Length; i++) {
			variation_ids.Add(m_variative_cases[i].ID);

			if(m_variative_cases[i].WeightedChance.HasValue) {
				cases_with_weights++;
			}
		}
		int ids_count = variation_ids.Count;
		int distinct_count = variation_ids.Distinct().Count();
		if(ids_count != distinct_count) {
			Debug.LogError("MultivariativeTest[" + m_save_data_key + "]: " + (ids_count - distinct_count) + " duplicate case ID found");
		}

		if(cases_with_weights != 0 && cases_with_weights != m_variative_cases.Length) {
			Debug.LogError("MultivariativeTest[" + m_save_data_key + "]: WeightedChance is not consistantly setup");
		}
	}


	/// <summary>
	/// Maps the stored case ID back to a position in the current list, so reordering the cases
	/// keeps a player's assignment. If the stored ID is no longer in the list, this returns null
	/// and the player is enrolled again.
	/// </summary>
	private static uint? load_case_index(string save_key, VariativeCase<T>[] variative_case_list) {
		if(!VariativeCase<T>.integrity_check(variative_case_list) || string.IsNullOrEmpty(save_key) || !PlayerPrefs.HasKey(save_key)) {
			return null;
		}

		int case_id = PlayerPrefs.GetInt(save_key, 0);

		if(variative_case_list != null && variative_case_list.Length > 0) {
			for(uint i = 0; i < variative_case_list.Length; i++) {
				if(variative_case_list[i].ID == case_id) {
					return i;
				}
			}
		}

		return null;
	}


	private static void save_case_index(string save_key, VariativeCase<T>[] variative_case_list, uint? case_index) {
		if(!case_index.HasValue || !VariativeCase<T>.integrity_check(variative_case_list, (int)case_index.Value) || string.IsNullOrEmpty(save_key)) {
			return;
		}

		// Stores the case ID, not the index, which is why load_case_index searches by ID.
		PlayerPrefs.SetInt(save_key, variative_case_list[case_index.Value].ID);
	}


	/// <summary>
	/// Example with weights 10, 30 and 60: the total is 100. With a random draw of 35, 35-10=25,
	/// then 25-30=-5, which is below 0, so index 1 is chosen. Each case wins with probability
	/// weight divided by total.
	/// </summary>
	private static uint? get_random_weighted_case(VariativeCase<T>[] variative_case_list) {
		if(!VariativeCase<T>.integrity_check(variative_case_list)) {
			return null;
		}

		// null weight == no weight assigned
		if(!VariativeCase<T>.are_weights_setup(variative_case_list)) {
			// Range with int arguments excludes the maximum, so the result is a valid index from 0
			// to Length-1.
			return (uint)UnityEngine.Random.Range(0, variative_case_list.Length);
		}

		// weight to case
		int total_weight = 0;
		for(int i = 0; i < variative_case_list.Length; i++) {
			total_weight += (int)variative_case_list[i].WeightedChance.Value;
		}

		// If every weight is zero, the total is 0 and Range returns 0. No subtraction then drops
		// below zero, so null is returned and no case is selected.
		int random_number = UnityEngine.Random.Range(0, total_weight);
		for(int i = 0; i < variative_case_list.Length; i++) {
			random_number -= (int)variative_case_list[i].WeightedChance.Value;

			if(random_number < 0) {
				return (uint)i;
			}
		}

		return null;
	}


	public bool has_case_selected() {
		return m_selected_case_index.HasValue;
	}


	public T get_value() {
		if(!has_case_selected() ||  !VariativeCase<T>.integrity_check(m_variative_cases, (int)m_selected_case_index.Value)) {
			return m_default_value;
		}

		return m_variative_cases[m_selected_case_index.Value].Value;
	}


	/// <summary>
	/// Override this to hold back enrollment. It is consulted only when no saved case exists.
	/// </summary>
	protected virtual bool are_test_conditions_met() {
		return true;
	}


	public override string ToString() {
		string case_as_string = string.Empty;
		if(m_variative_cases == null) {
			case_as_string = "Variative Cases: Null";
		} else {
			for(int i = 0; i < m_variative_cases.Length; i++) {
				case_as_string += m_variative_cases[i].ToString() + "\n";
			}
		}

		return "<MultivariativeTest>\n" +
					 "Save Key: " + m_save_data_key + "\n" +
				   "Default Value: " + m_default_value.ToString() + "\n" +
				   case_as_string;
	}


	private VariativeCase<T>[] m_variative_cases;
	private uint? m_selected_case_index = null;
	private T m_default_value = default(T);
	private string m_save_data_key;
}
