using UnityEngine;

/// <summary>
/// The store product ids by name, shipped as the data asset Resources/AppIDsAsset and loaded once.
/// </summary>
public class AppIDsAsset : ScriptableObject
{
	[System.Serializable]
	public class AppID
	{
		public string name;
		public string ID;
	}

	private const string ASSET_NAME = "AppIDsAsset";
	private static AppIDsAsset s_instance = null;

	[SerializeField] private AppID[] m_app_ids = null;

	/// <summary>
	/// Returns null, after logging, when the asset or the name is missing.
	/// </summary>
	public static AppID get_app_id(string name)
	{
		if (s_instance == null)
		{
			s_instance = Resources.Load(ASSET_NAME, typeof(AppIDsAsset)) as AppIDsAsset;
			if (s_instance == null)
			{
				Debug.LogError(ASSET_NAME + " could not be loaded!");
				return null;
			}
		}

		if (s_instance.m_app_ids != null)
		{
			foreach (AppID app_id in s_instance.m_app_ids)
			{
				if (app_id != null && app_id.name == name)
				{
					return app_id;
				}
			}
		}
		Debug.LogError("No app id named " + name);
		return null;
	}
}
