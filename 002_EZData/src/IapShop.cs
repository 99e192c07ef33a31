/*
 * Groups the product buttons that belong to one shop screen, identified by a ScreenType and a
 * display label. The manager calls init to hand the purchasing object to every product. It later
 * asks how many products apply to the current platform so it can pick a layout.
 */
using UnityEngine;

public class IapShop : MonoBehaviour
{
	[SerializeField] ScreenType
		m_screen_type;
	[SerializeField] IapShopProduct[]
		m_products;
	[SerializeField] string
		m_display_name = string.Empty;
	
	public ScreenType ScreenType
	{
		get { return m_screen_type; }
	}
	
	public string DisplayName
	{
		get { return m_display_name; }
	}
	
	public void init(InAppPurchasing in_app_purchasing)
	{
		for(int i = 0; i < m_products.Length; ++ i)
		{
			m_products[i].init(in_app_purchasing);
		}
	}
	
	/// <summary>
	/// Calls to this method are compiled only when UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if(ScreenType == ScreenType.Default)
		{
			Debug.LogError("ScreenType is not set", this);
		}
		
		if(DisplayName == string.Empty)
		{
			Debug.LogError("DisplayName is empty", this);
		}
		
		if(m_products == null || m_products.Length < 1)
		{
			Debug.LogError("m_products is null or empty", this);
		} else{
			for(int i = 0; i < m_products.Length; i++)
			{
				if(m_products[i] == null)
				{
					Debug.LogError("m_products["+i+"] is null");
				}
			}
		}
	}
	
	/// <summary>
	/// Counts only products that pass is_product_valid_on_platform; if two of four products are
	/// marked invalid on iOS, an iOS build gets 2.
	/// </summary>
	public int get_valid_product_count()
	{
		int valid_count = 0;
		for(int i = 0; i < m_products.Length; i++)
		{
			if(m_products[i].is_product_valid_on_platform(Platforms.platform))
			{
				valid_count++;
			}
		}
		return valid_count;
	}
}
