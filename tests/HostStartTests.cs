// The start: from Loading to Main through the host's scene builder, Main.initialize to its end, save on quit, restore on the next start.
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[Collection("Game engine")]
public class HostStartTests
{
	[Fact]
	public void start_reaches_main_initializes_every_system_and_a_second_start_restores_the_saved_game()
	{
		string data = GameProcess.NewDataDir("host-start");
		try
		{
			GameProcess.Fresh(data);
			Commands.StartGame();
			Commands commands = new Commands { Output = _ => { } };

			// Loading loaded Main, and Main.initialize ran to its last line (the frame rate is its last step).
			Assert.Equal(Scenes.MAIN, Application.loadedLevelName);
			Assert.Equal(30, Application.targetFrameRate);
			Assert.NotNull(State.s_state_script);
			Assert.NotNull(State.s_menus_script);
			Assert.NotNull(State.s_spawner_script);
			Assert.NotNull(State.s_collections_manager_script);
			Assert.NotNull(State.s_puzzle_manager_script);
			Assert.NotNull(State.s_popup_window_manager);
			Assert.NotNull(State.s_ad_system_script);
			Assert.NotNull(State.s_social_screen);
			Assert.True(Progression.CurrentLevel >= 1);

			// A first start: the Main screen with the starting coins and the first coin layout on the field.
			commands.Execute("run 60");
			Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
			int starting_coins = State.PlayerCoins;
			Assert.True(starting_coins > 0);
			Assert.True(State.s_spawner_script.get_total_coins() > 0);

			// One coin dropped, then quit: the game is saved in the data folder.
			commands.Execute("touch /Machine/DropArea");
			commands.Execute("run 60");
			Assert.Equal(starting_coins - 1, State.PlayerCoins);
			Assert.False(commands.Execute("quit"));
			Assert.True(File.Exists(Path.Combine(data, "playerprefs.json")));

			// A second start on the same data folder restores it.
			GameProcess.Fresh(data);
			Assert.Equal(starting_coins - 1, PlayerPrefs.GetInt("total_coins", -1));
			Commands.StartGame();
			Assert.Equal(Scenes.MAIN, Application.loadedLevelName);
			new Commands { Output = _ => { } }.Execute("run 30");
			Assert.Equal(starting_coins - 1, State.PlayerCoins);
			Assert.True(PlayerPrefs.HasKey("logoff_time"));
		}
		finally
		{
			GameProcess.End(data);
		}
	}
}
