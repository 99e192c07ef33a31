/*
 * When a new boolean value is applied, calls the method named m_function_name through SendMessage
 * on a target object. It sends only for the values enabled by m_send_on_true or m_send_on_false.
 */
using System;

using UnityEngine;

[Serializable]
[AddComponentMenu( "NGUI/NData/Send Message Boolean Binding (GC)" )]
public class NguiSendMessageBooleanBinding : NguiBooleanBinding
{
    #region Members
    [SerializeField]
    private GameObject m_game_object = null;

    [SerializeField]
    private bool m_send_on_true = false;
    [SerializeField]
    private bool m_send_on_false = false;

    [SerializeField]
    private string m_function_name = string.Empty;
    #endregion

    #region MonoBehaviour
    protected override void ApplyNewValue( bool newValue )
    {
        // With no method name set, nothing is ever sent.
        if( string.IsNullOrEmpty( m_function_name ) ) {
            return;
        }

        if( newValue ) {
            if( !m_send_on_true ) { return; }
        }
        else {
            if( !m_send_on_false ) { return; }
        }

        // With no target set, the message goes to this object, and that choice stays in the field
        // for later calls.
        if( null == m_game_object ) { m_game_object = gameObject; }

        // Inactive targets receive no message, and the value is not sent again when they become
        // active.
        if( !m_game_object.activeInHierarchy ) { return; }

        m_game_object.SendMessage( m_function_name );
    }
    #endregion
}
