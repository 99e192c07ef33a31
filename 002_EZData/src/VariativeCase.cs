/*
 * One arm of a MultivariativeTest: a named, numbered value with an optional weight. It also holds
 * the static checks the test runs before indexing a case list.
 */
using UnityEngine;

public class VariativeCase<T> {
	private const float DEFAULT_PERCENTAGE_CHANCE = 0f;

	public VariativeCase(string name, int id, T value, uint? weighted_chance = null) {
		Name = name;
		ID = id;
		Value = value;
		WeightedChance = weighted_chance;
	}


	public string Name { get; private set; }
	public int ID { get; private set; }
	public T Value { get; private set; }
	public uint? WeightedChance { get; private set; }


	/// <summary>
	/// Returns false for null. An empty array returns true, because the loop finds no missing
	/// weight.
	/// </summary>
	public static bool are_weights_setup(VariativeCase<T>[] variative_cases) {
		if(variative_cases == null) {
			return false;
		}

		for(int i = 0; i < variative_cases.Length; i++) {
			if(!variative_cases[i].WeightedChance.HasValue) {
				return false;
			}
		}

		return true;
	}


	/// <summary>
	/// The index must be within the array. This checks only for a null entry, not for bounds.
	/// </summary>
	public static bool integrity_check(VariativeCase<T>[] variative_cases, int index) {
		if(!integrity_check(variative_cases)) {
			return false;
		}

		return !(variative_cases[index] == null);
	}


	/// <summary>
	/// Rejects a null or empty array, or one with any null element. MultivariativeTest runs this
	/// before every case lookup.
	/// </summary>
	public static bool integrity_check(VariativeCase<T>[] variative_cases) {
		if(variative_cases == null || variative_cases.Length <= 0) {
			return false;
		}
		
		for(int i = 0; i < variative_cases.Length; i++) {
			if(!integrity_check(variative_cases[i])) {
				return false;
			}
		}
		
		return true;
	}


	public static bool integrity_check(VariativeCase<T> variative_case) {
		return !(variative_case == null);
	}


	public override string ToString() {
		return "VariativeCase: ID: " + ID + ", Value: " + Value.ToString() + ", Weight: " + WeightedChance.ToString();
	}
}
