/*
 * Spawner bonus item whose spawned objects are coin box prefab instances, each registered with the
 * spawner script as an extra and accompanied by a coin box sound.
 */
using UnityEngine;

public class CoinBoxBonusItem : BonusItemSpawner 
{
  #region SerializeField
  [SerializeField] private GameObject m_coin_box_prefab;
  #endregion

  #region BonusItem
  public override bool activate()
  {
    // Checking the prefab before base.activate means a missing prefab refuses activation without
    // charging any Dozer Dollars.
    if (m_coin_box_prefab == null)
    {
      Debug.LogError("m_coin_box_prefab is null", this);
      return false;
    }

    return base.activate();
  }
  #endregion

  #region BonusItemSpawner
  protected override GameObject spawn_item()
  {
    if(m_coin_box_prefab == null)
    {
      Debug.LogError("m_coin_box_prefab is null", this);
      return null;
    }

    GameObject game_object = Instantiate(m_coin_box_prefab,
                                         m_spawn_point.position,
                                         m_spawn_point.rotation) as GameObject;

    State.s_spawner_script.add_extra(game_object);
    State.s_sound_script.play_sfx(Sound.SoundFX.CoinBox);
    
    return game_object;
  }
  #endregion
}
