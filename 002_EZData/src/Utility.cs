using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Device class, vibration, counters kept in PlayerPrefs and random picks.
/// </summary>
public static class Utility
{
	public const int num_generations = 5;

	/// <summary>
	/// 1 (oldest) to num_generations (newest), from the device's memory: under 256 MB, under 512,
	/// under 768, under 1024, then 1024 MB and over (the phones and tablets of the newest class).
	/// </summary>
	public static int device_generation
	{
		get
		{
			int memory_mb = SystemInfo.systemMemorySize;
			if (memory_mb < 256)
			{
				return 1;
			}
			else if (memory_mb < 512)
			{
				return 2;
			}
			else if (memory_mb < 768)
			{
				return 3;
			}
			else if (memory_mb < 1024)
			{
				return 4;
			}
			return num_generations;
		}
	}

	public static void vibrate()
	{
		Debug.Log("Vibrate");
	}

	public static void increment_pref(string key, int by)
	{
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + by);
	}

	/// <summary>
	/// count distinct numbers from min to max, both included, in random order; fewer when the range
	/// holds fewer.
	/// </summary>
	public static List<int> get_random_unique_numbers_from_range(int count, int min, int max)
	{
		List<int> numbers = new List<int>();
		for (int i = min; i <= max; ++i)
		{
			numbers.Add(i);
		}
		List<int> result = new List<int>();
		while (result.Count < count && numbers.Count > 0)
		{
			int index = Random.Range(0, numbers.Count);
			result.Add(numbers[index]);
			numbers.RemoveAt(index);
		}
		return result;
	}
}
