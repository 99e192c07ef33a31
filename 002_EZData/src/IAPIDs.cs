/*
 * Maps each in-app purchase item to the store product ID for the running build. The items are four
 * coin tiers, four dozer-dollar tiers, four coin sale tiers and remove-ads. Each getter reads
 * Platforms.platform and one flag, builds a key from the item name plus a store or edition suffix,
 * and resolves that key through get_app_id. On Android, isAmazon picks between Amazon and Google
 * keys; on iPad and iOS, isPro picks between Pro and Free keys. The remove-ads getter handles
 * Android only. When a platform has no branch, the getter logs a message and returns an empty
 * string, so callers must expect an empty ID.
 */
using UnityEngine;

public static class IAPIDs
{
	/// <summary>
	/// Every getter below goes through this helper. It resolves the key via AppIDsAsset.get_app_id
	/// and returns the ID of the entry it gets back, with no checks of its own.
	/// </summary>
	private static string get_app_id(string name)
	{
		return AppIDsAsset.get_app_id(name).ID;
	}
	
	/*
		IAP_COINS_TIER_1_ID
	*/
	public static string IAPCoinsTier1ID
	{
		get{
			// This stays empty unless a platform branch assigns it, so string.Empty is the result
			// on unsupported platforms.
			string result = string.Empty;
			if(Platforms.platform == Platform.ANDROID)
			{
				// On Android the store flag decides the key: isAmazon true reads the _AMAZON key,
				// and anything else reads the _GOOGLE key.
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_COINS_TIER_1_ID_AMAZON");
				} else{
					result = get_app_id("IAP_COINS_TIER_1_ID_GOOGLE");
				}
			} else if(Platforms.platform == Platform.IPAD){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_1_ID_IPAD_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_1_ID_IPAD_FREE");
				}
			} else if(Platforms.platform == Platform.IOS){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_1_ID_IPHONE_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_1_ID_IPHONE_FREE");
				}
			} else{
				// The message goes to Debug.Log, not LogError, and the empty result is still
				// returned.
				Debug.Log("Unsupported Platform Detected for IAP Coins Tier 1 ID");
			}
			return result;
		}
	}
	
	/*
		IAP_COINS_TIER_2_ID
	*/
	public static string IAPCoinsTier2ID
	{
		get{
			string result = string.Empty;
			// This uses the same selection as tier 1; for example, Android with isAmazon false
			// resolves IAP_COINS_TIER_2_ID_GOOGLE.
			if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_COINS_TIER_2_ID_AMAZON");
				} else{
					result = get_app_id("IAP_COINS_TIER_2_ID_GOOGLE");
				}
			} else if(Platforms.platform == Platform.IPAD){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_2_ID_IPAD_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_2_ID_IPAD_FREE");
				}
			} else if(Platforms.platform == Platform.IOS){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_2_ID_IPHONE_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_2_ID_IPHONE_FREE");
				}
			} else{
				Debug.Log("Unsupported Platform Detected for IAP Coins Tier 2 ID");
			}
			return result;
		}
	}
	
	/*
		IAP_COINS_TIER_3_ID
	*/
	public static string IAPCoinsTier3ID
	{
		get{
			// Nothing is cached: each read of this property evaluates the platform checks again
			// and performs a fresh lookup.
			string result = string.Empty;
			if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_COINS_TIER_3_ID_AMAZON");
				} else{
					result = get_app_id("IAP_COINS_TIER_3_ID_GOOGLE");
				}
			} else if(Platforms.platform == Platform.IPAD){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_3_ID_IPAD_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_3_ID_IPAD_FREE");
				}
			} else if(Platforms.platform == Platform.IOS){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_3_ID_IPHONE_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_3_ID_IPHONE_FREE");
				}
			} else{
				Debug.Log("Unsupported Platform Detected for IAP Coins Tier 3 ID");
			}
			return result;
		}
	}
	
	/*
		IAP_COINS_TIER_4_ID
	*/
	public static string IAPCoinsTier4ID
	{
		get{
			string result = string.Empty;
			// Each key is the item name plus one of six suffixes: _AMAZON, _GOOGLE, _IPAD_PRO,
			// _IPAD_FREE, _IPHONE_PRO or _IPHONE_FREE.
			if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_COINS_TIER_4_ID_AMAZON");
				} else{
					result = get_app_id("IAP_COINS_TIER_4_ID_GOOGLE");
				}
			} else if(Platforms.platform == Platform.IPAD){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_4_ID_IPAD_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_4_ID_IPAD_FREE");
				}
			} else if(Platforms.platform == Platform.IOS){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_4_ID_IPHONE_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_4_ID_IPHONE_FREE");
				}
			} else{
				Debug.Log("Unsupported Platform Detected for IAP Coins Tier 4 ID");
			}
			return result;
		}
	}
	
	
	
	
	/*
		IAP_DOZER_DOLLARS_TIER_1_ID
	*/
	public static string IAPDozerDollarsTier1ID
	{
		get{
			string result = string.Empty;
			// Dozer dollar tiers reuse the six-way scheme with their own item name; an iPad Pro
			// build resolves IAP_DOZER_DOLLARS_TIER_1_ID_IPAD_PRO.
			if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_1_ID_AMAZON");
				} else{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_1_ID_GOOGLE");
				}
			} else if(Platforms.platform == Platform.IPAD){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_1_ID_IPAD_PRO");
				} else{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_1_ID_IPAD_FREE");
				}
			} else if(Platforms.platform == Platform.IOS){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_1_ID_IPHONE_PRO");
				} else{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_1_ID_IPHONE_FREE");
				}
			} else{
				Debug.Log("Unsupported Platform Detected for IAP Dozer Dollars Tier 1 ID");
			}
			return result;
		}
	}
	
	/*
		IAP_DOZER_DOLLARS_TIER_2_ID
	*/
	public static string IAPDozerDollarsTier2ID
	{
		get{
			string result = string.Empty;
			// A free iOS build resolves IAP_DOZER_DOLLARS_TIER_2_ID_IPHONE_FREE here, not an
			// _IPAD_ key.
			if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_2_ID_AMAZON");
				} else{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_2_ID_GOOGLE");
				}
			} else if(Platforms.platform == Platform.IPAD){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_2_ID_IPAD_PRO");
				} else{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_2_ID_IPAD_FREE");
				}
			} else if(Platforms.platform == Platform.IOS){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_2_ID_IPHONE_PRO");
				} else{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_2_ID_IPHONE_FREE");
				}
			} else{
				Debug.Log("Unsupported Platform Detected for IAP Dozer Dollars Tier 2 ID");
			}
			return result;
		}
	}
	
	/*
		IAP_DOZER_DOLLARS_TIER_3_ID
	*/
	public static string IAPDozerDollarsTier3ID
	{
		get{
			string result = string.Empty;
			if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_3_ID_AMAZON");
				} else{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_3_ID_GOOGLE");
				}
			} else if(Platforms.platform == Platform.IPAD){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_3_ID_IPAD_PRO");
				} else{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_3_ID_IPAD_FREE");
				}
			} else if(Platforms.platform == Platform.IOS){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_3_ID_IPHONE_PRO");
				} else{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_3_ID_IPHONE_FREE");
				}
			} else{
				Debug.Log("Unsupported Platform Detected for IAP Dozer Dollars Tier 3 ID");
			}
			return result;
		}
	}
	
	/*
		IAP_DOZER_DOLLARS_TIER_4_ID
	*/
	public static string IAPDozerDollarsTier4ID
	{
		get{
			string result = string.Empty;
			// A further tier would need a copy of one of these getters plus six keys that
			// get_app_id can resolve.
			if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_4_ID_AMAZON");
				} else{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_4_ID_GOOGLE");
				}
			} else if(Platforms.platform == Platform.IPAD){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_4_ID_IPAD_PRO");
				} else{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_4_ID_IPAD_FREE");
				}
			} else if(Platforms.platform == Platform.IOS){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_4_ID_IPHONE_PRO");
				} else{
					result = get_app_id("IAP_DOZER_DOLLARS_TIER_4_ID_IPHONE_FREE");
				}
			} else{
				Debug.Log("Unsupported Platform Detected for IAP Dozer Dollars Tier 4 ID");
			}
			return result;
		}
	}
	
	
	
	/*
		IAP_COINS_TIER_1_SALE_ID
	*/
	public static string IAPCoinsTier1SaleID
	{
		get{
			string result = string.Empty;
			// Sale products put SALE before the suffix, so they resolve to IDs separate from the
			// regular tiers; for example, an Amazon build reads IAP_COINS_TIER_1_SALE_ID_AMAZON.
			if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_COINS_TIER_1_SALE_ID_AMAZON");
				} else{
					result = get_app_id("IAP_COINS_TIER_1_SALE_ID_GOOGLE");
				}
			} else if(Platforms.platform == Platform.IPAD){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_1_SALE_ID_IPAD_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_1_SALE_ID_IPAD_FREE");
				}
			} else if(Platforms.platform == Platform.IOS){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_1_SALE_ID_IPHONE_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_1_SALE_ID_IPHONE_FREE");
				}
			} else{
				Debug.Log("Unsupported Platform Detected for IAP Coins Tier 1 Sale ID");
			}
			return result;
		}
	}
	
	/*
		IAP_COINS_TIER_2_SALE_ID
	*/
	public static string IAPCoinsTier2SaleID
	{
		get{
			string result = string.Empty;
			if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_COINS_TIER_2_SALE_ID_AMAZON");
				} else{
					result = get_app_id("IAP_COINS_TIER_2_SALE_ID_GOOGLE");
				}
			} else if(Platforms.platform == Platform.IPAD){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_2_SALE_ID_IPAD_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_2_SALE_ID_IPAD_FREE");
				}
			} else if(Platforms.platform == Platform.IOS){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_2_SALE_ID_IPHONE_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_2_SALE_ID_IPHONE_FREE");
				}
			} else{
				Debug.Log("Unsupported Platform Detected for IAP Coins Tier 2 Sale ID");
			}
			return result;
		}
	}
	
	/*
		IAP_COINS_TIER_3_SALE_ID
	*/
	public static string IAPCoinsTier3SaleID
	{
		get{
			string result = string.Empty;
			// The sale tiers keep the same Android, IPAD and IOS branching as the regular coin
			// tiers, so each sale ID has six platform variants.
			if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_COINS_TIER_3_SALE_ID_AMAZON");
				} else{
					result = get_app_id("IAP_COINS_TIER_3_SALE_ID_GOOGLE");
				}
			} else if(Platforms.platform == Platform.IPAD){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_3_SALE_ID_IPAD_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_3_SALE_ID_IPAD_FREE");
				}
			} else if(Platforms.platform == Platform.IOS){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_3_SALE_ID_IPHONE_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_3_SALE_ID_IPHONE_FREE");
				}
			} else{
				Debug.Log("Unsupported Platform Detected for IAP Coins Tier 3 Sale ID");
			}
			return result;
		}
	}
	
	/*
		IAP_COINS_TIER_4_SALE_ID
	*/
	public static string IAPCoinsTier4SaleID
	{
		get{
			string result = string.Empty;
			if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_COINS_TIER_4_SALE_ID_AMAZON");
				} else{
					result = get_app_id("IAP_COINS_TIER_4_SALE_ID_GOOGLE");
				}
			} else if(Platforms.platform == Platform.IPAD){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_4_SALE_ID_IPAD_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_4_SALE_ID_IPAD_FREE");
				}
			} else if(Platforms.platform == Platform.IOS){
				if(Platforms.isPro)
				{
					result = get_app_id("IAP_COINS_TIER_4_SALE_ID_IPHONE_PRO");
				} else{
					result = get_app_id("IAP_COINS_TIER_4_SALE_ID_IPHONE_FREE");
				}
			} else{
				Debug.Log("Unsupported Platform Detected for IAP Coins Tier 4 Sale ID");
			}
			return result;
		}
	}
	
	
	/*
		IAP_REMOVE_ADS_ID
	*/
	public static string IAPRemoveAdsID
	{
		get{
			string result = string.Empty;
			// Only Android is handled here; iPad and iOS builds fall to the else branch and get an
			// empty string, like any unsupported platform.
			if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon)
				{
					result = get_app_id("IAP_REMOVE_ADS_ID_AMAZON");
				} else{
					result = get_app_id("IAP_REMOVE_ADS_ID_GOOGLE");
				}
			}else{
				Debug.Log("Unsupported Platform Detected for IAP Remove Ads ID");
			}
			return result;
		}
	}
	
}
