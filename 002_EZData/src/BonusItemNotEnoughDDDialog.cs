/*
 * Dialog with a single data-bound Visible flag. show_dialog turns the flag on. close_dialog, which
 * both hardware buttons also reach, turns it off and also hides the resource bar and releases the
 * NGUI input blocker.
 */
using UnityEngine;
using P31RestKit;

using EZData;

/// <summary>
/// NOTES: Dialog shown when the player has too few Dozer Dollars for a bonus item, Simple messaging.
/// </summary>
public class BonusItemNotEnoughDDDialog : MonoBehaviour
{
  #region Data-bound properties
  private readonly Property<bool> _privateVisibleProperty = new Property<bool>();
  #endregion

  #region Data-bound property accessors
  public Property<bool> VisibleProperty
  {
    get
    {
      return _privateVisibleProperty;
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
  #endregion

  #region MonoBehaviour
  private void Awake()
  {
    Visible = false;
  }
  #endregion

  #region Interface
  public void show_dialog()
	{
		this.Visible = true;
	}
		
	public void close_dialog()
	{
		this.Visible = false;
    ResourceBar.Visibility = false;
    NGUIInputBlocker.set_ngui_blocker_status(false);
	}
  #endregion

  #region Callbacks
  /// <summary>
  /// This path only hides the dialog, leaving the resource bar and the input blocker unchanged.
  /// </summary>
  public void get_dozer_dollars_button_on_click()
  {
    Menus.set_screen(ScreenType.DozerDollarShop);
    Visible = false;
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
