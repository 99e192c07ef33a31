/*
 * Confirmation dialog that holds a bonus item and its cost in data-bound properties until the
 * player confirms or backs out. show_dialog records the item and makes the dialog visible.
 * confirm_button_on_click activates that item and hides both the dialog and the resource bar.
 * close_dialog and the hardware buttons hide the dialog and drop the item reference.
 */
using UnityEngine;
using P31RestKit;
using EZData;

/// <summary>
/// NOTES: Confirmation Box for "Purchase Coin Box" calling terms, Simple messaging.
/// </summary>
public class BonusItemConfirmationDialog : MonoBehaviour
{
  #region Cached values & components
  /// <summary>
  /// Set by show_dialog and cleared by close_dialog; the confirm button does nothing while it is
  /// null.
  /// </summary>
  private BonusItem m_bonus_item;
  #endregion

  #region Data-bound properties
  private readonly Property<bool> _privateVisibleProperty = new Property<bool>();
  private readonly Property<int> _privateCostProperty = new Property<int>();
  #endregion

  #region Data-bound property accessors
  public Property<bool> VisibleProperty
  {
    get
    {
      return _privateVisibleProperty;
    }
  }
  public Property<int> CostProperty
  {
    get
    {
      return _privateCostProperty;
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
  public int Cost
  {
    get
    {
      return this.CostProperty.GetValue();
    }
    set
    {
      this.CostProperty.SetValue(value);
    }
  }
  #endregion

  #region MonoBehaviour
  void Awake()
  {
    Visible = false;
  }
  #endregion

  #region Interface
  public void show_dialog(int cost, BonusItem bonus_item)
  {
    // A null item or a negative cost returns early, leaving Cost, the stored item and visibility
    // as they were.
    if(bonus_item == null)
    {
      return;
    }
    if (cost < 0)
    {
      return;
    }
    this.Cost = cost;
    m_bonus_item = bonus_item;
    this.Visible = true;
  }

  public void close_dialog()
  {
    this.Visible = false;
    m_bonus_item = null;
    // close_dialog also hides the resource bar, but unlike the not-enough-dollars dialog it leaves
    // the NGUI input blocker alone.
    ResourceBar.Visibility = false;
  }
  #endregion

  #region Callbacks
  public void get_dozer_dollars_button_on_click()
  {
    // Going to the shop only hides the dialog; m_bonus_item stays set and the resource bar is left
    // as it is.
    Menus.set_screen(ScreenType.DozerDollarShop);
    Visible = false;
  }

  public void confirm_button_on_click()
  {
    if(m_bonus_item)
    {
      m_bonus_item.activate();
      Visible = false;
      ResourceBar.Visibility = false;
    }
  }

  public void hardware_back_button_up()
  {
    this.close_dialog();
  }

  public void hardware_menu_button_up()
  {
    this.close_dialog();
  }
  #endregion
}
