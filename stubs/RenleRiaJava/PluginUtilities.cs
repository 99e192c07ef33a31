// Stand-in for the studio's Java plug-in utilities on the phone (not rebuilt): log level, default message target, log lines.
using UnityEngine;

namespace RenleRiaJava
{
	[JavaClass("com.dalratec.GCPluginUtilities")]
	public class PluginUtilities
	{
		private static readonly string[] s_level_names = { "VERBOSE", "DEBUG", "WARNING", "ERROR", "NONE" };
		private static PluginUtilities s_instance;

		private int m_log_level;

		public static PluginUtilities instance()
		{
			if (s_instance == null) {
				s_instance = new PluginUtilities();
			}
			return s_instance;
		}

		public void set_log_level(int level)
		{
			m_log_level = level;
		}

		// the stand-in sends no messages of its own, so it keeps no target
		public void set_default_message_target(string target)
		{
		}

		// a line for each message at or above the level; NONE and above print nothing
		public void log_msg(int level, string message)
		{
			if (level < m_log_level || level < 0 || level >= s_level_names.Length - 1) {
				return;
			}
			EngineHost.Log("[plugin " + s_level_names[level] + "] " + message);
		}
	}
}
