// Stand-in for the Unity engine (not rebuilt): UnityEngine.Assertions (the scripts only name it in `using` lines).
namespace UnityEngine.Assertions
{
	public static class Assert { }
}
