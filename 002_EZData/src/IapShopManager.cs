/*
 * Drives the shop panel. Start either removes this manager or removes the old shop screen, then
 * initialises every shop and hides the panel. It subscribes to screen-change and sale events.
 * Before each screen change, the handler shows the shop whose ScreenType matches the target screen
 * and hides the others. It also sets the label and tells the resize objects how many products are
 * valid. Sale and price objects are toggled in pairs, and back-button navigation uses a static
 * return screen.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class IapShopManager : MonoBehaviour
{
	/// <summary>
	/// Static, so a return screen set before this panel opens survives; the back button consumes it
	/// once and resets it to Default.
	/// </summary>
	private static ScreenType
		s_screen_to_return_to = ScreenType.Default;
	public static ScreenType ScreenToReturnTo
	{
		get { return s_screen_to_return_to; }
		set { s_screen_to_return_to = value; }
	}
	
	[SerializeField] IapShop[]
		m_shops;
	[SerializeField] GameObject[]
		m_sale_objects;
	[SerializeField] GameObject[]
		m_no_sale_objects;
	[SerializeField] GameObject[]
		m_old_screen_objects;
	[SerializeField] IapShopResize[]
		m_resize_objects;
	[SerializeField] UILabel
		m_shop_name_ui_label;
	[SerializeField] GameObject[]
		m_prices_shown_objects;
	[SerializeField] GameObject[]
		m_prices_hidden_objects;
	
	void OnDestroy()
	{
		Menus.on_before_screen_change_event -= on_before_screen_change;
		InAppPurchasing.on_iap_sale_event -= on_iap_sale;
	}

	void Start ()
	{
		// When the new screen is used, the old objects are destroyed. Otherwise the whole manager
		// is destroyed and Start returns before subscribing, which leaves OnDestroy's removals
		// with nothing to remove.
		if(State.s_case_study_manager_script.should_show_new_iap_screen())
		{
			for(int i = 0; i < m_old_screen_objects.Length; ++ i)
			{
				Destroy(m_old_screen_objects[i]);
			}
		} else{
			Destroy(this.gameObject);
			return;
		}
		
		for(int i = 0; i < m_shops.Length; ++ i)
		{
			m_shops[i].init(State.s_iap_script);
		}
		
		// The panel is hidden by deactivating its game object, and its UIPanel is then enabled so
		// it is ready when a screen change reactivates the object. Start keeps running after the
		// deactivation.
		UIPanel ui_panel = GetComponent<UIPanel>();
		gameObject.SetActive(false);
		ui_panel.enabled = true;
		
		// Applies the current sale state first, because later changes only arrive through
		// on_iap_sale.
		set_active_for_sale_items(InAppPurchasing.SaleActive);
		
		// These subscriptions must be matched by the removals in OnDestroy, since the events
		// outlive this object.
		Menus.on_before_screen_change_event += on_before_screen_change;
		InAppPurchasing.on_iap_sale_event += on_iap_sale;
		
		// Prices start hidden: every shown object is deactivated and every hidden one is
		// activated.
		set_price_visibility(false);
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if(m_shops == null || m_shops.Length < 1)
		{
			Debug.LogError("m_shops is null or empty", this);
		} else{
			for(int i = 0; i < m_shops.Length; ++ i)
			{
				if(m_shops[i] == null)
				{
					Debug.LogError("m_shops["+i+"] is null");
				}
			}
		}
		
		if(m_sale_objects == null || m_sale_objects.Length < 1)
		{
			Debug.LogError("m_sale_objects is null or empty", this);
		} else{
			for(int i = 0; i < m_sale_objects.Length; ++ i)
			{
				if(m_sale_objects[i] == null)
				{
					Debug.LogError("m_sale_objects["+i+"] is null");
				}
			}
		}
		
		if(m_no_sale_objects == null || m_no_sale_objects.Length < 1)
		{
			Debug.LogError("m_no_sale_objects is null or empty", this);
		} else{
			for(int i = 0; i < m_no_sale_objects.Length; ++ i)
			{
				if(m_no_sale_objects[i] == null)
				{
					Debug.LogError("m_no_sale_objects["+i+"] is null");
				}
			}
		}
		
		if(m_old_screen_objects == null || m_old_screen_objects.Length < 1)
		{
			Debug.LogError("m_old_screen_objects is null or empty", this);
		} else{
			for(int i = 0; i < m_old_screen_objects.Length; ++ i)
			{
				if(m_old_screen_objects[i] == null)
				{
					Debug.LogError("m_old_screen_objects["+i+"] is null");
				}
			}
		}
		
		if(m_prices_shown_objects == null || m_prices_shown_objects.Length < 1)
		{
			Debug.LogError("m_prices_shown_objects is null or empty", this);
		} else{
			for(int i = 0; i < m_prices_shown_objects.Length; ++ i)
			{
				if(m_prices_shown_objects[i] == null)
				{
					Debug.LogError("m_prices_shown_objects["+i+"] is null");
				}
			}
		}
		
		if(m_prices_hidden_objects == null || m_prices_hidden_objects.Length < 1)
		{
			Debug.LogError("m_prices_hidden_objects is null or empty", this);
		} else{
			for(int i = 0; i < m_prices_hidden_objects.Length; ++ i)
			{
				if(m_prices_hidden_objects[i] == null)
				{
					Debug.LogError("m_prices_hidden_objects["+i+"] is null");
				}
			}
		}
		
		if(m_shop_name_ui_label == null)
		{
			Debug.LogError("m_shop_name_ui_label is null", this);
		}
	}
	
	/// <summary>
	/// Every shop is toggled on each change. If two shops share a ScreenType, both are shown, and
	/// the label and layout come from the later one. If none matches, the whole panel is hidden.
	/// </summary>
	void on_before_screen_change(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		bool found_new_shop = false;
		for(int i = 0; i < m_shops.Length; i++)
		{
			if(m_shops[i].ScreenType == screen_after_change)
			{
				m_shops[i].gameObject.SetActive(true);
				set_shop_label(m_shops[i].DisplayName);
				adjust_ui_for_product_length(m_shops[i].get_valid_product_count());
				found_new_shop = true;
			} else{
				m_shops[i].gameObject.SetActive(false);
			}
		}
		
		gameObject.SetActive(found_new_shop);
	}
	
	private void set_shop_label(string text)
	{
		m_shop_name_ui_label.text = text;
	}
	
	private void set_price_visibility(bool visibility)
	{
		for(int i = 0; i < m_prices_shown_objects.Length; ++ i)
		{
			m_prices_shown_objects[i].SetActive(visibility);
		}
		
		for(int i = 0; i < m_prices_hidden_objects.Length; ++ i)
		{
			m_prices_hidden_objects[i].SetActive(! visibility);
		}
	}
	
	/// <summary>
	/// Forwards the count unchanged to every IapShopResize; each one chooses its own override.
	/// </summary>
	public void adjust_ui_for_product_length(int num_of_products)
	{
		for(int i = 0; i < m_resize_objects.Length; ++ i)
		{
			m_resize_objects[i].adjust_ui_for_product_length(num_of_products);
		}
	}
	
	private void on_iap_sale(bool sale_activated)
	{
		set_active_for_sale_items(sale_activated);
	}
	
	/// <summary>
	/// The two lists are always set to opposite states, so exactly one set of sale or no-sale
	/// visuals is active.
	/// </summary>
	private void set_active_for_sale_items(bool sale_active)
	{
		for(int i = 0; i < m_sale_objects.Length; ++ i)
		{
			m_sale_objects[i].SetActive(sale_active);
		}
		
		for(int i = 0; i < m_no_sale_objects.Length; ++ i)
		{
			m_no_sale_objects[i].SetActive(! sale_active);
		}
	}
	
	/// <summary>
	/// A stored return screen is opened with the flag true and then cleared, so the next back press
	/// goes to Main with the flag false.
	/// </summary>
	public void on_back_button_click()
	{
		if(s_screen_to_return_to != ScreenType.Default)
		{
			Menus.set_screen(s_screen_to_return_to, true);
			s_screen_to_return_to = ScreenType.Default;
		} else{
			Menus.set_screen(ScreenType.Main, false);
		}
	}
	
	public void on_player_coins_button_click()
	{
		// This skips set_screen when the coin shop is already current, so a repeated click causes
		// no transition.
		if(Menus.CurrentScreen != ScreenType.CoinShop)
		{
			Menus.set_screen(ScreenType.CoinShop, false);
		}
	}
	
	public void on_player_dozer_dollars_button_click()
	{
		if(Menus.CurrentScreen != ScreenType.DozerDollarShop)
		{
			Menus.set_screen(ScreenType.DozerDollarShop, false);
		}
	}
}
