/*
 * Tracks how many times one puzzle piece has been collected on a board and reports the rewards for
 * that piece. The count is stored in PlayerPrefs under a key built from the board id and the piece
 * id. load_puzzle must run before save_puzzle, because saving refuses to write until a load has
 * set the loaded flag, and saving never lowers the stored count. Collecting raises the count at
 * once, then after a delay flashes the piece's renderer and hides it. Button_Up maps a touched
 * object back to this piece when that object is the piece's button or one of the button's direct
 * children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class PuzzlePiece : MonoBehaviour
{
    [SerializeField] int m_puzzle_id;
    [SerializeField] string m_display_name = string.Empty;
    [SerializeField] bool m_is_heavy_piece;
    [SerializeField] bool m_is_ride_piece;

    [SerializeField] GameObject m_my_button;

    [SerializeField] GameObject m_my_prefab;
    [SerializeField] int m_reward_coins;
    [SerializeField] int m_reward_xp;
    [SerializeField] int m_reward_dozer_dollars;
    [SerializeField] int m_bonus_dozer_dollars_first_time_collected;

	[SerializeField] GameObject m_question_mark;

    /// <summary>
    /// Times collected. load_puzzle fills it from PlayerPrefs, increment_collected raises it, and
    /// it is clamped to zero whenever it is found negative.
    /// </summary>
    int m_collected;
    /// <summary>
    /// Only load_puzzle sets this flag. save_puzzle will not write while it is false, so a count
    /// that was never read is not stored.
    /// </summary>
    bool m_loaded_puzzle_pieces;

    public int get_puzzle_id()
    {
        return m_puzzle_id;
    }

    public string get_display_name()
    {
        return m_display_name;
    }

    public bool get_is_heavy_piece()
    {
        return m_is_heavy_piece;
    }

    public bool get_is_ride_piece()
    {
        return m_is_ride_piece;
    }

    public int get_reward_coins()
    {
        return m_reward_coins;
    }

    public int get_reward_xp()
    {
        return m_reward_xp;
    }

    public int get_reward_dozer_dollars()
    {
        int total_dozer_dollars = m_reward_dozer_dollars;
        // The first-time bonus applies only while the count is still zero. For example, a reward
        // of 5 with a bonus of 20 gives 25 before the first collect and 5 after it.
        if (get_total_collected() == 0)
        {
            total_dozer_dollars += m_bonus_dozer_dollars_first_time_collected;
        }

        return total_dozer_dollars;
    }

    public void setPuzzle_overlays(int num_collected)
    {
        GlowPulse guide_pulse = GetComponent<GlowPulse>();
        LockedShine locked_shine = GetComponent<LockedShine>();
		if (!m_question_mark)
		{
			Debug.LogWarning(gameObject + " is missing m_question_mark", this);
			return;
		}
        // The piece counts as revealed once its collected count reaches num_collected, and only
        // then is the question mark hidden. Both branches switch off the glow and shine
        // components.
        if (m_collected >= num_collected)
        {
            if (locked_shine) locked_shine.enabled = false;
            if (guide_pulse) guide_pulse.enabled = false;
			m_question_mark.SetActive(false);
        }
        else
        {
            if (guide_pulse) guide_pulse.enabled = false;
            if (locked_shine) locked_shine.enabled = false;
        }
    }

    /// <summary>
    /// Saves the collected count, unless it is lower than the count already saved.
    /// </summary>
    public void save_puzzle(int board_id)
    {
        if (!m_loaded_puzzle_pieces)
        {
            Debug.LogError("PuzzlePiece[" + m_display_name + "]: attempting to save unloaded data", this);
            return;
        }

        if (m_collected < 0)
        {
            Debug.LogError("Puzzle[" + board_id + "][" + m_puzzle_id + "] (" + gameObject.name + ") ---> m_collected = " + m_collected, this);
            m_collected = 0;
        }

        // The key has the form Puzzle_<board>_<piece>, so board 3 and piece 12 give Puzzle_3_12.
        // load_puzzle reads the same key.
        int pref = PlayerPrefs.GetInt("Puzzle_" + board_id + "_" + m_puzzle_id, 0);
        if (pref < 0)
        {
            Debug.LogError("Puzzle[" + board_id + "][" + m_puzzle_id + "] (" + gameObject.name + ") ---> PlayerPref = " + pref, this);
            pref = 0;
        }

        // Keeps stored progress from going down: a count of 2 is not written over a stored 4.
        if (m_collected < pref)
        {
            Debug.LogError("Puzzle[" + board_id + "][" + m_puzzle_id + "] (" + gameObject.name + "): tried to save progress lower then the PlayerPref", this);
            return;
        }

        PlayerPrefs.SetInt("Puzzle_" + board_id + "_" + m_puzzle_id, m_collected);
    }

    public int load_puzzle(int board_id)
    {
        if (board_id < 0)
        {
            Debug.LogError("Puzzle[" + m_puzzle_id + "] (" + gameObject.name + ") ---> board_id = " + board_id, this);
            // A negative board id is read as board 0.
            board_id = 0;
        }

        m_collected = PlayerPrefs.GetInt("Puzzle_" + board_id + "_" + m_puzzle_id, 0);
        if (m_collected < 0)
        {
            Debug.LogError("Puzzle[" + board_id + "][" + m_puzzle_id + "] (" + gameObject.name + ") ---> m_collected = " + m_collected, this);
            m_collected = 0;
        }

        if (m_collected > 0)
        {
            // A piece that is already collected starts hidden. This line expects a Renderer on the
            // same object.
            GetComponent<Renderer>().enabled = false;
        }

        m_loaded_puzzle_pieces = true;

        return m_collected;
    }

    public void increment_collected()
    {
        StartCoroutine(increment_collected_coroutine());
    }

    private IEnumerator increment_collected_coroutine()
    {
        // The count rises before the wait, so get_total_collected and get_reward_dozer_dollars see
        // the new value during the 2.7 s before the flashing starts.
        m_collected++;
        yield return new WaitForSeconds(2.7f);
        collected_prize_effect_flashing();
    }

    public GameObject get_prefab()
    {
        return m_my_prefab;
    }

    public int get_total_collected()
    {
        return m_collected;
    }

    public void collected_prize_effect_flashing()
    {
        StartCoroutine(collected_prize_effect_flashing_coroutine());
    }

    private IEnumerator collected_prize_effect_flashing_coroutine()
    {
        // Flash off and on a few times, then disable this mesh renderer.
        GetComponent<Renderer>().material.SetColor("_Color", Color.white);
        // Runs 28 passes of 0.1 s each. Even i shows the renderer and odd i hides it, giving 14
        // on/off flashes over about 2.8 s.
        for (int i = 0; i < 2 * 14; i++)
        {
            //flash off and on
            if ((i % 2) != 0)
            {
                GetComponent<Renderer>().enabled = false;
            }
            else
            {
                GetComponent<Renderer>().enabled = true;
            }
            yield return new WaitForSeconds(0.1f);
        }

        //Turn it off, it's collected
        GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Specific to btns that fire onc Button_Up.
    /// </summary>
    public PuzzlePiece Button_Up(GameObject touched_object, int puzzle_board)
    {
        if (touched_object == m_my_button)
        {
            return this;
        }

        // Only direct children of the button are checked, not deeper descendants.
        foreach (Transform child in m_my_button.transform)
        {
            if (touched_object == child.gameObject)
            {
                return this;
            }
        }

        return null;
    }
}
