using UnityEngine;

/// <summary>
/// A Vector2 chosen when AspectRatios.aspect_ratio equals m_aspect_ratio; read through PlatformValue.
/// </summary>
[System.Serializable]
public class AspectSpecificValueVector2
{
	[SerializeField] public MPTKAspectRatio m_aspect_ratio;
	[SerializeField] public Vector2 m_value;
}
