/*
 * Decides whether the resource bar is visible and exposes the result through a static EZData bool
 * property. Before each screen change it recomputes visibility for the destination screen, and
 * when dozer dollars unlock it recomputes for the current screen. The bar shows on the
 * dozer-dollar shop unless the new IAP screen is in use. Once the dozer-dollars feature is
 * unlocked, it also shows on the welcome screen, and on the coin shop under the same IAP
 * condition.
 */
using UnityEngine;

public class ResourceBar : MonoBehaviour
{
    public static bool Visibility
    {
        get
        {
            return VisibilityProperty.GetValue();
        }
        set
        {
            VisibilityProperty.SetValue(value);
        }
    }

    private static readonly EZData.Property<bool>   _privateVisibilityProperty = new EZData.Property<bool>();
    public static EZData.Property<bool>             VisibilityProperty { get { return _privateVisibilityProperty; } }

    private void Awake()
    {
        Menus.on_before_screen_change_event += on_before_screen_change_event;
        CollectionsManager.on_dozer_dollars_unlocked_event += on_dozer_dollars_unlocked;
    }

    private void on_before_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
    {
        set_resource_bar_visibility_for_screen(screen_after_change);
    }

    private void on_dozer_dollars_unlocked()
    {
        set_resource_bar_visibility_for_screen(Menus.CurrentScreen);
    }

    private void set_resource_bar_visibility_for_screen(ScreenType screen)
    {
        Visibility = should_show_resource_bar(screen);
    }

    private static bool should_show_resource_bar(ScreenType screen)
    {
        // While the feature is locked, the dozer-dollar shop is the only screen that can show the
        // bar.
        if (!State.DozerDollarsFeatureLocked)
        {
            if (screen == ScreenType.Welcome)
            {
                return true;
            }

            if (screen == ScreenType.CoinShop && !State.s_case_study_manager_script.should_show_new_iap_screen())
            {
                return true;
            }
        }

        if (screen == ScreenType.DozerDollarShop && !State.s_case_study_manager_script.should_show_new_iap_screen())
        {
            return true;
        }

        return false;
    }
}
