/*
 * Bonus item that opens an animated box and spawns random prizes from the collections manager.
 * activate pays, sets m_in_progress and plays the open animation. Once that animation stops, the
 * inherited spawn loop runs, and finish_spawning plays the close animation, clears m_in_progress
 * and raises m_activation_completed. While a box is in progress, activate and can_activate both
 * refuse.
 */
using System.Collections;
using UnityEngine;

public class PrizeBoxBonusItem : BonusItemSpawner 
{
  #region Constants
  private const int DEFAULT_DD_COST = 5;
  #endregion

  /// <summary>
  /// Raised after the close animation ends, once m_in_progress has been cleared.
  /// </summary>
  public event System.Action m_activation_completed;
  #region SerializeField
  [SerializeField] private ParticleSystem m_prize_particle_system_prefab;
  [SerializeField] private string m_open_animation_name = "Intro";
  [SerializeField] private string m_close_animation_name = "Exit";
  [SerializeField] private Animation m_prize_box_animation;
  #endregion

  #region Private Members
  private bool m_in_progress = false;
  #endregion

  #region Validity
  /// <summary>
  /// With the Conditional attribute, calls to this method compile only into editor builds.
  /// </summary>
  [System.Diagnostics.Conditional("UNITY_EDITOR")]
  private void validity_checks()
  {
    if (m_prize_box_animation == null)
    {
      Debug.LogError("m_prize_box_animation not hooked up!", this);
    }

    if (m_prize_particle_system_prefab == null)
    {
      Debug.LogError("m_prize_particle_system_prefab not hooked up!", this);
    }

    if (string.IsNullOrEmpty(m_open_animation_name))
    {
      Debug.LogError("m_open_animation_name is null or empty!", this);
    }

    if (string.IsNullOrEmpty(m_close_animation_name))
    {
      Debug.LogError("m_close_animation_name is null or empty!", this);
    }
  }
  #endregion

  private void Start()
  {
    // Start runs after Awake, so the inspector cost copied in Awake is replaced by 5.
    DozerDollarCost = DEFAULT_DD_COST;
  }

  #region BonusItem
  /// <summary>
  /// Refuses while a box is open before paying, so a refused activation spends nothing.
  /// </summary>
  public override bool activate()
  {
    if(m_in_progress)
    {
      return false;
    }

    // Calls purchase directly instead of base.activate, so the spawner's own coroutine does not
    // start and spawning waits for the open animation.
    if (!purchase())
    {
      return false;
    }

    m_in_progress = true;
    StartCoroutine(open_box_coroutine());
    return true;
  }

  public override bool can_activate()
  {
    return (base.can_activate() && !m_in_progress);
  }

  public bool is_in_progress()
  {
    return m_in_progress;
  }
  #endregion

  private IEnumerator open_box_coroutine()
  {
    State.s_sound_script.play_sfx(Sound.SoundFX.PrizeBox);

    m_prize_box_animation.Play(m_open_animation_name);

    // Polls once per frame until the open clip is no longer playing.
    while (m_prize_box_animation.isPlaying)
    {
      yield return new WaitForEndOfFrame();
    }

    StartCoroutine(spawn_items_coroutine());
  }

  private IEnumerator close_box_coroutine()
  {
    m_prize_box_animation.Play(m_close_animation_name);

    while (m_prize_box_animation.isPlaying)
    {
      yield return new WaitForEndOfFrame();
    }

    m_in_progress = false;

    if (m_activation_completed != null)
    {
      // callback so the bonus item popup updates its HasEnoughDDForPrizeBox property
      // everytime.
      m_activation_completed();
    }
  }

  #region BonusItemSpawner
  protected override GameObject spawn_item()
  {
    GameObject game_object = State.s_collections_manager_script.spawn_random_prize_from_box();
    if(game_object != null)
    {
      Transform game_object_transform = game_object.transform;
      ParticleSystem particle_effect = Instantiate(m_prize_particle_system_prefab,
                                                   game_object_transform.position,
                                                   game_object_transform.rotation) as ParticleSystem;
      // The particle effect is parented to the prize so that it follows the prize as it moves.
      if(particle_effect != null)
      {
        particle_effect.transform.parent = game_object_transform;
      }
    }

    return game_object;
  }

  protected override void finish_spawning(GameObject[] items)
  {
    StartCoroutine(close_box_coroutine());
  }
  #endregion
}
