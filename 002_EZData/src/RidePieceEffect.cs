/*
 * On its first collision, plays two landing sounds, shakes the view, vibrates, and applies a
 * one-shot explosion to rigidbodies within a small radius. Bodies tagged Trinket or Puzzle are
 * pushed toward the target given to set_explosion_target and set to mass 1 and drag 2. Other
 * bodies are pushed away from the piece with an upward bias. Each body hit also gets a random
 * torque, and small sideways impulses are pushed outward. One second later the object's layer is
 * reset, a floor explosion object is destroyed, and the component removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RidePieceEffect : MonoBehaviour
{
    [SerializeField] 
    private const float EXPLOSION_RADIUS = 0.4f;
    
    [SerializeField] 
    private const float EXPLOSION_FORCE = 2f;

    [SerializeField]    
    private const float EXPLOSION_FORCE_ON_PRIZE_OR_PUZZLE = 10f;

    [SerializeField] 
    private const float EXPLOSION_DIRECTION_VERTICAL_MODIFIER = 1.6f;

    [SerializeField] 
    private const float MAXIMUM_LATERAL_IMPULSE = 0.5f;

    [SerializeField] 
    private const float RANDOM_TORQUE_MAGNITUDE = 80;

    private const float POST_EXPLOSION_CLEAN_UP_DELAY = 1f;

    private const float SOUND_EFFECT_DELAY_SECONDS = 0.25f;

    private const int SHAKE_LEVEL = 1;

    private const int NORMAL_COLLISION_LAYER = 2;

    private Transform m_explosion_target;

    Hashtable m_hash_table = new Hashtable();

    GameObject m_game_object;

    /// <summary>
    /// A latch, so only the first collision has any effect.
    /// </summary>
    bool m_exploded = false;

    private void Awake()
    {
        m_game_object = this.gameObject;
    }

    public void set_explosion_target(Transform explosion_target)
    {
        m_explosion_target = explosion_target;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(m_exploded)
            return;

        m_exploded = true;

        State.s_sound_script.play_sfx(Sound.SoundFX.GiantCoinLanding, 0f);
        State.s_sound_script.play_sfx(Sound.SoundFX.ManyCoinsClanging, SOUND_EFFECT_DELAY_SECONDS);

        apply_effect();

        State.s_spawner_script.do_shake_effect(SHAKE_LEVEL);

        Utility.vibrate();

        return;
    }

    private void apply_effect()
    {
        Vector3 position_of_explosion = transform.position;
        Collider[] colliders = Physics.OverlapSphere(position_of_explosion, EXPLOSION_RADIUS);
        Vector3 impulse = Vector3.zero;
        Vector3 direction_from_target = Vector3.zero;

        foreach(Collider hit_collider in colliders)
        {
            if(hit_collider == null)
                continue;

            GameObject hit_game_object = hit_collider.gameObject;

            if(hit_game_object == m_game_object)
                continue;

            Rigidbody hit_rigid_body = hit_collider.rigidbody;

            if(hit_rigid_body == null)
                continue;

            // The set of instance ids stops one object from being pushed twice when several of its
            // colliders fall inside the sphere.
            if(m_hash_table.ContainsKey(hit_game_object.GetInstanceID()))
                continue;

            m_hash_table.Add(hit_game_object.GetInstanceID(), 0);

            if(hit_collider.tag == "Trinket" || hit_collider.tag == "Puzzle")
            {
                // set_explosion_target must have been called before the collision whenever a
                // Trinket or Puzzle is in range.
                direction_from_target = m_explosion_target.position - hit_collider.transform.position;
                direction_from_target.Normalize();
                direction_from_target *= EXPLOSION_FORCE_ON_PRIZE_OR_PUZZLE;
                hit_rigid_body.mass = 1f;
                hit_rigid_body.drag = 2f;
            }
            else
            {
                impulse = hit_collider.transform.position - transform.position;
                // Adds 1.6 upward before normalizing, so even a body level with the piece is
                // thrown upward. For example, an offset of (0.3,0,0) becomes (0.3,1.6,0), which is
                // normalized and then scaled by 2.
                impulse.y += EXPLOSION_DIRECTION_VERTICAL_MODIFIER;
                direction_from_target = impulse.normalized * EXPLOSION_FORCE;
            }

            hit_rigid_body.AddTorque(Random.Range(-RANDOM_TORQUE_MAGNITUDE, RANDOM_TORQUE_MAGNITUDE), Random.Range(-RANDOM_TORQUE_MAGNITUDE, RANDOM_TORQUE_MAGNITUDE), Random.Range(-RANDOM_TORQUE_MAGNITUDE, RANDOM_TORQUE_MAGNITUDE) );
            adjust_impulse(ref direction_from_target);
            hit_rigid_body.AddForce(direction_from_target, ForceMode.Impulse);
        }

        StartCoroutine(wait_and_clean_up_coroutine());
    }

    private void adjust_impulse(ref Vector3 impulse)
    {
        // Nonzero x or z components between -0.5 and 0.5 are pushed outward by 0.5, so 0.2 becomes
        // 0.7 and -0.1 becomes -0.6. Exact zeros and larger magnitudes are left unchanged.
        if (impulse.x < MAXIMUM_LATERAL_IMPULSE && impulse.x > 0)
            impulse.x += MAXIMUM_LATERAL_IMPULSE;
        if (impulse.x > -MAXIMUM_LATERAL_IMPULSE && impulse.x < 0)
            impulse.x -= MAXIMUM_LATERAL_IMPULSE;
        if (impulse.z < MAXIMUM_LATERAL_IMPULSE && impulse.z > 0)
            impulse.z += MAXIMUM_LATERAL_IMPULSE;
        if (impulse.z > -MAXIMUM_LATERAL_IMPULSE && impulse.z < 0)
            impulse.z -= MAXIMUM_LATERAL_IMPULSE;
    }

    private IEnumerator wait_and_clean_up_coroutine()
    {
        yield return new WaitForSeconds(POST_EXPLOSION_CLEAN_UP_DELAY);

        m_game_object.layer = NORMAL_COLLISION_LAYER;
        
        Destroy(GameObject.Find("MBP_Floor_Explosion"));
        
        m_hash_table.Clear();
        // Removes only this component; the game object stays.
        Destroy(this);
    }
}
