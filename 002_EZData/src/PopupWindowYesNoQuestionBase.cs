/*
 * Base for yes/no popups. button_up_popup_window routes touches on the yes and no colliders to the
 * virtual button_hit_yes and button_hit_no, returning true when one matched. Subclasses override
 * those two and may extend routing by calling this method first, while the defaults only log a
 * warning.
 */
using UnityEngine;

public class PopupWindowYesNoQuestionBase : PopupWindowBase {

    [SerializeField]
    private GameObject m_yes_button_collider;
    [SerializeField]
    private GameObject m_no_button_collider;

    protected override void validity_checks ()
    {
    }

    public override bool button_up_popup_window(GameObject touched_object)
    {
        if (touched_object == m_yes_button_collider)
        {
            button_hit_yes();
            return true;
        }
        
        if (touched_object == m_no_button_collider)
        {
            button_hit_no();
            return true;
        }
        
        return false;
    }

    protected virtual void button_hit_yes()
    {
        Debug.LogWarning("button_hit_yes() should be overridden", this);
    }
    
    protected virtual void button_hit_no()
    {
        Debug.LogWarning("button_hit_no() should be overridden", this);
    }
}
