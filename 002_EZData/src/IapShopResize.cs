/*
 * Applies a transform override chosen by shop size. Each ResizeData entry names a product count
 * and an optional local position and scale. adjust_ui_for_product_length applies the first entry
 * whose size equals the count it is given.
 */
using UnityEngine;

public class IapShopResize : MonoBehaviour
{
	[System.Serializable] private class ResizeData
	{
		public int m_shop_size;
		public bool m_override_local_position;
		public Vector3 m_local_position = Vector3.zero;
		public bool m_override_scale;
		public Vector3 m_scale = Vector3.one;
	}
	[SerializeField] ResizeData[] m_resize_data;
	
	void Awake()
	{
		
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if(m_resize_data == null)
		{
			Debug.LogError("m_resize_data is null", this);
		} else if(m_resize_data.Length < 1)
		{
			Debug.LogError("m_resize_data is empty", this);
		} else{
			for(int i = 0; i < m_resize_data.Length; ++ i)
			{
				if(m_resize_data[i].m_shop_size < 1)
				{
					Debug.LogError("m_resize_data["+i+"].m_shop_size is empty", this);
				}
			}
		}
	}
	
	public void adjust_ui_for_product_length(int num_of_products)
	{
		for(int i = 0; i < m_resize_data.Length; ++ i)
		{
			// For example, with entries for sizes 3 and 4 and a count of 4, only the second entry
			// applies. No match leaves the transform untouched, and with duplicate sizes the first
			// entry wins because of the break.
			if(m_resize_data[i].m_shop_size == num_of_products)
			{
				if(m_resize_data[i].m_override_local_position)
				{
					transform.localPosition = m_resize_data[i].m_local_position;
				}
				if(m_resize_data[i].m_override_scale)
				{
					transform.localScale = m_resize_data[i].m_scale;
				}
				break;
			}
		}
	}
}
