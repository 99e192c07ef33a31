/*
 * Moves the object to m_new_position while the bound boolean is true and back to its Awake
 * position when it is false. It uses world or local coordinates, depending on m_position_type.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu( "NGUI/NData/Position Change Binding (GC)" )]
public class NguiPositionChangeBinding : NguiBooleanBinding
{
    private enum PositionType
    {
        Global,
        Local,
    }

    #region Members
    [SerializeField]
    private PositionType m_position_type = PositionType.Local;

    [SerializeField]
    private Vector3 m_new_position = Vector3.zero;
    /// <summary>
    /// Captured in Awake in the chosen coordinate space, so a false value restores the starting
    /// placement.
    /// </summary>
    private Vector3 m_default_position = Vector3.zero;
    #endregion

    #region MonoBehaviour
    //-----
    public override void Awake()
    {
        base.Awake();

        // The space is read here and again on every apply. If it is changed after Awake, the
        // stored default is used in the other space.
        if( m_position_type == PositionType.Global ) { m_default_position = transform.position; }
        else if( m_position_type == PositionType.Local ) { m_default_position = transform.localPosition; }
    }
    //-----
    protected override void ApplyNewValue( bool newValue )
    {
        // Each value sets an absolute position, so repeating the same value leaves the object
        // where it is.
        if( newValue ) {
            if( m_position_type == PositionType.Global ) { transform.position = m_new_position; }
            else if( m_position_type == PositionType.Local ) { transform.localPosition = m_new_position; }
        }
        else {
            if( m_position_type == PositionType.Global ) { transform.position = m_default_position; }
            else if( m_position_type == PositionType.Local ) { transform.localPosition = m_default_position; }
        }
    }
    #endregion
}
