/*
 * On start, immediately loads the level named in the inspector.
 */
using UnityEngine;

public class PreLoading : MonoBehaviour
{
	[SerializeField] string m_load_level_name;

	void Start()
	{
		Application.LoadLevel(m_load_level_name);
	}
}
