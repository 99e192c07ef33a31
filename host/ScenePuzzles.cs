// The start's puzzle popups (NGUI): the views shown while PuzzleManager raises its popup flags, and their close buttons.
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
	/// <summary>The data the puzzle popups bind: PuzzleManager's flags, and the close button of each view.</summary>
	public class PuzzlePopupsContext : EZData.Context
	{
		public EZData.Property<bool> PuzzlesUnlockedPopupActiveProperty { get { return PuzzleManager.PuzzlesUnlockedPopupActiveProperty; } }
		public EZData.Property<bool> PuzzleCollectedPopupActiveProperty { get { return PuzzleManager.PuzzleCollectedPopupActiveProperty; } }
		public EZData.Property<bool> PuzzleCompletedPopupActiveProperty { get { return PuzzleManager.PuzzleCompletedPopupActiveProperty; } }
		public EZData.Property<bool> RidePuzzlePiecePopupActiveProperty { get { return PuzzleManager.RidePuzzlePiecePopupActiveProperty; } }

		public void ClosePuzzlesUnlockedPopup() { PuzzlesUnlockedPopupActiveProperty.SetValue(false); }
		public void ClosePuzzleCollectedPopup() { PuzzleCollectedPopupActiveProperty.SetValue(false); }
		public void ClosePuzzleCompletedPopup() { PuzzleCompletedPopupActiveProperty.SetValue(false); }
		public void CloseRidePuzzlePiecePopup() { RidePuzzlePiecePopupActiveProperty.SetValue(false); }
	}

	public static class ScenePuzzles
	{
		/// <summary>/PuzzlePopups/&lt;Name&gt; (shown while its flag is up) with its B_Close button.</summary>
		public static void BuildPopups()
		{
			GameObject root = Root("PuzzlePopups");
			root.layer = 9;
			Add<UIPanel>(root);
			Add<NguiRootContext>(root).SetContext(new PuzzlePopupsContext());
			foreach (string name in new[] { "PuzzlesUnlockedPopup", "PuzzleCollectedPopup", "PuzzleCompletedPopup", "RidePuzzlePiecePopup" })
			{
				GameObject popup = Child(root, name);
				Add<UISprite>(popup);
				View(popup, name + "Active");
				GameObject close = Child(popup, "B_Close");
				Box(close, new Vector3(0.2f, 0.1f, 0.01f));
				Add<NguiOnClickBinding>(close).Path = "Close" + name;
			}
		}
	}
}
