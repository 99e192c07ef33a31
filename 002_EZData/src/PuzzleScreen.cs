/*
 * Drives vertical drag scrolling of the puzzle screen. While this screen is current, touch events
 * from InputManager move this transform, and after release Update keeps it coasting on momentum
 * and springs it back inside the limits. Scroll limits come from platform- and aspect-specific
 * tables. The top limit depends on whether internal banner ads show, and the bottom limit is
 * shifted by per-border adjustments that can be toggled. Static fields record whether a sub puzzle
 * is open and which board opened it, so other code can close it. awake_puzzle_screen subscribes to
 * events and turns Update off until opened_puzzle_screen turns it on; close_puzzle_screen turns it
 * off again.
 */
using UnityEngine;

public class PuzzleScreen: MonoBehaviour
{
    private Transform m_puzzle_screen_trans;

    [SerializeField] public Transform m_sub_puzzle_parent;

    /// <summary>
    /// Speed in units per second, used by update_scrolling_position. Every touch event zeroes it,
    /// and releasing a fast swipe sets it.
    /// </summary>
    private float m_scrolling_momentum;
    private bool m_scrolling;
    [SerializeField] private PlatformSpecificValueFloat[] m_scrolling_min_y_by_platform;
    [SerializeField] private AspectSpecificValueFloat[] m_scrolling_min_y_by_aspect;
    [SerializeField] private PlatformSpecificValueVector2[] m_scrolling_max_y_by_platform;
    [SerializeField] private AspectSpecificValueVector2[] m_scrolling_max_y_by_aspect;

    [SerializeField] private GameObject menu_puzzle_non_scrolling;

    /// <summary>
    /// Index 0 applies while internal banner ads are shown and index 1 otherwise; see
    /// get_scrolling_max_y.
    /// </summary>
    private float[] m_scrolling_max_y = new float[] { 0.5f, 0.5f };
    private float m_scrolling_min_y = -2.7f;

    private float m_return_speed = 4.5f;

    /// <summary>
    /// Per-axis sum of absolute frame deltas over the current touch. It is compared against
    /// MAX_DELTA_FOR_TAP to tell a tap from a drag.
    /// </summary>
    private Vector2 m_delta_input_total_this_touch = Vector2.zero;
    private float MAX_DELTA_FOR_TAP = 60f;
    private float MAX_DELTA_Y_FOR_SCROLLING = 11f;

    /// <summary>
    /// Holds the last three touch positions. Each delta spans two frames: this frame minus the
    /// frame before last.
    /// </summary>
    private Vector2 m_position_frame_before_last = Vector2.zero;
    private Vector2 m_position_last_frame = Vector2.zero;
    private Vector2 m_position_this_frame = Vector2.zero;

    [SerializeField] private float m_scrolling_min_overscroll = 0.6f;
    [SerializeField] private float m_scrolling_max_overscroll = 0.6f;

    [SerializeField] private float[] m_scrolling_min_adjust;
    [SerializeField] private float[] m_scrolling_min_overscroll_adjust;
    [SerializeField] private bool[] m_scrolling_borders_enabled;
    [SerializeField] private GenericCallback[] m_overscroll_callbacks;

    /// <summary>
    /// Set when the puzzle screen is entered, so stale positions from before the change are ignored
    /// until a new touch begins.
    /// </summary>
    private bool m_ignore_previous_input;

    static bool s_sub_puzzle_is_open = false;
    private static PuzzleBoard s_puzzle_board_opened;
    public void awake_puzzle_screen()
    {
        validity_checks();

        // Update stays off until opened_puzzle_screen runs, so no momentum or spring-back happens
        // while the screen is hidden.
        enabled = false;

        InputManager.on_game_object_touched_event += on_touched_event;
        Menus.on_before_screen_change_event += on_before_screen_change_event;
    }

    private static void validity_checks()
    {
    }

    public void start_puzzle_screen()
    {
        set_scroll_positions();
    }

    void Awake()
    {
        State.s_puzzle_screen_script = this;
        m_puzzle_screen_trans = transform;
    }

