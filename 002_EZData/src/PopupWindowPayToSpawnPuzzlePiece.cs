/*
 * Confirms spending dozer dollars to spawn a puzzle piece on a timed puzzle board.
 * handle_parameter takes the board from a PuzzleBoard param and sets the cost from the board's
 * timer skip cost. On yes, if the player can afford it, the board is told it was paid, the dollars
 * are spent, a sound plays and all popups are dismissed. Otherwise this window hides and an
 * insufficient-funds popup opens, carrying this window's display texture. The resource bar is on
 * from show end until hide or dismiss end.
 */
using UnityEngine;

public class PopupWindowPayToSpawnPuzzlePiece : PopupWindowSpendDozerDollarsBase
{
    [SerializeField]
    private GameObject m_popup_window_insufficient_dd;
    [SerializeField]
    private GameObject m_display_area_texture;

    private PuzzleBoardWithTimer m_puzzle_board;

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
        
        // Zero or negative cost is refused, so yes does nothing but log until a positive cost is
        // registered.
        if (m_dozer_dollar_cost <= 0)
        {
            Debug.LogError("m_dozer_dollar_cost <= 0", this);
            return;
        }
        
        if (State.has_enough_dozer_dollars(m_dozer_dollar_cost))
        {
            m_puzzle_board.paid_to_spawn_puzzle();
            State.spend_dozer_dollars(m_dozer_dollar_cost, 
                                      State.DozerDollarSpendType.SpawnPuzzlePiece,
                                      m_puzzle_board.get_display_name());
            State.s_sound_script.play_sfx(Sound.SoundFX.TierUpgrade);
            m_show_last_popup_on_dismiss = true;
            if (State.s_popup_window_manager)
            {
                State.s_popup_window_manager.dismiss_all_popup_windows();
            }
        }
        else
        {
            // Hidden rather than dismissed, and the board is left unpaid.
            hide();
            show_insufficient_dozer_dollar_popup();
        }
    }

    protected override void on_dismiss_end()
    {
        base.on_dismiss_end();
        ResourceBar.Visibility = false;
    }

    protected override void on_show_end()
    {
        base.on_show_end();
        ResourceBar.Visibility = true;
    }

    protected override void on_hide_end()
    {
        base.on_hide_end();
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
                // A null object fails the is test as well, landing in the debug-only log.
                if (param.get_object() is PuzzleBoardWithTimer)
                {
                    // The board must be registered first, because the next line reads its
                    // m_timer_skip_DD_cost.
                    register_puzzle_board(param.get_object() as PuzzleBoardWithTimer);
                    register_dozer_dollar_cost(m_puzzle_board.m_timer_skip_DD_cost);
                }
                else if (Debug.isDebugBuild)
                {
                    Debug.LogError ("PuzzleBoard param is not a puzzle board with timer", this);
                }
                break;
        }
    }
    
    private void register_puzzle_board(PuzzleBoardWithTimer puzzle_board)
    {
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
            if (m_display_area_texture == null)
            {
                Debug.LogError(gameObject.name + ": m_display_area_texture is null", this);
                return;
            }

            Texture texture = UnityHelper.get_texture(m_display_area_texture.gameObject);

            PopupWindowParam param = ScriptableObject.CreateInstance<PopupWindowParam>();
            param.init(PopupWindowParam.Type.DisplayTexture, texture);
            
            State.s_popup_window_manager.show_popup_window(m_popup_window_insufficient_dd, param);
            // The param is destroyed right after the call, so a receiving window must copy out
            // what it needs rather than keep the param.
            Object.Destroy(param);
        }
    }
}
