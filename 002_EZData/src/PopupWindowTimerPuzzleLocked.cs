/*
 * Popup for a timed puzzle that is still locked behind dozer dollars. A PuzzleBoard param stores
 * the board. Yes hides this window and opens the pay-to-unlock popup, passing the same board as a
 * PuzzleBoard param, and no dismisses. Play-now and the URL come from the base class.
 */
using UnityEngine;

public class PopupWindowTimerPuzzleLocked : PopupWindowTimerPuzzleBase {

    [SerializeField]
    private GameObject pay_to_unlock_popup;

    private PuzzleBoardLockedByDozerDollars m_puzzle_board;

    #region PopupWindow

    protected override void validity_checks ()
    {
    }

    protected override void button_hit_yes()
    {
        hide();
        show_pay_to_unlock_popup();
    }

    protected override void button_hit_no()
    {
        dismiss();
    }
    
    #endregion

    #region PopupWindowParam
    
    protected override void handle_parameter(PopupWindowParam param)
    {
        base.handle_parameter(param);
        
        PopupWindowParam.Type type = param.get_type();
        
        switch(type)
        {
            case PopupWindowParam.Type.PuzzleBoard:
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
        // A null board is logged but still assigned, clearing any earlier board, and
        // show_pay_to_unlock_popup checks it again before use.
        if (!puzzle_board)
        {
            Debug.LogError("puzzle_board is null", this);
        }
        
        m_puzzle_board = puzzle_board;
    }

    #endregion

    private void show_pay_to_unlock_popup ()
    {
        // Unity's implicit bool also treats a destroyed board as missing.
        if (!m_puzzle_board)
        {
            Debug.LogError("m_puzzle_board is null", this);
            return;
        }
        
        if (State.s_popup_window_manager)
        {
            PopupWindowParam param = ScriptableObject.CreateInstance<PopupWindowParam>();
            param.init(PopupWindowParam.Type.PuzzleBoard, m_puzzle_board);

            State.s_popup_window_manager.show_popup_window(pay_to_unlock_popup, param);
            // Destroyed right after the call, so the receiving window must copy the board out of
            // it, as register_puzzle_board does here.
            Object.Destroy(param);
        }
    }
}
