/*
 * Popup closed by a single collider: touching it dismisses the window and the touch is reported as
 * handled, while any other object returns false.
 */
using UnityEngine;

public class PopupWindowWithDismissButton : PopupWindowBase
{
    [SerializeField]
    private GameObject m_dismiss_window_collider;

    protected override void validity_checks ()
    {
    }

    public override bool button_up_popup_window(GameObject touched_object)
    {
        if (touched_object == m_dismiss_window_collider)
        {
            button_hit_ok();
            return true;
        }
        return false;
    }
    
    private void button_hit_ok()
    {
        dismiss();
    }
}
