/*
 * Shows a locked or unlocked popup for a dozer-dollar-locked puzzle board, depending on whether
 * its unlock conditions are met. The popup gets the board plus an internal and an external link,
 * both chosen by board id. Paying marks each condition paid, wakes the target board (this one
 * unless another is assigned), refreshes the unlock status and opens the sub puzzle. Closing a sub
 * puzzle with show_popup set reopens the popup.
 */
using UnityEngine;

public class PuzzleBoardLockedByDozerDollars : PuzzleBoard
{
	[SerializeField] private PuzzleBoardLockedByDozerDollars m_puzzle_to_wake_upon_unlock = null;

	public virtual void Awake()
	{
		// An unassigned target falls back to this board, so payment still triggers this board's
		// own on_wake_up.
		if (m_puzzle_to_wake_upon_unlock == null)
			m_puzzle_to_wake_upon_unlock = this;
	}

	protected override void button_up_open_puzzle()
	{
		// Returning here, before any parameter objects are created, leaves nothing to destroy.
		if (State.s_popup_window_manager == null)
			return;

		PopupWindowParam param_puzzle_board = ScriptableObject.CreateInstance<PopupWindowParam>();
		PopupWindowParam param_internal_url = ScriptableObject.CreateInstance<PopupWindowParam>();
		PopupWindowParam param_external_url = ScriptableObject.CreateInstance<PopupWindowParam>();

		param_puzzle_board.init(PopupWindowParam.Type.PuzzleBoard, this);
		param_external_url.init(PopupWindowParam.Type.ExternalUrl, get_external_url());
		param_internal_url.init(PopupWindowParam.Type.InternalUrl, get_internal_url());

		GameObject prefab_to_show;
		if (are_conditions_satisfied())
		{
			prefab_to_show = m_popup_window_puzzle_unlocked;
		}
		else
		{
			prefab_to_show = m_popup_window_puzzle_locked;
		}

		State.s_popup_window_manager.show_popup_window(prefab_to_show, new PopupWindowParam[] {param_puzzle_board, param_external_url, param_internal_url});

		// The parameter objects are destroyed as soon as show_popup_window returns.
		Object.Destroy(param_puzzle_board);
		Object.Destroy(param_internal_url);
		Object.Destroy(param_external_url);
	}

	public void paid_to_unlock_puzzle_board()
	{
		// The foreach casts each unlock condition to UnlockConditionDozerDollars, so any other
		// condition type in the list throws InvalidCastException.
		foreach (UnlockConditionDozerDollars condition in m_unlock_conditions)
		{
			condition.paid_dozer_dollars();
		}
		// Unity's bool conversion also skips a target that has been destroyed.
		if (State.s_puzzle_manager_script && m_puzzle_to_wake_upon_unlock)
			m_puzzle_to_wake_upon_unlock.on_wake_up();

		update_unlock_status();
		open_sub_puzzle();
	}

	public override void close_sub_puzzle(bool show_popup)
	{
		base.close_sub_puzzle(show_popup);
		if (!show_popup)
			return;

		//thislick on this puzzle board
		button_up_open_puzzle();
	}

	public string get_internal_url()
	{
		string url = string.Empty;
		// On other platforms the result is an empty string, and no error is logged.
		if (Platforms.platform == Platform.ANDROID || Platforms.platform == Platform.IOS)
		{
			// Ids 5 and 6 share one link, and any id other than 3 to 6 logs an error and returns
			// empty.
			if (m_puzzle_board_id == 3)
				url = URLData.HorseFrenzyInternalURL;
			else if (m_puzzle_board_id == 4)
				url = URLData.PrizeClawInternalURL;
			else if (m_puzzle_board_id == 5 || m_puzzle_board_id == 6)
				url = URLData.PaplinkoInternalURL;
			else
				Debug.LogError("no internal url setup for puzzle board", this);
		}
		return url;
	}

	public string get_external_url()
	{
		string url = string.Empty;
		// Unlike the internal link, this is not limited to mobile platforms.
		if (m_puzzle_board_id == 3)
			url = URLData.get_app_url(AdSystem.InternalAdType.HorseFrenzy);
		else if (m_puzzle_board_id == 4)
			url = URLData.get_app_url(AdSystem.InternalAdType.PrizeClaw);
		else if (m_puzzle_board_id == 5 || m_puzzle_board_id == 6)
			url = URLData.get_app_url(AdSystem.InternalAdType.Paplinko);
		else
			Debug.LogError("no external url setup for puzzle board", this);
		return url;
	}
    
	/// <summary>
	/// Empty hook that subclasses override to react to payment.
	/// </summary>
	protected virtual void on_wake_up()
	{ }
}
