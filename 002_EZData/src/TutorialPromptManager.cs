/*
 * Holds old and new variants of each tutorial prompt and returns one of each pair, depending on
 * whether the case study manager says the new HUD should show. Awake stores the instance in a
 * static field that get_instance returns, so callers must run after Awake, and the last instance
 * to wake wins. validity_checks reports each unassigned reference, and its calls exist only in
 * editor builds.
 */
using UnityEngine;

public class TutorialPromptManager : MonoBehaviour
{
  #region SerializeField
  /// <summary>
  /// Every getter calls into this manager, so if it is unassigned each getter throws a
  /// NullReferenceException.
  /// </summary>
  [SerializeField] private CaseStudyManager m_case_study_manager;
  /// <summary>
  /// Each prompt comes as an _old and _new pair; the getters return the _new one when
  /// should_show_new_hud is true.
  /// </summary>
  [SerializeField] private ShakePromptBinding m_small_shake_prompt_old;
  [SerializeField] private ShakePromptBinding m_small_shake_prompt_new;
  [SerializeField] private GamePausedPromptBinding m_coin_attack_prompt_old;
  [SerializeField] private GamePausedPromptBinding m_coin_attack_prompt_new;
  [SerializeField] private CoinCountPromptBinding m_coin_count_prompt_old;
  [SerializeField] private CoinCountPromptBinding m_coin_count_prompt_new;
  [SerializeField] private GamePausedPromptBinding m_double_triple_prompt_old;
  [SerializeField] private GamePausedPromptBinding m_double_triple_prompt_new;
  [SerializeField] private GameObject m_leveling_up_prompt_old;
  [SerializeField] private GameObject m_leveling_up_prompt_new;
  [SerializeField] private GamePausedPromptBinding m_try_tapping_prompt_old;
  [SerializeField] private GamePausedPromptBinding m_try_tapping_prompt_new;
  [SerializeField] private WhyCoinLimitPromptBinding m_why_coin_limit_prompt_old;
  [SerializeField] private WhyCoinLimitPromptBinding m_why_coin_limit_prompt_new;
  #endregion

  /// <summary>
  /// Holds the last instance whose Awake ran, and stays null until then.
  /// </summary>
  private static TutorialPromptManager s_instance = null;
  public static TutorialPromptManager get_instance()
  {
    return s_instance;
  }

  #region Validity
  /// <summary>
  /// Calls to this method are removed outside the editor by the Conditional attribute.
  /// </summary>
  [System.Diagnostics.Conditional("UNITY_EDITOR")]
  private void validity_checks()
  {
    // Each null field logs its own error and the checks continue, so one run lists every missing
    // reference.
    if (m_small_shake_prompt_old == null)
    {
      Debug.LogError("m_small_shake_prompt_old not hooked up.", this);
    }

    if (m_small_shake_prompt_new == null)
    {
      Debug.LogError("m_small_shake_prompt_new not hooked up.", this);
    }

    if (m_coin_attack_prompt_old == null)
    {
      Debug.LogError("m_coin_attack_prompt_old not hooked up.", this);
    }

    if (m_coin_attack_prompt_new == null)
    {
      Debug.LogError("m_coin_attack_prompt_new not hooked up.", this);
    }

    if (m_coin_count_prompt_old == null)
    {
      Debug.LogError("m_coin_count_prompt_old not hooked up.", this);
    }

    if (m_coin_count_prompt_new == null)
    {
      Debug.LogError("m_coin_count_prompt_new not hooked up.", this);
    }

    if (m_double_triple_prompt_old == null)
    {
      Debug.LogError("m_double_triple_prompt_old not hooked up.", this);
    }

    if (m_double_triple_prompt_new == null)
    {
      Debug.LogError("m_double_triple_prompt_new not hooked up.", this);
    }

    if (m_leveling_up_prompt_old == null)
    {
      Debug.LogError("m_leveling_up_prompt_old not hooked up.", this);
    }

    if (m_leveling_up_prompt_new == null)
    {
      Debug.LogError("m_leveling_up_prompt_new not hooked up.", this);
    }

    if (m_try_tapping_prompt_old == null)
    {
      Debug.LogError("m_try_tapping_prompt_old not hooked up.", this);
    }

    if (m_try_tapping_prompt_new == null)
    {
      Debug.LogError("m_try_tapping_prompt_new not hooked up.", this);
    }

    if (m_why_coin_limit_prompt_old == null)
    {
      Debug.LogError("m_why_coin_limit_prompt_old not hooked up.", this);
    }

    if (m_why_coin_limit_prompt_new == null)
    {
      Debug.LogError("m_why_coin_limit_prompt_new not hooked up.", this);
    }

    if (m_case_study_manager == null)
    {
      Debug.LogError("m_case_study_manager not hooked up.", this);
    }
  }
  #endregion

  #region MonoBehavior
  private void Awake()
  {
    s_instance = this;
  }
  #endregion

  public ShakePromptBinding get_small_shake_prompt()
  {
    // should_show_new_hud is asked on every call, so the choice follows the manager's current
    // answer rather than being fixed at startup.
    return m_case_study_manager.should_show_new_hud() ? m_small_shake_prompt_new : m_small_shake_prompt_old;
  }

  public GamePausedPromptBinding get_coin_attack_prompt()
  {
    return m_case_study_manager.should_show_new_hud() ? m_coin_attack_prompt_new : m_coin_attack_prompt_old;
  }

  public CoinCountPromptBinding get_coin_count_prompt()
  {
    return m_case_study_manager.should_show_new_hud() ? m_coin_count_prompt_new : m_coin_count_prompt_old;
  }

  public GamePausedPromptBinding get_double_triple_prompt()
  {
    return m_case_study_manager.should_show_new_hud() ? m_double_triple_prompt_new : m_double_triple_prompt_old; 
  }

  /// <summary>
  /// The leveling-up prompt is stored as a plain GameObject, unlike the binding types of the other
  /// prompts.
  /// </summary>
  public GameObject get_leveling_up_prompt()
  {
    return m_case_study_manager.should_show_new_hud() ? m_leveling_up_prompt_new : m_leveling_up_prompt_old;
  }

  public GamePausedPromptBinding get_try_tapping_prompt()
  {
    return m_case_study_manager.should_show_new_hud() ? m_try_tapping_prompt_new : m_try_tapping_prompt_old;
  }

  public WhyCoinLimitPromptBinding get_why_coin_limit_prompt()
  {
    return m_case_study_manager.should_show_new_hud() ? m_why_coin_limit_prompt_new : m_why_coin_limit_prompt_old;
  }
}
