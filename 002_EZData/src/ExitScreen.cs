/*
 * Button handlers: one reports the user is quitting, the other shows more games.
 */
using UnityEngine;

public class ExitScreen : MonoBehaviour {
	public void on_yes_button_click()
	{
		State.s_menus_script.user_is_quitting();
	}

	public void on_more_games_button_click()
	{
		AdSystem.show_more_games(AdSystem.MoreGamesPlacement.Exit);
	}
}
