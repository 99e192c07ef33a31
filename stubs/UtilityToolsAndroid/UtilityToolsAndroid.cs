// Stand-in for the Android utility plug-in's market link (UtilityToolsAndroid.openMarket): opens the URL through Application.OpenURL, which prints it.
using UnityEngine;

public static class UtilityToolsAndroid
{
	public static void openMarket(string url, bool isAmazon)
	{
		Debug.Log("UtilityToolsAndroid.openMarket(isAmazon=" + isAmazon + ")");
		Application.OpenURL(url);
	}
}
