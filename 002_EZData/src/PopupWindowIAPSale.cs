/*
 * Sale prompt whose static IsActive is true from show start until hide or dismiss ends. Yes
 * dismisses and opens the coin shop, and no just dismisses.
 */
using UnityEngine;

public class PopupWindowIAPSale : PopupWindowYesNoQuestionBase
{
    public static bool IsActive { get; private set; }

    protected override void button_hit_yes()
    {
        dismiss();
        Menus.set_screen(ScreenType.CoinShop);
    }

    protected override void button_hit_no()
    {
        dismiss();
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        IsActive = true;
    }

    protected override void on_dismiss_end()
    {
        base.on_dismiss_end();
        IsActive = false;
        // Runs on every dismissal, whether yes or no closed the window.
        State.s_menus_script.show_social_screen_on_has_gifts();
    }

    protected override void on_hide_end()
    {
        base.on_hide_end();
        IsActive = false;
    }
}
