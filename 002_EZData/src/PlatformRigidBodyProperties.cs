/*
 * Lets one inspector field hold a different number for each platform and store variant, with
 * PlatformFloat and PlatformInt resolving the value through the same fallback chain.
 * PlatformRigidBodyProperties applies three such floats to the sibling Rigidbody once in Awake and
 * then removes itself.
 */
using System;
using UnityEngine;

[Serializable]
public class PlatformFloat
{
	/// <summary>
	/// Infinity marks a field as unset, so the platform checks never pick an unset field. m_default
	/// is returned as it is, though, so an unset default yields Infinity.
	/// </summary>
	private const	float	INTERNAL_DEFAULT	= Mathf.Infinity;
	
	[SerializeField] public float m_default = INTERNAL_DEFAULT;
	[SerializeField] public float m_ios = INTERNAL_DEFAULT;
	[SerializeField] public float m_iphone = INTERNAL_DEFAULT;
	[SerializeField] public float m_iphone_pro = INTERNAL_DEFAULT;
	[SerializeField] public float m_ipad = INTERNAL_DEFAULT;
	[SerializeField] public float m_ipad_pro = INTERNAL_DEFAULT;
	[SerializeField] public float m_android = INTERNAL_DEFAULT;
	[SerializeField] public float m_google = INTERNAL_DEFAULT;
	[SerializeField] public float m_amazon = INTERNAL_DEFAULT;
	
	public float Value
	{
	    get
	    {
			float result = m_default;
			
			// The most specific value wins. On an iOS phone the order is iphone_pro (pro only),
			// then iphone, then ios; tablets use ipad_pro, ipad, then ios. Android uses amazon or
			// google by store, then android, and every other platform gets m_default. For example,
			// on a non-pro iPhone with m_iphone unset and m_ios set to 2, Value is 2.
			if(Platforms.platform == Platform.IOS)
			{
				if(Platforms.isPro && m_iphone_pro != INTERNAL_DEFAULT)
				{
					result = m_iphone_pro;
				}
				else if(m_iphone != INTERNAL_DEFAULT)
				{
					result = m_iphone;
				}
				else if(m_ios != INTERNAL_DEFAULT)
				{
					result = m_ios;
				}
			}
			else if(Platforms.platform == Platform.IOS_TABLET)
			{
				if(Platforms.isPro && m_ipad_pro != INTERNAL_DEFAULT)
				{
					result = m_ipad_pro;
				}
				else if(m_ipad != INTERNAL_DEFAULT)
				{
					result = m_ipad;
				}
				else if(m_ios != INTERNAL_DEFAULT)
				{
					result = m_ios;
				}
			}
			else if(Platforms.platform == Platform.ANDROID)
			{
				// The store split is exclusive: a value set only for google is ignored on Amazon
				// builds, which fall through to m_android and then to m_default.
				if(Platforms.isAmazon && m_amazon != INTERNAL_DEFAULT)
				{
					result = m_amazon;
				}
				else if(!Platforms.isAmazon && m_google != INTERNAL_DEFAULT)
				{
					result = m_google;
				}
				else if(m_android != INTERNAL_DEFAULT)
				{
					result = m_android;
				}
			}
			
		    return result;
	    }
	}
}

[Serializable]
public class PlatformInt
{
	/// <summary>
	/// int.MaxValue serves as the unset marker here, the role Infinity plays in PlatformFloat.
	/// </summary>
	private const	int	INTERNAL_DEFAULT	= int.MaxValue;
	
	[SerializeField] public int m_default = INTERNAL_DEFAULT;
	[SerializeField] public int m_ios = INTERNAL_DEFAULT;
	[SerializeField] public int m_iphone = INTERNAL_DEFAULT;
	[SerializeField] public int m_iphone_pro = INTERNAL_DEFAULT;
	[SerializeField] public int m_ipad = INTERNAL_DEFAULT;
	[SerializeField] public int m_ipad_pro = INTERNAL_DEFAULT;
	[SerializeField] public int m_android = INTERNAL_DEFAULT;
	[SerializeField] public int m_google = INTERNAL_DEFAULT;
	[SerializeField] public int m_amazon = INTERNAL_DEFAULT;
	
	public int Value
	{
	    get
	    {
			int result = m_default;
			
			if(Platforms.platform == Platform.IOS)
			{
				if(Platforms.isPro && m_iphone_pro != INTERNAL_DEFAULT)
				{
					result = m_iphone_pro;
				}
				else if(m_iphone != INTERNAL_DEFAULT)
				{
					result = m_iphone;
				}
				else if(m_ios != INTERNAL_DEFAULT)
				{
					result = m_ios;
				}
			}
			else if(Platforms.platform == Platform.IOS_TABLET)
			{
				if(Platforms.isPro && m_ipad_pro != INTERNAL_DEFAULT)
				{
					result = m_ipad_pro;
				}
				else if(m_ipad != INTERNAL_DEFAULT)
				{
					result = m_ipad;
				}
				else if(m_ios != INTERNAL_DEFAULT)
				{
					result = m_ios;
				}
			}
			else if(Platforms.platform == Platform.ANDROID)
			{
				if(Platforms.isAmazon && m_amazon != INTERNAL_DEFAULT)
				{
					result = m_amazon;
				}
				else if(!Platforms.isAmazon && m_google != INTERNAL_DEFAULT)
				{
					result = m_google;
				}
				else if(m_android != INTERNAL_DEFAULT)
				{
					result = m_android;
				}
			}
			
		    return result;
	    }
	}
}

[RequireComponent(typeof(Rigidbody))]
public class PlatformRigidBodyProperties : MonoBehaviour
{
	[SerializeField] private PlatformFloat m_platform_mass;
	[SerializeField] private PlatformFloat m_platform_drag;
	[SerializeField] private PlatformFloat m_platform_angular_drag;

	void Awake()
	{
		rigidbody.mass = m_platform_mass.Value;
		rigidbody.drag = m_platform_drag.Value;
		rigidbody.angularDrag = m_platform_angular_drag.Value;
		
		// The values are read once, and after Destroy removes this component the Rigidbody keeps
		// the settings it was given.
		Destroy(this);		// done initializing, so remove this script
	}
}
