/*
 * Reads the Android OS version out of SystemInfo.operatingSystem, compares it part by part with a
 * dotted version string, and fetches the Android ID through JNI.
 */
using System;
using UnityEngine;

public class SystemInfoHelper : MonoBehaviour
{
	public static string GetOSVersionNumber() {
		string osver = SystemInfo.operatingSystem;
		// "Android OS 4.1.1 / API-16 (JRO03C/eng.cyanogenmod.20130505.002)"
		
		osver = osver.Replace("Android OS ", string.Empty);
		// Keeps the text up to the first space, giving 4.1.1 from the sample above; with no space,
		// IndexOf returns -1 and Substring throws.
		osver = osver.Substring(0, osver.IndexOf(' '));
		string s = string.Empty;
		char[] charArray = new char[osver.Length];
		// Copies characters backwards until a space and then reverses them back, which leaves the
		// space-free string as it was.
		for (int i = osver.Length - 1; i >= 0; i--)
		{
			if (osver[i] == ' ')
			{
				break;
			}
			else
			{
				s += osver[i];
			}
		}
		charArray = s.ToCharArray();
		Array.Reverse(charArray);
		return new string(charArray);
	}

	public static int GetOSVersionSubset(int set) {
		string osver = GetOSVersionNumber();
		string[] subsets = osver.Split('.');
		// An out-of-range part gives -1, and a part that does not parse gives 0; for example, set
		// 1 of 4.1.1 is 1.
		if (set >= subsets.Length || set < 0) {
			return -1;
		}

		int val = 0;
		int.TryParse(subsets[set], out val);
		return val;
	}

	public static int GetNumberOfOSVersionSets() {
		string osver = GetOSVersionNumber();
		string[] subsets = osver.Split('.');
		return subsets.Length;
	}

	public static bool OSVersionIsGreaterOrEqualToThisVersion(string ver) {

		if(string.IsNullOrEmpty(ver)) {
			if(Debug.isDebugBuild)
				Debug.Log("ver is null or empty");
			return false;
		}
		
		string[] subsets = ver.Split('.');
		int[] osver_subsets = new int[subsets.Length];

		// pull out local silo subsets
		for (int i = 0; i < subsets.Length; i++) {
			osver_subsets[i] = GetOSVersionSubset(i);
		}
		
		// compare
		for (int j = 0; j < subsets.Length; j++) {
			int val = 0;
			int.TryParse(subsets[j], out val);
			if (osver_subsets[j] < val) {
				return false;
			}
			if (osver_subsets[j] > val) {
				return true;
			}
		}

		return true;
	}

	public static string get_android_id() {
		try {
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");

			AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
			string aid = secure.GetStatic<string>("ANDROID_ID");
			string android_id = secure.CallStatic<string>("getString", contentResolver, aid);

			return android_id;
		}
		catch(Exception e) {
			Debug.Log(e);
		}
		return string.Empty;
	}

	public static string get_advertiser_id() {
		// Returns the same value as get_android_id.
		return get_android_id();
	}
	
	public static string get_kontagent_id() {
		return RenleRia.Utility.SystemInfoUtils.get_kontagent_id().ToString();
	}
}
