using UnityEngine;

/// <summary>
/// The build's version, shipped as the data asset Resources/AppInfo.
/// </summary>
public class AppInfo : ScriptableObject
{
	public float version = 0f;
	public int revision = 0;
}
