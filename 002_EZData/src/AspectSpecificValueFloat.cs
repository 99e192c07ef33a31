using UnityEngine;

/// <summary>
/// A float chosen when AspectRatios.aspect_ratio equals m_aspect_ratio; read through PlatformValue.
/// </summary>
[System.Serializable]
public class AspectSpecificValueFloat
{
	[SerializeField] public MPTKAspectRatio m_aspect_ratio;
	[SerializeField] public float m_value;
}
