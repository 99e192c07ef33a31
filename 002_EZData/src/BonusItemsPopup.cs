/*
 * Popup offering the prize box and coin box bonus items. show_popup makes the popup and the
 * resource bar visible and stores in HasEnoughDDForPrizeBox whether the prize box can be
 * activated. That flag is refreshed whenever the prize box raises m_activation_completed. The
 * prize box button either activates, plays a refusal sound while a box is still running, or hands
 * off to the not-enough-dollars dialog. The coin box button always hands off to the confirmation
 * dialog with the coin box cost.
 */
using UnityEngine;
using EZData;

/// <summary>
/// NOTES: Pop up window for bonus items purchasable with Dozer Dollars, that can alter gameplay.
/// </summary>
public class BonusItemsPopup : MonoBehaviour
{
  #region SerializeField
  [SerializeField] public BonusItemConfirmationDialog m_bonus_item_confirmation_dialog;
  [SerializeField] private BonusItemNotEnoughDDDialog m_bonus_item_not_enough_dd_dialog;
  [SerializeField] private PrizeBoxBonusItem m_prize_box_bonus_item;
  [SerializeField] private BonusItem m_bonus_item;
  [SerializeField] private CoinBoxBonusItem m_coin_box_bonus_item;
  #endregion

  #region Data-bound properties
  private readonly Property<bool> _privateVisibleProperty = new Property<bool>();
  private readonly Property<bool> _privateHasEnoughDDForPrizeBoxProperty = new Property<bool>();
  #endregion

  #region Data-bound property accessors
  public Property<bool> VisibleProperty
  {
    get
    {
      return _privateVisibleProperty;
    }
  }
  public Property<bool> HasEnoughDDForPrizeBoxProperty
  {
    get
    {
      return _privateHasEnoughDDForPrizeBoxProperty;
    }
  }
  #endregion

  #region Data-bound value accessors
	public bool Visible
	{
		get
		{
			return this.VisibleProperty.GetValue();
		}
		set
		{
			this.VisibleProperty.SetValue(value);
		}
	}
  public bool HasEnoughDDForPrizeBox
  {
    get
    {
      return this.HasEnoughDDForPrizeBoxProperty.GetValue();
    }
    set
    {
      this.HasEnoughDDForPrizeBoxProperty.SetValue(value);
    }
  }
  #endregion

  #region MonoBehaviour
  private void Awake()
  {
    // Subscribed in Awake so the flag is recomputed after every box closes, even while the popup
    // is hidden.
    m_prize_box_bonus_item.m_activation_completed += prize_box_activation_completed;
    Visible = false;
  }
  #endregion

  #region Interface
  public void close_popup()
  {
    Visible = false;
    ResourceBar.Visibility = false;
    NGUIInputBlocker.set_ngui_blocker_status(false);
  }

  public void show_popup()
  {
    Visible = true;
    ResourceBar.Visibility = true;
    HasEnoughDDForPrizeBox = m_prize_box_bonus_item.can_activate();
  }
  #endregion

  #region Callbacks
  public void get_dozer_dollars_button_on_click()
  {
    Menus.set_screen(ScreenType.DozerDollarShop);
    Visible = false;
  }

  private void prize_box_activation_completed()
  {
    HasEnoughDDForPrizeBox = m_prize_box_bonus_item.can_activate();
  }

  public void tap_to_purchase_prize_box_button_on_click()
  {
    // A missing dialog or prize box reference makes the tap do nothing.
    if (m_bonus_item_not_enough_dd_dialog == null)
    {
      return;
    }

    if(m_prize_box_bonus_item == null)
    {
      return;
    }

    // can_activate is false both when dollars are short and while a box is in progress; the else
    // branch separates those two cases.
    if (m_prize_box_bonus_item.can_activate())
    {
      // Activates m_bonus_item, the separately assigned field, rather than calling
      // m_prize_box_bonus_item directly.
      m_bonus_item.activate();
      Visible = false;
      ResourceBar.Visibility = false;
    }
    else
    {
      if (m_prize_box_bonus_item.is_in_progress())
      {
        State.s_sound_script.play_sfx(Sound.SoundFX.CannotActivate);
      }
      else
      {
        m_bonus_item_not_enough_dd_dialog.show_dialog();
        Visible = false;
      }
    }
  }
  #endregion

  #region Callbacks
  public void tap_to_purchase_coins_box_button_on_click()
  {
    // The confirmation dialog receives the coin box's current cost and decides what to do, while
    // this popup hides either way.
    m_bonus_item_confirmation_dialog.show_dialog(m_coin_box_bonus_item.DozerDollarCost, m_coin_box_bonus_item);
    Visible = false;
  }

  public void hardware_back_button_up()
  {
    close_popup();
  }

  public void hardware_menu_button_up()
  {
    close_popup();
  }
  #endregion
}
