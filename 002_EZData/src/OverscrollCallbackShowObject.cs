/*
 * Makes the assigned object's renderer visible, skipping if the object or renderer is missing.
 */
using UnityEngine;

public class OverscrollCallbackShowObject : GenericCallback
{
    [SerializeField] private GameObject m_object;
    
    public override void call()
    {
        if( m_object && m_object.renderer )
        {
            m_object.renderer.enabled = true;
        }
    }
}
