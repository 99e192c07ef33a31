/*
 * Keeps the list of registered popup windows, spawns them from prefabs and drives a shared
 * background blocker from their active state. Windows register through the created event during
 * their init and unregister from OnDestroy; show, hide and destroy events all recompute the
 * blocker. A dismiss-all flag blocks new popups and show_last_popup until the final registered
 * window is destroyed. Screen-change events decide whether to reshow the most recent window or
 * dismiss everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupWindowManager : MonoBehaviour {
    // EDITOR VARIABLES
    [SerializeField] Transform m_display_location_center;
    [SerializeField] GameObject m_background_blocker;

    // PRIVATE VARIABLES
    List<PopupWindowBase> m_popup_windows_in_play = new List<PopupWindowBase>();
    bool m_dismissing_all_popups;

    // MonoBehaviour functions
    void Awake() {
        // Publishes this instance through State, which PopupWindowBase uses for all its
        // notifications.
        State.s_popup_window_manager = this;
    }

	/// <summary>
	/// Sets the blocker's colours to opaque black and subscribes to screen changes, which drive
	/// reshowing or dismissing popups.
	/// </summary>
	public void awake_popup_window_manager() {
        m_background_blocker.renderer.material.SetColor("_Color", new Vector4(0.0f, 0.0f, 0.0f, 1.0f));
        m_background_blocker.renderer.material.SetColor("_SpecColor", new Vector4(0.0f, 0.0f, 0.0f, 1.0f));
        m_background_blocker.renderer.material.SetColor("_Emission", new Vector4(0.0f, 0.0f, 0.0f, 1.0f));
        Menus.on_before_screen_change_event += on_before_screen_change_event;
	}
	public void start_popup_window_manager() {
    }

    // PUBLIC FUNCTIONS
    public PopupWindowBase show_popup_window(GameObject popup_prefab)
	{
		return show_popup_window(popup_prefab, null);
	}

	public PopupWindowBase show_popup_window(GameObject popup_prefab, params PopupWindowParam[] parameters)
	{
        // Returns null while dismiss-all is in progress, when the prefab is missing or when no
        // display location is set. Otherwise the popup is spawned at the display location,
        // parented without changing its scale, and init (which registers it) runs before show.
        if (m_dismissing_all_popups)
		{
            Debug.LogWarning("show_popup_window() is blocked by dismiss_all_popup_windows().", this);
            return null;
        }

        if (popup_prefab == null)
		{
            Debug.LogError("popup_prefab is null!", this);
            return null;
        }

        if (m_display_location_center == null)
		{
            return null;
        }

        GameObject resulting_popup_gameobject = (GameObject)Instantiate(popup_prefab, m_display_location_center.position, m_display_location_center.rotation);
        if (resulting_popup_gameobject == false)
		{
            Debug.LogError(popup_prefab.name + " instantiate failed!", this);
            return null;
        }

        UnityHelper.set_parent_preserve_scale(resulting_popup_gameobject.transform, m_display_location_center);

        PopupWindowBase popup_window_component = resulting_popup_gameobject.GetComponent<PopupWindowBase>();
        if (popup_window_component == false)
		{
            Debug.LogError(resulting_popup_gameobject.name + ": no PopupWindowBase component!", this);
            return null;
        }

        popup_window_component.init(parameters);
        popup_window_component.show();
        return popup_window_component;
    }

    void register_popup(PopupWindowBase popup) {
        if (popup == false) {
            return;
        }

        m_popup_windows_in_play.Add(popup);
    }

    void unregister_popup(PopupWindowBase popup) {
        if (popup == null) {
            return;
        }

        m_popup_windows_in_play.Remove(popup);
    }

    public void dismiss_all_popup_windows() {
        if (m_popup_windows_in_play.Count == 0) {
            return;
        }

        // Dismissal may be animated, so windows leave the list later from OnDestroy; the flag
        // stays set until on_popup_window_destroyed_event sees the list empty. Setting
        // ScreenToReturnTo to Default also makes show_last_popup return early afterwards.
        m_dismissing_all_popups = true;

        foreach (PopupWindowBase popup in m_popup_windows_in_play) {
            popup.dismiss();
        }

        IapShopManager.ScreenToReturnTo = ScreenType.Default;
    }

    // my version of the traditional onButtonUp() function
    // button up popup window manager()
    // returns true if this click was blocked by a popup window
    public bool button_up_popup_window_manager(GameObject touched_object) {
        // Windows are asked in registration order, and the first that returns true stops the loop.
        foreach (PopupWindowBase popup in m_popup_windows_in_play) {
            if (popup.button_up_popup_window(touched_object)) {
                return true;
            }
        }

        return false;
    }

    public void show_last_popup() {
        // Reshows the most recently registered window, which may be hidden; it does nothing during
        // dismiss-all, with no windows, or when ScreenToReturnTo is Default.
        if (m_dismissing_all_popups) {
            return;
        }

        if (m_popup_windows_in_play.Count <= 0) {
            return;
        }

        if (IapShopManager.ScreenToReturnTo == ScreenType.Default) {
            return;
        }

        PopupWindowBase popup_component = m_popup_windows_in_play[m_popup_windows_in_play.Count - 1];
        if (popup_component == false) {
            return;
        }

        popup_component.show();
    }

    void update_background_blocker() {
        // The blocker is active if any registered window is active, and takes the layer of the
        // first active one in list order.
        bool show_blocker = false;
        foreach(PopupWindowBase popup_window in m_popup_windows_in_play) {
            if (popup_window.gameObject.activeSelf) {
                show_blocker = true;
                m_background_blocker.layer = popup_window.gameObject.layer;
                break;
            }
        }

        if (m_background_blocker != null) {
            m_background_blocker.SetActive(show_blocker);
        }
    }

    public void on_popup_window_shown_event() {
        update_background_blocker();
    }

    public void on_popup_window_hidden_event() {
        update_background_blocker();
    }

    public void on_popup_window_destroyed_event(PopupWindowBase popup_window) {
        unregister_popup(popup_window);
        update_background_blocker();

        // Example: dismiss-all over two windows clears the flag only on the second destruction,
        // when the count reaches zero.
        if (m_dismissing_all_popups && m_popup_windows_in_play.Count == 0) {
            m_dismissing_all_popups = false;
        }
    }

    public void on_popup_window_created_event(PopupWindowBase popup_window) {
        register_popup(popup_window);
    }

    public bool is_popup_window_showing() {
        foreach (PopupWindowBase popup in m_popup_windows_in_play) {
            if (popup.gameObject.activeSelf) {
                return true;
            }
        }

        return false;
    }


    void on_before_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
        // Non-forced changes reshow the last popup only when leaving the DozerDollarShop for
        // Puzzle or Prize, or the CoinShop for Main, and otherwise leave popups alone. Forced
        // changes from either shop to Puzzle or Prize reshow it, and any other forced change
        // dismisses every popup.
        if (forced_transition == false) {
            if (screen_before_change == ScreenType.DozerDollarShop && (screen_after_change == ScreenType.Puzzle || screen_after_change == ScreenType.Prize))
            {
                show_last_popup();
            }
            if (screen_before_change == ScreenType.CoinShop && screen_after_change == ScreenType.Main)
            {
                show_last_popup();
            }
        }
        else {
            if ((screen_before_change == ScreenType.DozerDollarShop || screen_before_change == ScreenType.CoinShop) && (screen_after_change == ScreenType.Puzzle || screen_after_change == ScreenType.Prize)) {
                show_last_popup();
            }
            else {
                dismiss_all_popup_windows();
            }
        }
    }
}
