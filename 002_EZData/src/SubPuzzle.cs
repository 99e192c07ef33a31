/*
 * Animates a sub-puzzle panel from a tapped spot to the local origin while scaling it up, and
 * tracks the open state through static flags on PuzzleScreen. Open_Sub_Puzzle places and shrinks
 * the panel and records the distance and scale left to cover. Update then moves it a fraction of
 * the way each frame until it reaches the center or full scale. Finish_Opening_Subpuzzle snaps it
 * into place and shows the background blocker. Close_Sub_Puzzle clears the flag, moves the panel
 * out of view and restores its scale.
 */
using UnityEngine;

public class SubPuzzle : MonoBehaviour
{
    float m_starting_distance_to_center_x;
    float m_starting_distance_to_center_y;
    float m_original_scale_to_add_x;
    float m_original_scale_to_add_y;
    
    float m_total_travel_duration = 0.15f;
    /// <summary>
    /// Opening starts from this scale. Update grows x and y toward 1, while z stays at 0.1 until
    /// the finish restores the original scale.
    /// </summary>
    Vector3 m_starting_scale = new Vector3(0.2f, 0.2f, 0.1f);
    Vector3 m_original_scale = Vector3.one;  //if ever needed set it up correctly for orthos and m_orthographic_size_adjust

    bool m_is_open;
    bool m_opening_puzzle = false;

    public GameObject m_background_blocker;

    // Use this for initialization
    void Start ()
    {
        // Captured once in Start; both opening and closing restore this scale.
        m_original_scale = transform.localScale;
    }

    public void Open_Sub_Puzzle(Vector3 starting_position, PuzzleBoard puzzle_board)
    {
		// Popups are dismissed even when one of the checks below then rejects the open request.
		if (State.s_popup_window_manager)
		{
			State.s_popup_window_manager.dismiss_all_popup_windows();
		}

        if (m_opening_puzzle)
        {
            return;
        }
        if (PuzzleScreen.get_is_sub_puzzle_open())
        {
            return;
        }

        // This static flag blocks any second open until Close_Sub_Puzzle clears it.
        PuzzleScreen.set_is_puzzle_open(true);	// set flag
		PuzzleScreen.set_puzzle_board_opened(puzzle_board); //track open board for input events
        m_opening_puzzle = true;

        transform.position = starting_position;
        transform.localScale = m_starting_scale;

        // Distances are measured from the local origin, because the panel travels toward local
        // (0,0).
        m_starting_distance_to_center_x = transform.localPosition.x * -1f;
        m_starting_distance_to_center_y = transform.localPosition.y * -1f;

        // The growth still needed to reach scale 1, which is 1 - 0.2 = 0.8 on each axis.
        m_original_scale_to_add_x = 1f - transform.localScale.x;
        m_original_scale_to_add_y = 1f - transform.localScale.y;
    }

    public void Finish_Opening_Subpuzzle()
    {
        m_opening_puzzle = false;
        // Snaps exactly to the center, with z at 0.7, so nothing is left over from the last step.
        transform.localPosition = new Vector3(0f, 0f, 0.7f);

        transform.localScale = m_original_scale;

        show_background_blocker(true);
    }

    public void Close_Sub_Puzzle()
    {
		if (State.s_popup_window_manager)
		{
			State.s_popup_window_manager.dismiss_all_popup_windows();
		}

        PuzzleScreen.set_is_puzzle_open(false);
        m_opening_puzzle = false;

        // move off StageCentre so can't be seen.
        TransformUtil.set_y_pos(this.transform, -2f);

        transform.localScale = m_original_scale;

        show_background_blocker(false);
    }

    void Update ()
    {
        if (m_opening_puzzle)
        {
            float dt = Time.deltaTime;
            // The number of frames the trip would take at this frame's rate. For example, 0.15 s
            // at 60 fps is 9 frames, so each frame moves 1/9 of the starting distance. A changing
            // frame rate changes the step.
            float num_times_update = m_total_travel_duration / dt;

            float x_move = m_starting_distance_to_center_x / num_times_update;
            float y_move = m_starting_distance_to_center_y / num_times_update;
            TransformUtil.translate(transform, x_move, y_move, 0f);

            float x_scale = m_original_scale_to_add_x / num_times_update;
            float y_scale = m_original_scale_to_add_y / num_times_update;
            transform.localScale = transform.localScale + new Vector3(x_scale, y_scale, 0);

            // check done moving
            if (m_starting_distance_to_center_x > 0)
            {
                if (transform.localPosition.x >= 0)
                {
                    Finish_Opening_Subpuzzle();
                    return;
                }
            }
            if (m_starting_distance_to_center_x < 0)
            {
                if (transform.localPosition.x <= 0)
                {
                    Finish_Opening_Subpuzzle();
                    return;
                }
            }

            if (m_starting_distance_to_center_y > 0)
            {
                if (transform.localPosition.y >= 0)
                {
                    Finish_Opening_Subpuzzle();
                    return;
                }
            }
            if (m_starting_distance_to_center_y < 0)
            {
                if (transform.localPosition.y <= 0)
                {
                    Finish_Opening_Subpuzzle();
                    return;
                }
            }

            // check done scaling
            if (transform.localScale.x >= 1.0f)
            {
                Finish_Opening_Subpuzzle();
            }
            else if (transform.localScale.y >= 1.0f)
            {
                Finish_Opening_Subpuzzle();
            }

        }
    }

    public void show_background_blocker(bool show)
    {
        // Expects m_background_blocker to be assigned.
        m_background_blocker.SetActive(show);
    }

    /// <summary>
    /// Only set_is_open changes m_is_open; opening and closing the panel do not touch it.
    /// </summary>
    public bool get_is_open()
    {
        return m_is_open;
    }

    public void set_is_open(bool flag)
    {
        m_is_open = flag;
    }
}
