/*
 * Confirms spending dozer dollars to unlock a puzzle board. handle_parameter stores the board from
 * a PuzzleBoard param but sets no cost, so m_dozer_dollar_cost must hold a positive value before
 * yes is pressed. With enough dollars, yes unlocks the board, spends the cost, plays a sound and
 * dismisses every popup. Without them, this window hides and the insufficient-funds popup opens
 * with no parameters.
 */
using UnityEngine;

public class PopupWindowPayToUnlockPuzzle : PopupWindowSpendDozerDollarsBase
{
    [SerializeField]
    private GameObject m_popup_window_insufficient_dd;
    
    private PuzzleBoardLockedByDozerDollars m_puzzle_board;

    protected override void validity_checks ()
    {
    }

    protected override void button_hit_yes()
    {
        if (m_puzzle_board == null)
        {
            Debug.LogError("m_puzzle_board is null", this);
            return;
        }
        
        // Zero or negative cost stops the purchase with only a log.
        if (m_dozer_dollar_cost <= 0)
        {
            Debug.LogError("m_dozer_dollar_cost <= 0", this);
            return;
        }
        
        if (State.has_enough_dozer_dollars(m_dozer_dollar_cost))
        {
            m_puzzle_board.paid_to_unlock_puzzle_board();
            State.spend_dozer_dollars(m_dozer_dollar_cost, 
                                      State.DozerDollarSpendType.UnlockPuzzleBoard,
                                      m_puzzle_board.get_display_name());
            State.s_sound_script.play_sfx(Sound.SoundFX.TierUpgrade);
            State.s_popup_window_manager.dismiss_all_popup_windows();
        }
        else
        {
            // The window is hidden, not dismissed, before the insufficient-funds popup opens.
            hide();
            show_insufficient_dozer_dollar_popup();
        }
    }

    protected override void on_dismiss_end()
    {
        base.on_dismiss_end();
        ResourceBar.Visibility = false;
    }

    /// <summary>
    /// This hook and on_hide_end below do not call their base versions, unlike on_dismiss_end
    /// above.
    /// </summary>
    protected override void on_show_end()
    {
        ResourceBar.Visibility = true;
    }

    protected override void on_hide_end()
    {
        ResourceBar.Visibility = false;
    }

    #region PopupWindowParam
    
    protected override void handle_parameter(PopupWindowParam param)
    {
        base.handle_parameter(param);
        
        PopupWindowParam.Type type = param.get_type();
        
        switch(type)
        {
            case PopupWindowParam.Type.PuzzleBoard:
                // Null or a board of another type fails the is test, and only debug builds log it.
                if (param.get_object() is PuzzleBoardLockedByDozerDollars)
                {
                    register_puzzle_board(param.get_object() as PuzzleBoardLockedByDozerDollars);
                }
                else if (Debug.isDebugBuild)
                {
                    Debug.LogError ("PuzzleBoard param is not a puzzle board locked by dozer dollars", this);
                }
                break;
        }
    }
    
    private void register_puzzle_board(PuzzleBoardLockedByDozerDollars puzzle_board)
    {
        // A null board is logged and the previous board, if any, is kept.
        if (puzzle_board == null)
        {
            Debug.LogError("puzzle_board is null", this);
            return;
        }
        
        m_puzzle_board = puzzle_board;
    }

    #endregion

    private void show_insufficient_dozer_dollar_popup ()
    {
        if (State.s_popup_window_manager != null)
        {
            State.s_popup_window_manager.show_popup_window(m_popup_window_insufficient_dd);
        }
    }
}
