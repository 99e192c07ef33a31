/*
 * An Extra that plays its open animation and particles the first time it collides with anything.
 * When collected, it adds a fixed number of coins to the player before the base class removes it.
 * When restored from a save, it jumps straight to the end of the open animation and counts as
 * already open.
 */
using UnityEngine;
using System.Collections;

public class CoinBox : Extra
{
  #region SerializeField
  [SerializeField] private ParticleSystem m_open_particle_system;
  [SerializeField] private string m_open_animation_name = "Open";
  [SerializeField] private int m_coins_to_add_on_collect = 10;
  #endregion

  #region PrivateMembers
  /// <summary>
  /// Guards the open effect so that later collisions do not replay it.
  /// </summary>
  private bool m_is_open = false;
  #endregion

  #region Extra
	public override void collect()
	{
		// Coins are added before base.collect unregisters and destroys the object.
		State.s_pan_player_script.add_coin_to_player(m_coins_to_add_on_collect, true);
		base.collect();
	}
	#endregion

  #region PrivateMethods
  private void play_open_animation()
  {
    Animation animation = GetComponentInChildren<Animation>();
    if (animation == null)
    {
      Debug.LogError("animation is null", this);
      return;
    }

    if (animation.GetClip(m_open_animation_name) != null)
    {
      animation.Play(m_open_animation_name);
    }

    if (m_open_particle_system != null)
    {
      m_open_particle_system.Play();
    }
  }
  #endregion

  #region Callbacks
  private void OnCollisionEnter(Collision collision_info)
  {
    if (!m_is_open)
    {
      play_open_animation();
      m_is_open = true;
    }
  }
  #endregion

  #region implemented Saving
  public override void load(string save_string)
  {
    StartCoroutine(load_coroutine(save_string));
  }

  public IEnumerator load_coroutine(string save_string)
  {
    Animation open_animation = GetComponentInChildren<Animation>();
    if (open_animation != null)
    {
      if (open_animation.GetClip(m_open_animation_name) != null)
      {
        open_animation.Play(m_open_animation_name);
        // Setting normalizedTime to 1 shows the clip's last frame at once; the frame wait then
        // delays base.load until the next frame.
        open_animation[m_open_animation_name].normalizedTime = 1f;

        yield return new WaitForEndOfFrame();
      }
    }

    m_is_open = true;
    base.load(save_string);
  }
  #endregion
}
