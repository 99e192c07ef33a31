/*
 * Routes hardware Escape (Android back) and Menu key releases to whichever popup is open, falling
 * back to the main menus script when none is. Each handler checks the social screen first, then
 * the three bonus-item dialogs in a fixed order, and passes the key to the first visible one only.
 * The back key also notifies ChartBoostAndroid before any of these checks.
 */
using UnityEngine;

public class HardwareButtonInputManager : MonoBehaviour 
{	
	[SerializeField] private SocialScreen m_social_screen = null;
	[SerializeField] private BonusItemsPopup m_bonus_items_popup = null;
	[SerializeField] private BonusItemConfirmationDialog m_bonus_item_confirmation_dialog = null;
	[SerializeField] private BonusItemNotEnoughDDDialog m_bonus_item_not_enough_dd_dialog = null;
	
	/// <summary>
	/// Only one key is handled per frame: if Escape and Menu are released together, the early
	/// return means only Escape is handled.
	/// </summary>
	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			on_hardware_back_button_up();
			return;
		}
		if(Input.GetKeyUp(KeyCode.Menu))
		{
			on_hardware_menu_button_up();
			return;
		}
	}

	/// <summary>
	/// ChartBoostAndroid.onBackPressed runs on every back press, even when a popup then consumes
	/// it.
	/// </summary>
	private void on_hardware_back_button_up()
	{
		ChartBoostAndroid.onBackPressed();
		
		if (m_social_screen.SocialScreenVisible)
		{
			m_social_screen.hardware_back_button_up();
			return;
		}
		
		// The bonus popup is checked before its confirmation and not-enough dialogs, so if several
		// report Visible only the popup gets the key.
		if (m_bonus_items_popup.Visible)
		{
			m_bonus_items_popup.hardware_back_button_up();
			return;
		}
		else if (m_bonus_item_confirmation_dialog.Visible)
		{
			m_bonus_item_confirmation_dialog.hardware_back_button_up();
			return;
		}
		else if (m_bonus_item_not_enough_dd_dialog.Visible)
		{
			m_bonus_item_not_enough_dd_dialog.hardware_back_button_up();
			return;
		}

		State.s_menus_script.hardware_back_button();
	}
	
	private void on_hardware_menu_button_up()
	{
		if (m_social_screen.SocialScreenVisible)
		{
			m_social_screen.hardware_menu_button_up();
			return;
		}
		
		if (m_bonus_items_popup.Visible)
		{
			m_bonus_items_popup.hardware_menu_button_up();
			return;
		}
		else if (m_bonus_item_confirmation_dialog.Visible)
		{
			m_bonus_item_confirmation_dialog.hardware_menu_button_up();
			return;
		}
		else if (m_bonus_item_not_enough_dd_dialog.Visible)
		{
			m_bonus_item_not_enough_dd_dialog.hardware_menu_button_up();
			return;
		}
		
		State.s_menus_script.hardware_menu_button();
	}
}
