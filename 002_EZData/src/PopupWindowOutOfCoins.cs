/*
 * Out-of-coins popup with close, free and buy buttons. init stores the offer wall manager in a
 * static field and subscribes to the regen timer and coin update events. While subscribed, each
 * timer string is shown in the popup and any positive coin amount dismisses it. Dismissal ends the
 * subscriptions, and IsActive tracks whether the popup is up.
 */
using UnityEngine;

public class PopupWindowOutOfCoins : PopupWindowBase
{
    [SerializeField]
    private GameObject m_close_button;
    [SerializeField]
    private GameObject m_free_button;
    [SerializeField]
    private GameObject m_buy_button;

    /// <summary>
    /// Prepended to each regen timer string, so a tick of "4:59" displays as "00: 4:59".
    /// </summary>
    private static readonly string DISPLAY_TIMER_PREFIX = "00: ";

    public static bool IsActive { get; private set; }

    private static OfferWallManager s_offerwall_manager;
    
    public void init(OfferWallManager offerwall_manager)
    {
        // Static so that the static free_button_hit can reach it, which means init must run before
        // the free button is pressed.
        s_offerwall_manager = offerwall_manager;
        sGame.regen_timer_update_event += on_regen_timer_text_update;
        Pan_Player.s_on_coin_updated_event += on_gold_coin_amount_update;
    }

    protected override void on_show_start()
    {
        IsActive = true;
    }

    protected override void on_dismiss_end()
    {
        IsActive = false;
        sGame.regen_timer_update_event -= on_regen_timer_text_update;
        // Only the dismiss path unsubscribes; on_hide_end leaves both handlers attached.
        Pan_Player.s_on_coin_updated_event -= on_gold_coin_amount_update;
    }
    
    protected override void on_hide_end()
    {
        IsActive = false;
    }

    public override bool button_up_popup_window(GameObject touched_object)
    {
        if (touched_object == m_close_button)
        {
            close_button_hit();
            return true;
        }
        
        if (touched_object == m_free_button)
        {
            free_button_hit();
            return true;
        }
        
        if (touched_object == m_buy_button)
        {
            buy_button_hit();
            return true;
        }
        
        return false;
    }

    protected override void validity_checks ()
    {
    }

    private void close_button_hit()
    {
        dismiss();
    }
    
    private void buy_button_hit()
    {
        // The hide runs with m_animate_out false, which is then set to true rather than restored
        // to its earlier value.
        m_animate_out = false;
        hide();
        Menus.set_screen(ScreenType.CoinShop);
        m_animate_out = true;
    }
    
    private static void free_button_hit()
    {
        s_offerwall_manager.show_offerwall();
    }

    private void on_regen_timer_text_update(string text)
    {
        set_display_text(DISPLAY_TIMER_PREFIX + text);
    }
    
    private void on_gold_coin_amount_update(int new_amount)
    {
        // Zero or a negative amount keeps the popup up.
        if (new_amount > 0)
        {
            dismiss();
        }
    }
}
