using UnityEngine;

/// <summary>
/// Names a prize for the listeners told about prizes spawned, collected and sold.
/// </summary>
public class GameplayItem : MonoBehaviour
{
	[SerializeField] private string m_name = string.Empty;

	/// <summary>
	/// The set name, else the object's name without the "(Clone)" a copy gets.
	/// </summary>
	public string get_name()
	{
		if (string.IsNullOrEmpty(m_name))
		{
			return gameObject.name.Replace("(Clone)", string.Empty);
		}
		return m_name;
	}
}
