/*
 * Popup for an unlocked timed puzzle. Registering the board from a PuzzleBoard param subscribes to
 * its timer's text event, fills the timer and percent-complete text, and chooses between the
 * spawn-now controls and an OK button. Yes hides this window and opens the pay-to-spawn popup with
 * the board and display texture. Open-puzzle hides it and opens the board's sub puzzle, while no
 * and OK dismiss. Dismissal removes the timer subscription.
 */
using UnityEngine;

public class PopupWindowTimerPuzzleUnlocked : PopupWindowTimerPuzzleBase {

    [SerializeField]
    private GameObject m_open_puzzle_button;
    [SerializeField]
    private GameObject m_timer_parent_gameobject;
    [SerializeField]
    private GameObject m_spawn_now_button_setup_parent_gameobject;
    [SerializeField]
    private GameObject m_ok_button;
    [SerializeField]
    private TextMesh m_percent_complete_textmesh;
    [SerializeField]
    private TextMesh m_timer_textmesh;

    [SerializeField]
    private GameObject m_display_area_texture;
    [SerializeField]
    private GameObject m_popup_window_pay_to_spawn_puzzle;
    
    private PuzzleBoardWithTimer m_puzzle_board;

    #region PopupWindow

    protected override void validity_checks ()
    {
    }

    public override bool button_up_popup_window(GameObject touched_object)
    {
        // Base buttons (yes, no, play-now) are checked before open-puzzle and OK.
        if (base.button_up_popup_window(touched_object))
        {
            return true;
        }
        
        if (touched_object == m_open_puzzle_button)
        {
            button_hit_open_puzzle();
            return true;
        }
        
        if (touched_object == m_ok_button)
        {
            button_hit_ok();
            return true;
        }
        
        return false;
    }

    protected override void button_hit_yes()
    {
        hide();
        show_pay_to_spawn_puzzle_popup();
    }

    protected override void button_hit_no()
    {
        dismiss();
    }

    protected void button_hit_ok()
    {
        dismiss();
    }

    protected void button_hit_open_puzzle()
    {
        if (!m_puzzle_board)
        {
            Debug.LogError("m_puzzle_board is null", this);
            return;
        }
        
        hide();
        m_puzzle_board.open_sub_puzzle();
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
                if (param.get_object() is PuzzleBoardWithTimer)
                {
                    register_puzzle_board(param.get_object() as PuzzleBoardWithTimer);
                }
                else if (Debug.isDebugBuild)
                {
                    Debug.LogError ("PuzzleBoard param is not a puzzle board with timer", this);
                }
                break;
        }
    }

    protected override void on_dismiss_end()
    {
        // Does not call base.on_dismiss_end; it only unsubscribes update_timer from the current
        // board's timer.
        if (m_puzzle_board)
        {
            PuzzleTimer puzzle_timer = m_puzzle_board.TimerComponent;
            if (puzzle_timer)
            {
                puzzle_timer.on_timer_text_update_event -= update_timer;
            }
        }
    }

    private void register_puzzle_board(PuzzleBoardWithTimer puzzle_board)
    {
        if (!puzzle_board)
        {
            Debug.LogError("puzzle_board is null", this);
            return;
        }
        
        // Each call adds an update_timer handler, and on_dismiss_end removes one from whichever
        // board is current at that point.
        m_puzzle_board = puzzle_board;
        
        PuzzleTimer puzzle_timer = m_puzzle_board.TimerComponent;
        if (puzzle_timer)
        {
            puzzle_timer.on_timer_text_update_event += update_timer;
            // Called right after subscribing, so any text it raises reaches update_timer.
            puzzle_timer.update_timer_text();
        }

        if (m_percent_complete_textmesh)
        {
            // A percent of 40 displays as "40%".
            m_percent_complete_textmesh.text = m_puzzle_board.get_percent_complete().ToString() + "%";
        }

        update_spawn_now_ui();
    }

    protected override void on_show_end()
    {
        // Refreshed at every show end, not only when a board is registered.
        update_spawn_now_ui();
    }

    public void update_spawn_now_ui()
    {
        if (!m_puzzle_board)
        {
            return;
        }

        // While more pieces can spawn, the timer and spawn-now controls show and OK hides;
        // otherwise only OK shows.
        if (m_puzzle_board.can_spawn_more_pieces())
        {
            m_timer_parent_gameobject.SetActive(true);
            m_spawn_now_button_setup_parent_gameobject.SetActive(true);
            m_ok_button.SetActive(false);
        }
        else
        {
            m_timer_parent_gameobject.SetActive(false);
            m_spawn_now_button_setup_parent_gameobject.SetActive(false);
            m_ok_button.SetActive(true);
        }
    }

    public void update_timer(string time)
    {
        // Without a timer text mesh, timer updates are ignored.
        if (!m_timer_textmesh)
        {
            return;
        }
        
        m_timer_textmesh.text = time;
    }
    
    #endregion

    private void show_pay_to_spawn_puzzle_popup()
    {
        // Both the board and the display texture object are required. With no popup manager,
        // nothing happens and nothing is logged.
        if (!m_puzzle_board)
        {
            Debug.LogError("m_puzzle_board is null", this);
            return;
        }
        if (!m_display_area_texture)
        {
            Debug.LogError("m_display_area_texture is null", this);
            return;
        }
        
        if (State.s_popup_window_manager)
        {
            PopupWindowParam param1 = ScriptableObject.CreateInstance<PopupWindowParam>();
            PopupWindowParam param2 = ScriptableObject.CreateInstance<PopupWindowParam>();

            param1.init(PopupWindowParam.Type.PuzzleBoard, m_puzzle_board);
            param2.init(PopupWindowParam.Type.DisplayTexture, UnityHelper.get_texture(m_display_area_texture));
            
            // Both params are destroyed right after the call, so the target window must copy their
            // contents.
            State.s_popup_window_manager.show_popup_window(m_popup_window_pay_to_spawn_puzzle, param1, param2);
            Object.Destroy(param1);
            Object.Destroy(param2);
        }
    }
}