	public static void set_puzzle_board_opened(PuzzleBoard puzzle_board)
	{
		s_puzzle_board_opened = puzzle_board;
	}

    public static void set_is_puzzle_open(bool flag)
    {
        s_sub_puzzle_is_open = flag;
    }

    public static bool get_is_sub_puzzle_open()
    {
        return s_sub_puzzle_is_open;
    }

    public static void close_sub_puzzle(bool show_popup)
    {
        if (s_puzzle_board_opened)
        {
            s_puzzle_board_opened.close_sub_puzzle(show_popup);
        }
    }

    public bool is_input_within_button_up_limit()
    {
        if (m_scrolling)
        {
            return false;
        }
        // Once a drag has started scrolling, the touch is no longer a tap, even if its totals are
        // small. Both totals are sums of absolute values, so neither is negative.
        return (m_delta_input_total_this_touch.x <= MAX_DELTA_FOR_TAP && m_delta_input_total_this_touch.y <= MAX_DELTA_FOR_TAP);
    }

    public void set_scroll_positions()
    {
        set_scrolling_min();
        set_scrolling_max();
        // The limits must be computed first, because the starting position is the top limit.
        TransformUtil.set_y_pos(m_puzzle_screen_trans, get_scrolling_max_y());
    }

    /// <summary>
    /// Only for trinkets on menu_puzzle_non_scrolling that are using lockedshine
    /// </summary>
    /// <param name="enableFlag"></param>
    private void enable_shine_components(bool enableFlag)
    {
        var locked_shine_components = menu_puzzle_non_scrolling.GetComponentsInChildren<LockedShine>();
        foreach (var component in locked_shine_components)
        {
            component.enabled = enableFlag;
        }
    }

    public void opened_puzzle_screen()
    {
        enabled = true;
        enable_shine_components(true);
    }

    public void close_puzzle_screen()
    {
        // Closes any open sub puzzle, without its popup, before hiding the screen.
        close_sub_puzzle(false);
        if (enabled)
        {
            enabled = false;
        }
        enable_shine_components(false);
    }

    void Update()
    {
        update_scrolling_position();
    }

    private void on_touched_event(GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase)
    {
        if (Menus.CurrentScreen != ScreenType.Puzzle)
        {
            return;
        }

        m_position_frame_before_last = m_position_last_frame;
        m_position_last_frame = m_position_this_frame;
        m_position_this_frame = touch_position;

        if (touch_phase == TouchPhase.Began)
        {
            // the last input might need to be ignored (when a new screen has just been opened so the screen needs to have a couple of frames pass to get the correct input delta)
            // this resets that and allows scrolling again
            m_position_frame_before_last = m_position_last_frame;
            // On a Began touch, the delta computed below drives neither scrolling nor the tap
            // total, because both of those branches skip Began.
            m_position_last_frame = m_position_this_frame;
            m_ignore_previous_input = false;
        }
        else if (m_ignore_previous_input)
        {
            return;
        }

        // OK have to do own delta because platform ones are iffy on screens.
        Vector2 input_delta = m_position_this_frame - m_position_frame_before_last;

        // Any touch event stops coasting. Momentum is set again only on release.
        m_scrolling_momentum = 0f;

        if (touch_phase != TouchPhase.Began)
        {
            // Big enough move to start applying scrolling (big enough value to not try and process small jerks on a tap event as scrolling)
            if (Mathf.Abs(input_delta.y) > MAX_DELTA_Y_FOR_SCROLLING || m_scrolling)
            {
                // Converts a pixel delta to local units, so a 50-pixel move gives 0.2. Beyond
                // either limit the factor drops tenfold to 0.0004, so the same move travels a
                // tenth as far.
                float factor = 0.004f;
                float pos_y = m_puzzle_screen_trans.localPosition.y;

                if (pos_y > get_scrolling_max_y() || pos_y < get_scrolling_min_y())
                {
                    factor = factor * 0.1f;
                }

                float added_y = m_puzzle_screen_trans.localPosition.y + input_delta.y * factor;  // magic ok
                // A hard stop at the limits widened by the overscroll margins. For example, a
                // minimum of -2.7 with an overscroll of 0.6 allows the screen down to -3.3.
                added_y = Mathf.Clamp(added_y, get_scrolling_min_y() - get_overscroll_min(), get_scrolling_max_y() + get_overscroll_max());
                TransformUtil.set_y_pos(m_puzzle_screen_trans, added_y);
                m_scrolling = true;
            }
        }

        if (touch_phase == TouchPhase.Ended)
        {
            if (Mathf.Abs(input_delta.y) > MAX_DELTA_Y_FOR_SCROLLING)
            {
                float max = 10f;// magic ok
                // Release speed is the last two-frame delta, clamped to the range -10 to 10, so a
                // 40-pixel swipe gives a momentum of 10.
                m_scrolling_momentum = Mathf.Clamp(input_delta.y * 1f, -max, max);
            }

            m_scrolling = false;

        }

        if (touch_phase == TouchPhase.Began || touch_phase == TouchPhase.Ended)
        {
            // clear out delta total when a new touch begins (so can be used for tap checks)
            m_delta_input_total_this_touch = Vector2.zero;
        }
        else
        {
            m_delta_input_total_this_touch += new Vector2(Mathf.Abs(input_delta.x), Mathf.Abs(input_delta.y));//accumualte delta by axis
            // Overscroll callbacks are checked only on moves, never on Began or Ended.
            check_overscroll_callbacks();
        }
    }

