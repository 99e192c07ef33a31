// Stand-in for the Unity engine (not rebuilt): UnityEngine.Assertions (the scripts only name it in `using` lines).
namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogError("Assertion failed. " + message); }
		public static void IsNotNull(object value, string message = null) { if (value == null || value is Object o && !o) Debug.LogError("Assertion failed. Value was Null. " + message); }
	}
}
