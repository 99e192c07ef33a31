// Stand-in for the phone's Java side the game reads its Android id through (not rebuilt): the player's current activity, its content resolver, Settings$Secure.
using System;
using UnityEngine;

namespace RenleRiaJava
{
	[JavaClass("com.unity3d.player.UnityPlayer")]
	public class UnityPlayer
	{
		private static readonly Activity s_activity = new Activity();

		public static Activity currentActivity
		{
			get { return s_activity; }
		}
	}

	public class Activity
	{
		private readonly ContentResolver m_resolver = new ContentResolver();

		public ContentResolver getContentResolver()
		{
			return m_resolver;
		}
	}

	public class ContentResolver
	{
	}

	[JavaClass("android.provider.Settings$Secure")]
	public class SettingsSecure
	{
		public static string ANDROID_ID = "android_id";

		// the Android id: 16 hex digits that stay the same for this install
		public static string getString(AndroidJavaObject resolver, string name)
		{
			if (name != ANDROID_ID) {
				return null;
			}
			return BitConverter.ToString(RenleRiaManagerBindings.id_bytes("android"), 0, 8).Replace("-", string.Empty).ToLowerInvariant();
		}
	}
}