    private void update_scrolling_position()
    {
        float pos_y = m_puzzle_screen_trans.localPosition.y;

        // Momentum of 0.025 or less counts as stopped, and the spring-back branch runs instead.
        if (Mathf.Abs(m_scrolling_momentum) > 0.025f)
        {
            float slowdown_margin = 0.3f;
            // Android touch generates fewer updates so for gameplay touch can values can be transient or larger in values.
            if (Platforms.platform == Platform.Android)
            {
                slowdown_margin = 0.15f;
            }

            // Momentum decays each frame, regardless of frame time. The factor is 0.92 in the open
            // range, 0.6 within slowdown_margin of a limit and 0.15 past a limit. For example, 10
            // in the open range becomes 9.2 and then 8.46.
            if (pos_y > get_scrolling_max_y() - slowdown_margin)
            {
                if (pos_y > get_scrolling_max_y())
                {
                    m_scrolling_momentum = m_scrolling_momentum * 0.15f;
                }
                else
                {
                    m_scrolling_momentum = m_scrolling_momentum * 0.6f;
                }
            }
            else if (pos_y < get_scrolling_min_y() + slowdown_margin)
            {
                if (pos_y < get_scrolling_min_y())
                {
                    m_scrolling_momentum = m_scrolling_momentum * 0.15f;
                }
                else
                {
                    m_scrolling_momentum = m_scrolling_momentum * 0.6f;
                }
            }
            else
            {
                m_scrolling_momentum = m_scrolling_momentum * 0.92f;

            }

            TransformUtil.translate_y(m_puzzle_screen_trans, m_scrolling_momentum * Time.deltaTime);
        }
        else
        {
            if (pos_y > get_scrolling_max_y())
            {
                // Returns toward the limit at m_return_speed units per second, and Max stops it at
                // the limit instead of overshooting. For example, at 0.8 with a top limit of 0.5
                // and a 0.1 s frame, it lands on 0.5 rather than 0.35.
                TransformUtil.set_y_pos(m_puzzle_screen_trans, Mathf.Max(get_scrolling_max_y(), pos_y - m_return_speed * Time.deltaTime));
            }
            else if (pos_y < get_scrolling_min_y())
            {
                TransformUtil.set_y_pos(m_puzzle_screen_trans, Mathf.Min(get_scrolling_min_y(), pos_y + m_return_speed * Time.deltaTime));
            }
        }
    }

    public void set_scrolling_min()
    {
        // Passes -2.7 as the default value to the platform lookup.
        m_scrolling_min_y = PlatformValue.get_platform_float(m_scrolling_min_y_by_platform, m_scrolling_min_y_by_aspect, -2.7f);
    }

