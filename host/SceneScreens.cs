// The start's data context of the NGUI interface (the HUD's root context) and the HUD's coin-streak popups, bound to the pan's flags.
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
	/// <summary>The data the interface binds: the pan's coin-streak popup flags, the level-up popups' flags, the current screen, the currency bar.</summary>
	public class InterfaceContext : EZData.Context
	{
		public EZData.Property<bool> CoinPopupActiveProperty { get { return Pan_Player.CoinPopupActiveProperty; } }
		public EZData.Property<bool> DoubleCoinPopupActiveProperty { get { return Pan_Player.DoubleCoinPopupActiveProperty; } }
		public EZData.Property<bool> TripleCoinPopupActiveProperty { get { return Pan_Player.TripleCoinPopupActiveProperty; } }
		public EZData.Property<bool> CoinAttackPopupActiveProperty { get { return Pan_Player.CoinAttackPopupActiveProperty; } }
		public EZData.Property<bool> LevelUpPopupActiveProperty { get { return Progression.LevelUpPopupActiveProperty; } }
		public EZData.Property<bool> PlusOneRegenPopupActiveProperty { get { return Progression.PlusOneRegenPopupActiveProperty; } }
		public EZData.Property<int> CurrentScreenIntProperty { get { return Menus.CurrentScreenIntProperty; } }
		public EZData.Property<bool> ResourceBarVisibilityProperty { get { return ResourceBar.VisibilityProperty; } }
	}

	public static class SceneScreens
	{
		/// <summary>
		/// The root context on the UI root; on each HUD the streak popups (shown while the pan's flag is up), of which the
		/// triple-coin and coin-attack ones ask the pan for its tip when they come up.
		/// </summary>
		public static void BuildInterfaceContext(GameObject ui_root, GameObject pan, params GameObject[] huds)
		{
			Add<NguiRootContext>(ui_root).SetContext(new InterfaceContext());
			foreach (GameObject hud in huds)
				foreach (string name in new[] { "CoinPopup", "DoubleCoinPopup", "TripleCoinPopup", "CoinAttackPopup" })
				{
					GameObject popup = Child(hud, name);
					Add<UISprite>(popup);
					View(popup, name + "Active");
					if (name != "TripleCoinPopup" && name != "CoinAttackPopup") continue;
					NguiSendMessageBooleanBinding tip = Add<NguiSendMessageBooleanBinding>(popup);
					tip.Path = name + "Active";
					Set(tip, "m_game_object", pan);
					Set(tip, "m_send_on_true", true);
					Set(tip, "m_function_name", "pause_and_show_tip");
				}
			GameObject bar = ui_root.transform.Find("ResourceBar").gameObject;
			Add<UISprite>(bar);
			View(bar, "ResourceBarVisibility");
		}
	}
}
