/*
 * Reports test participation. register_new_test_started raises on_new_test_started_event with a
 * KontagentData record when a player is newly enrolled. register_test records each active test and
 * its case in a static dictionary and passes them to MetricsManager. Empty names are dropped, with
 * a warning in debug builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultivariativeTestMetrics {
	private const string AB_CASE_SUBTYPE_1 = "ABTest";

	public static Dictionary<string, string> s_multivariative_test_list = new Dictionary<string, string>();

	public static void register_new_test_started(string multivariative_test_name, string case_name) {
		if(string.IsNullOrEmpty(multivariative_test_name) || string.IsNullOrEmpty(case_name)) {
			if(Debug.isDebugBuild) {
				Debug.LogWarning("MultivariativeTestMetrics: Unable to register new test");
			}
			return;
		}

		//log that a new test was enrolled
		KontagentData new_ab_test_started = new KontagentData(case_name, AB_CASE_SUBTYPE_1, multivariative_test_name, null, null, null);
		if(on_new_test_started_event != null) {
			on_new_test_started_event(new_ab_test_started);
		}
	}


	/// <summary>
	/// Raised only from register_new_test_started. With no subscribers, the enrollment record goes
	/// nowhere.
	/// </summary>
	public static event Action<KontagentData> on_new_test_started_event = null;


	public static void register_test(string multivariative_test_name, string case_name) {
		if(string.IsNullOrEmpty(multivariative_test_name) || string.IsNullOrEmpty(case_name)) {
			if(Debug.isDebugBuild) {
				Debug.LogWarning("MultivariativeTestMetrics: Unable to register test");
			}
			return;
		}

		// Dictionary.Add throws ArgumentException on a repeated key, so each test name can be
		// registered once per run.
		s_multivariative_test_list.Add(multivariative_test_name, case_name);
		MetricsManager.add_AB_test(multivariative_test_name, case_name);
	}


	public static void output_all_tests_debug() {
		if(!Debug.isDebugBuild) {
			return;
		}

		foreach(KeyValuePair<string, string> multivariative_test in s_multivariative_test_list) {
			Debug.Log("AB Test: " + multivariative_test.Key + ", " + multivariative_test.Value);
		}
	}
}
