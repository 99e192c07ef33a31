/*
 * One purchasable product button. init stores the purchasing object and hides the button when the
 * product is not offered on the current platform. A click requests purchase of the configured
 * product, and a press shows the highlight object while held and hides it on release.
 */
using UnityEngine;

public class IapShopProduct : MonoBehaviour
{
	[SerializeField] GameObject
		m_on_press_game_object;
	private InAppPurchasing
		m_in_app_purchasing;
	public InAppPurchasing.Product Product
	{
		get { return m_product; }
	}
	[SerializeField] InAppPurchasing.Product
		m_product = InAppPurchasing.Product.Default;
	[SerializeField] bool
		m_valid_on_ios = true;
	
	public void init(InAppPurchasing in_app_purchasing)
	{
		m_in_app_purchasing = in_app_purchasing;
		
		if(!is_product_valid_on_platform(Platforms.platform))
		{
			gameObject.SetActive(false);
		}
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if(Product == InAppPurchasing.Product.Default)
		{
			Debug.LogError("Product is not set", this);
		}
		
		if(m_on_press_game_object == null)
		{
			Debug.LogError("m_on_press_game_object is null", this);
		}
		
		if(m_in_app_purchasing == null)
		{
			Debug.LogError("m_in_app_purchasing is null", this);
		}
	}
	
	/// <summary>
	/// Only m_valid_on_ios matters: when it is false, IOS and IPAD return false; every other
	/// platform returns true.
	/// </summary>
	public bool is_product_valid_on_platform(Platform platform)
	{
		if(!m_valid_on_ios)
		{
			if(platform == Platform.IOS || platform == Platform.IPAD)
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// This has no callers in the code shown here, so it is reached by name; renaming it stops
	/// clicks from purchasing.
	/// </summary>
	private void OnClick()
	{
		// init must run first, because m_in_app_purchasing is only assigned there.
		m_in_app_purchasing.purchase_item(Product);
	}
	
	private void OnPress (bool is_pressed)
	{
		m_on_press_game_object.SetActive(is_pressed);
	}
}
