/*
 * Initializes each Plow found in this object's children with the game state and its speed, logging
 * an error when none exist.
 */
using UnityEngine;

public class OriginalMachine : MonoBehaviour
{
	private Plow[] m_plows;

	public void init(State game_state)
	{
		m_plows = gameObject.GetComponentsInChildren<Plow>();
		if (m_plows.Length == 0)
		{
			Debug.LogError("No plows detected for OriginalMachine", this);
		}

		foreach(Plow plow in m_plows)
		{
			if (plow != null)
			{
				plow.init(game_state, game_state.GameSpeed);
			}
		}
	}
}
