/*
 * Checks that the SDK Manager writes its settings file encrypted with Manager.Instance.EKey. The
 * file must not hold readable values or JSON, while a GCJsonFile loaded with the same key gets the
 * values back and one loaded with an altered key fails. Also checks that KVOCentral delivers a
 * broadcast to an observer until that observer is removed.
 */
using System;
using System.IO;
using RenleRia;
using RenleRia.File;
using Xunit;

public class SdkSettingsTests
{
	[Fact]
	public void settings_file_is_encrypted_with_the_manager_key_and_read_back_with_it()
	{
		// A fresh directory for each run; the path is joined with the Manager's own separator.
		string dir = Path.Combine(Path.GetTempPath(), "sdk-settings-" + Guid.NewGuid().ToString("N"));
		GameProcess.Fresh(dir);
		Directory.CreateDirectory(dir);
		try
		{
			string path = dir + Manager.system_dir_seperator() + "renleria_manager.json";
			string key = Manager.Instance.EKey;
			Assert.False(string.IsNullOrEmpty(key));

			// As RenleRiaManagerComponent and ManagerCoroutines do: load (creating the file), fill, save.
			Assert.True(Manager.Instance.load_settings(path, true, key));
			Manager.Instance.Settings.set_setting("player_name", "tester");
			// Server settings are saved into the main settings first, which is why the file read
			// back holds a server_settings Hashtable.
			Manager.Instance.ServerSettings.save_settings();
			Assert.True(Manager.Instance.save_settings());

			string on_disk = System.IO.File.ReadAllText(path);
			Assert.DoesNotContain("tester", on_disk);
			// The encrypted text must not decode as JSON, and the decoder must report failure.
			Assert.Null(MiniJSON.jsonDecode(on_disk));
			Assert.False(MiniJSON.lastDecodeSuccessful());

			GCJsonFile read_back = new GCJsonFile();
			Assert.True(read_back.load_file(path, true, key));
			Assert.Equal("tester", read_back.get_setting("player_name", null));
			Assert.NotNull(read_back.get_setting("server_settings", null) as System.Collections.Hashtable);

			// One extra character on the key is enough to make loading fail.
			Assert.False(new GCJsonFile().load_file(path, true, key + "x"));
		}
		finally
		{
			// Runs even when an assertion fails, so the engine host is reset and the directory
			// removed.
			UnityEngine.EngineHost.Reset();
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void kvo_central_delivers_a_broadcast_until_the_observer_is_removed()
	{
		object owner = new object();
		int calls = 0;
		object received = null;
		Action<string, object> observer = (message, data) => { calls++; received = data; };

		Assert.True(KVOCentral.add_observer(owner, "Sdk.TestMessage", KVOCentral.NotificationTypes.MessageBroadcast, observer));
		KVOCentral.broadcast_message(owner, "Sdk.TestMessage", 42);
		// The count is already 1 right after broadcast_message returns, so delivery happens during
		// the call.
		Assert.Equal(1, calls);
		Assert.Equal(42, received);

		KVOCentral.remove_observer(owner, "Sdk.TestMessage", observer);
		KVOCentral.broadcast_message(owner, "Sdk.TestMessage", 43);
		// After removal, broadcasting 43 reaches no one and the count stays 1.
		Assert.Equal(1, calls);
	}
}