    public void set_scrolling_max()
    {
        Vector2 default_value = new Vector2(0.5f, 0.5f);
        Vector2 result = PlatformValue.get_platform_vector2(m_scrolling_max_y_by_platform, m_scrolling_max_y_by_aspect, default_value);

        m_scrolling_max_y[0] = result.x;
        m_scrolling_max_y[1] = result.y;
    }

    public float get_scrolling_min_y()
    {
        float return_val = m_scrolling_min_y;
        // Adjustments apply only when both arrays have the same length; otherwise the base value
        // is returned unchanged. Each enabled border adds its adjustment, so a base of -2.7 with
        // an enabled adjustment of -1.5 gives -4.2.
        if (m_scrolling_min_adjust.Length == m_scrolling_borders_enabled.Length)
        {
            for (int i = 0; i < m_scrolling_min_adjust.Length; i++)
            {
                if (m_scrolling_borders_enabled[i])
                {
                    return_val += m_scrolling_min_adjust[i];
                }
            }
        }
        return return_val;
    }

    public float get_scrolling_max_y()
    {
        // The index is chosen on each call, so switching ad display changes the top limit straight
        // away.
        return m_scrolling_max_y[(AdSystem.should_show_internal_banner_ads() ? 0 : 1)];
    }

    public float get_overscroll_min()
    {
        float return_val = m_scrolling_min_overscroll;
        if (m_scrolling_min_overscroll_adjust.Length == m_scrolling_borders_enabled.Length)
        {
            // The loop runs over the two arrays that were compared.
            for (int i = 0; i < m_scrolling_min_overscroll_adjust.Length; i++)
            {
                if (m_scrolling_borders_enabled[i])
                {
                    return_val += m_scrolling_min_overscroll_adjust[i];
                }
            }
        }
        return return_val;
    }

    public float get_overscroll_max()
    {
        return m_scrolling_max_overscroll;
    }

    public void set_scrolling_borders_enabled(int index, bool status)
    {
        // A null array or an out-of-range index is ignored.
        if (m_scrolling_borders_enabled != null && index >= 0 && index < m_scrolling_borders_enabled.Length)
        {
            m_scrolling_borders_enabled[index] = status;
        }
    }

    public void check_overscroll_callbacks()
    {
        float pos_y = m_puzzle_screen_trans.localPosition.y;

        // Walks down from the base minimum, adding each adjustment in turn. A callback fires for
        // every step whose running bound is at or below the position. For example, with a base of
        // -2.7, adjustments of -1 and -1, and a position of -3.2, the bounds -3.7 and -4.7 both
        // qualify, so callbacks 0 and 1 both fire. The enabled flags are not read here.
        float total_adjust = m_scrolling_min_y;
        if (pos_y >= total_adjust)
        {
            return;
        }

        if (m_scrolling_min_overscroll_adjust.Length != m_scrolling_borders_enabled.Length)
        {
            return;
        }
        for (int i = 0; i < m_scrolling_min_adjust.Length; i++)
        {
            total_adjust += m_scrolling_min_adjust[i];
            if (pos_y >= total_adjust)
            {
                // The callbacks array may be shorter than the adjustments; missing or null entries
                // are skipped.
                if (m_overscroll_callbacks.Length > i && m_overscroll_callbacks[i] != null)
                {
                    m_overscroll_callbacks[i].call();
                }
            }   
        }
    }

    private void on_before_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
    {
        // Entering the puzzle screen wipes the touch history and momentum and sets the ignore
        // flag. Moves carried over from the previous screen are then dropped until a new touch
        // begins.
        if (screen_after_change == ScreenType.Puzzle)
        {
            // clear out previous touch input
            m_position_frame_before_last = new Vector2(0, 0);
            m_position_last_frame = new Vector2(0, 0);
            m_position_this_frame = new Vector2(0, 0);
            m_scrolling_momentum = 0;
            m_scrolling = false;
            m_ignore_previous_input = true;
        }
    }

}
