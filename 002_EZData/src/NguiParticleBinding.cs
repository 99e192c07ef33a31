/*
 * Plays every ParticleSystem on this object when the bound boolean is true and stops them when it
 * is false. The systems are collected once in Awake, so systems added later are not controlled.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu( "NGUI/NData/Particle Binding (GC)" )]
public class NguiParticleBinding : NguiBooleanBinding
{
    #region Members
    
    //----------
    private ParticleSystem[] m_particle_systems = null;

    #endregion

    #region MonoBehaviour
    //-----
    public override void Awake()
    {
        base.Awake();
        m_particle_systems = GetComponents<ParticleSystem>();
    }
    //-----
    protected override void ApplyNewValue( bool newValue )
    {
        // This only happens if ApplyNewValue runs before Awake has filled the array.
        if( null == m_particle_systems ) {
            Debug.LogWarning( "m_particle_systems is null", this );
            return;
        }

        // An object with no particle systems gives an empty array, so nothing happens.
        for( int i = 0; i < m_particle_systems.Length; ++i ) {
            if( newValue ) { m_particle_systems[i].Play(); }
            else { m_particle_systems[i].Stop(); }
        }
    }
    #endregion
}
