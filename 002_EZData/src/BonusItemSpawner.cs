/*
 * Bonus item that, once paid for, spawns a configured number of objects at a spawn point over
 * time. activate charges through the base class and starts spawn_items_coroutine. For each object,
 * that coroutine asks the subclass hook spawn_item for it, places and pushes it, optionally scales
 * it, then waits m_spawn_interval before the next. After the last one, finish_spawning receives
 * the array so subclasses can react.
 */
using System.Collections;
using UnityEngine;

public class BonusItemSpawner : BonusItem
{
  #region SerializeField
  [SerializeField] protected Transform m_spawn_point;
  [SerializeField] private int m_num_items_to_spawn = 1;
  [SerializeField] private Vector3 m_spawn_force = Vector3.zero;
  [SerializeField] private float m_initial_scale_factor = 1f;
  [SerializeField] private float m_final_scale_factor = 1f;
  [SerializeField] private float m_scale_duration = 1f;
  [SerializeField] private float m_spawn_interval = .15f;
  [SerializeField] private float m_spawn_force_multiplier = 1f;
  #endregion

  #region BonusItem
  public override bool activate()
  {
    // Base activate performs the purchase; a false result means the player lacked the Dozer
    // Dollars and nothing was charged.
    if (!base.activate())
    {
      return false;
    }

    if (m_spawn_point == null)
    {
      Debug.LogError("m_spawn_point is null", this);
      return false;
    }

    StartCoroutine(spawn_items_coroutine());
    return true;
  }
  #endregion

  #region Virtual Methods
  /// <summary>
  /// The default returns null, which ends spawn_items_coroutine at the first item without calling
  /// finish_spawning, so subclasses override it.
  /// </summary>
  protected virtual GameObject spawn_item()
  {
    return null;
  }

  protected virtual void finish_spawning(GameObject[] items)
  {
    return;
  }
  #endregion

  protected IEnumerator spawn_items_coroutine()
  {
    // A zero or negative count logs an error and ends without calling finish_spawning.
    if (m_num_items_to_spawn <= 0)
    {
      Debug.LogError("m_num_items_to_spawn is <= 0", this);
      yield break;
    }

    GameObject[] items = new GameObject[m_num_items_to_spawn];

    // Using exponential force multiplier here so that prizes atleast split off in random directions!
    float force_multiplier = 1f;

    for (int i = 0; i < m_num_items_to_spawn; i++)
    {
      GameObject item = spawn_item();
      // An item without a rigidbody also stops the loop, and finish_spawning is not called.
      if ((item == null) || (item.rigidbody == null))
      {
        // prize box handles the activation_completed action in the finish_spawning method, rather than here!
        yield break;
      }

      item.transform.position = m_spawn_point.position;
      item.rigidbody.AddForce(m_spawn_force * force_multiplier);
      
      // Scaling runs in its own coroutine only when the two factors differ and the duration is
      // positive, so it overlaps the next spawns.
      if (m_final_scale_factor != m_initial_scale_factor && m_scale_duration > 0f)
      {
        StartCoroutine(scale_item_coroutine(item));
      }

      // The force grows geometrically: with a multiplier of 2, the items get 1x, 2x and 4x the
      // base m_spawn_force.
      force_multiplier *= m_spawn_force_multiplier;
      items[i] = item;

      yield return new WaitForSeconds(m_spawn_interval);
    }

    finish_spawning (items);

  }

  private IEnumerator scale_item_coroutine(GameObject item)
  {
    if (item == null)
    {
      Debug.LogError("item is null", this);
    }

    if (m_scale_duration <= 0f)
    {
      Debug.LogError("m_scale_duration is out of range", this);
    }

    float timer = 0f;
    Transform item_transform = item.transform;
    // Both scales are relative to the item's current scale, so a localScale of 2 with factors 0.5
    // and 1 grows from 1 to 2.
    Vector3 initial_scale = item_transform.localScale * m_initial_scale_factor;
    Vector3 final_scale = item_transform.localScale * m_final_scale_factor;

    while (timer < m_scale_duration)
    {
      // Interpolates linearly by the elapsed fraction of m_scale_duration; the assignment after
      // the loop snaps the item to the exact final scale.
      item_transform.localScale = initial_scale + ((final_scale - initial_scale) * (timer / m_scale_duration));
      timer += Time.deltaTime;
      yield return new WaitForEndOfFrame();
    }
    item_transform.localScale = final_scale;
  }
}
