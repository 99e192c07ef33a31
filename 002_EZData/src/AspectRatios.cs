using UnityEngine;

/// <summary>
/// Which MPTKAspectRatio the screen is.
/// </summary>
public static class AspectRatios
{
	private static readonly int[,] s_sizes = new int[,] {
		{ 960, 540 }, { 800, 480 }, { 916, 515 }, { 1024, 600 }, { 1016, 571 },
		{ 1232, 800 }, { 320, 240 }, { 2560, 1856 }, { 2800, 1856 },
	};

	/// <summary>
	/// The size the screen is exactly (in either orientation), else the one nearest in aspect
	/// ratio; on a tie the first listed, so a 16:9 screen is AR_960_540.
	/// </summary>
	public static MPTKAspectRatio aspect_ratio
	{
		get
		{
			int longer_side = Mathf.Max(Screen.width, Screen.height);
			int shorter_side = Mathf.Min(Screen.width, Screen.height);
			float ratio = shorter_side > 0 ? (float)longer_side / shorter_side : 0f;
			int best = 0;
			float best_difference = float.MaxValue;
			for (int i = 0; i < s_sizes.GetLength(0); ++i)
			{
				if (s_sizes[i, 0] == longer_side && s_sizes[i, 1] == shorter_side)
				{
					return (MPTKAspectRatio)i;
				}
				float difference = System.Math.Abs(ratio - (float)s_sizes[i, 0] / s_sizes[i, 1]);
				if (difference < best_difference)
				{
					best = i;
					best_difference = difference;
				}
			}
			return (MPTKAspectRatio)best;
		}
	}
}
