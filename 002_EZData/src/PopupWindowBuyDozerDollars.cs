/*
 * Offers a trip to the dozer dollar shop. Yes records the current screen as the shop's return
 * screen and switches to the shop. No sets a flag, so that when dismissal ends the previous popup
 * is shown again and the return screen is reset to Default.
 */
using UnityEngine;

public class PopupWindowBuyDozerDollars : PopupWindowYesNoQuestionBase
{
    private bool m_show_last_popup_on_dismiss = false;

    protected override void button_hit_yes()
    {
        hide();
        // Read before set_screen, which changes the current screen.
        IapShopManager.ScreenToReturnTo = Menus.CurrentScreen;
        Menus.set_screen(ScreenType.DozerDollarShop);
    }
    
    protected override void button_hit_no()
    {
        m_show_last_popup_on_dismiss = true;
        dismiss();
    }

    protected override void on_dismiss_end()
    {
        ResourceBar.Visibility = false;
        if (m_show_last_popup_on_dismiss)
        {
            if (State.s_popup_window_manager)
            {
                State.s_popup_window_manager.show_last_popup();
            }
            IapShopManager.ScreenToReturnTo = ScreenType.Default;
        }
    }

    protected override void on_show_end()
    {
        ResourceBar.Visibility = true;
    }

    protected override void on_hide_end()
    {
        ResourceBar.Visibility = false;
    }
}
