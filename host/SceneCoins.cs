// The start's part of the Main scene for coin play: the level-up and +1 regen popups' OK buttons of the NGUI scene.
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
	/// <summary>Stand-in for a popup's OK button and its data binding in the scene file: a click clears the popup's flag.</summary>
	public class PopupOkButton : MonoBehaviour
	{
		public EZData.Property<bool> flag;

		void OnClick()
		{
			if (flag != null) flag.SetValue(false);
		}
	}

	public static class SceneCoins
	{
		/// <summary>The popups Progression raises (level up, then +1 regen limit), each shown while its flag is up, with its OK button.</summary>
		public static void BuildPopups(GameObject ui_root)
		{
			Popup(ui_root, "LevelUpPopup", Progression.LevelUpPopupActiveProperty);
			Popup(ui_root, "PlusOneRegenPopup", Progression.PlusOneRegenPopupActiveProperty);
		}

		static void Popup(GameObject ui_root, string name, EZData.Property<bool> flag)
		{
			GameObject popup = View(Child(ui_root, name), name + "Active");
			Add<UISprite>(popup);
			GameObject ok = Child(popup, "B_Ok");
			Box(ok, new Vector3(0.2f, 0.1f, 0.01f));
			Add<PopupOkButton>(ok).flag = flag;
		}
	}
}
