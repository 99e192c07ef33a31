/*
 * Maps each AdSystem.InternalAdType value to an app link for the running platform, and gives fixed
 * privacy policy and terms of service links. Awake registers the component and fills a static
 * table from the _GOOGLE, _AMAZON, _IPAD or _IPHONE constants, chosen by Platforms.platform and
 * Platforms.isAmazon. get_app_url reads that table, so it returns an empty string until an Awake
 * has filled it. The three internal-link properties pick scheme constants straight from
 * Platforms.platform each time they are read.
 */
using UnityEngine;
using System.Collections;

public class URLData : MonoBehaviour {

	#region PRIVATE_STATIC_FIELDS

    // External url for download
    private const string HORSE_FRENZY_EXTERNAL_URL_GOOGLE = "com.dalratec.HorseFrenzy";
    private const string PRIZE_CLAW_EXTERNAL_URL_GOOGLE = "com.dalratec.PrizeClaw";
    private const string PAPLINKO_EXTERNAL_URL_GOOGLE = "com.dalratec.Paplinko";
    private const string COOKIE_DOZER_EXTERNAL_URL_GOOGLE = "com.leftover.CookieDozer";
    private const string COIN_DOZER_SEASONS_EXTERNAL_URL_GOOGLE = "com.dalratec.CoinDozerSeasons";
    private const string COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_GOOGLE = "com.dalratec.CoinDozerWorld";
    private const string COIN_DOZER_PRO_EXTERNAL_URL_GOOGLE = "";
	
    /// <summary>
    /// This group is used on Android when Platforms.isAmazon is true; an empty value means no link
    /// for that app.
    /// </summary>
    private const string HORSE_FRENZY_EXTERNAL_URL_AMAZON = "";
    private const string PRIZE_CLAW_EXTERNAL_URL_AMAZON = "com.dalratec.PrizeClaw";
    private const string PAPLINKO_EXTERNAL_URL_AMAZON = "com.dalratec.Paplinko";
    private const string COOKIE_DOZER_EXTERNAL_URL_AMAZON = "";
    private const string COIN_DOZER_SEASONS_EXTERNAL_URL_AMAZON = "";
    private const string COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_AMAZON = "";
    private const string COIN_DOZER_PRO_EXTERNAL_URL_AMAZON = "";
	
	/// <summary>
	/// The _IPAD and _IPHONE groups hold full http addresses, unlike the bare dotted identifiers in
	/// the two Android groups.
	/// </summary>
	private const string HORSE_FRENZY_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/horse-frenzy-for-ipad/id413594876?mt=8";
    private const string PRIZE_CLAW_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/prize-claw-hd/id454233285?mt=8";
    private const string PAPLINKO_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/paplinko/id543697247?mt=8";
    private const string COOKIE_DOZER_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/cookie-dozer-for-ipad/id429974502?mt=8";
    private const string COIN_DOZER_SEASONS_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/coin-dozer-seasons-hd/id446647072?mt=8";
    private const string COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/coin-dozer-world-tour-hd/id458642688?mt=8";
    private const string COIN_DOZER_PRO_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/coin-dozer-pro-for-ipad/id413385230?mt=8";

    private const string HORSE_FRENZY_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/horse-frenzy/id395317832?mt=8";
    private const string PRIZE_CLAW_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/prize-claw/id434800417?mt=8";
    private const string PAPLINKO_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/paplinko/id543697247?mt=8";
    private const string COOKIE_DOZER_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/cookie-dozer/id377624008?mt=8";
    private const string COIN_DOZER_SEASONS_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/coin-dozer-seasons/id405589767?mt=8";
    private const string COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/coin-dozer-world-tour/id412840230?mt=8";
    private const string COIN_DOZER_PRO_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/coin-dozer-pro/id396825331?mt=8";
	
	//internal url
    private const string HORSE_FRENZY_INTERNAL_URL_IPAD = "horsefrenzyforipad://";
    private const string HORSE_FRENZY_INTERNAL_URL_IPHONE = "horsefrenzy://";
    private const string PRIZE_CLAW_INTERNAL_URL_IPAD = "prizeclawhd://";
    private const string PRIZE_CLAW_INTERNAL_URL_IPHONE = "prizeclaw://";
    /// <summary>
    /// One scheme serves both iPad and iPhone here, unlike the separate pairs above.
    /// </summary>
    private const string PAPLINKO_INTERNAL_URL_UNIVERSAL = "paplinko://";

    /// <summary>
    /// These two links are returned on every platform, with no platform check.
    /// </summary>
    private const string PRIVACY_POLICY_URL = "http://studio.example/index.php?mid=PrivacyPolicy";
    private const string TERMS_OF_SERVICE_URL = "http://studio.example/index.php?mid=TermsOfService";
	
	#endregion
	
	/// <summary>
	/// Keyed by the int value of AdSystem.InternalAdType. It is static, so entries stay for the
	/// whole run and a later Awake overwrites the same keys.
	/// </summary>
	private static Hashtable s_external_urls = new Hashtable();
	/// <summary>
	/// Set by each Awake, so the most recently awoken component is the one get_instance returns.
	/// </summary>
	private static URLData s_instance = null;

	#region PRIVATE_MONOBEHAVIOUR_METHODS

    private void Awake()
	{
		s_instance = this;
		
		// Only Android, iPad and iPhone add entries; any other platform logs an error and adds
		// nothing, so get_app_url then returns an empty string for every app.
		if (Platforms.platform == Platform.ANDROID)
        {
			// Google
			if(!Platforms.isAmazon)
			{
	            // Each platform branch writes the same seven keys, so get_app_url finds a non-null
	            // entry for every one of them.
	            s_external_urls[(int)AdSystem.InternalAdType.HorseFrenzy] = HORSE_FRENZY_EXTERNAL_URL_GOOGLE;
	            s_external_urls[(int)AdSystem.InternalAdType.PrizeClaw] = PRIZE_CLAW_EXTERNAL_URL_GOOGLE;
	            s_external_urls[(int)AdSystem.InternalAdType.Paplinko] = PAPLINKO_EXTERNAL_URL_GOOGLE;
	            s_external_urls[(int)AdSystem.InternalAdType.CookieDozer] = COOKIE_DOZER_EXTERNAL_URL_GOOGLE;
	            s_external_urls[(int)AdSystem.InternalAdType.CoinDozerSeasons] = COIN_DOZER_SEASONS_EXTERNAL_URL_GOOGLE;
	            s_external_urls[(int)AdSystem.InternalAdType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_GOOGLE;
				// Stored as string.Empty rather than left out, so get_app_url returns an empty
				// string for this app without logging.
				s_external_urls[(int)AdSystem.InternalAdType.CoinDozerPro] = string.Empty;
			}
			else
			{
				// Under isAmazon only two apps get a non-empty identifier; the other five are
				// empty strings.
				s_external_urls[(int)AdSystem.InternalAdType.HorseFrenzy] = string.Empty;
	            s_external_urls[(int)AdSystem.InternalAdType.PrizeClaw] = PRIZE_CLAW_EXTERNAL_URL_AMAZON;
	            s_external_urls[(int)AdSystem.InternalAdType.Paplinko] = PAPLINKO_EXTERNAL_URL_AMAZON;
	            s_external_urls[(int)AdSystem.InternalAdType.CookieDozer] = string.Empty;
	            s_external_urls[(int)AdSystem.InternalAdType.CoinDozerSeasons] = string.Empty;
	            s_external_urls[(int)AdSystem.InternalAdType.CoinDozerWorldTour] = string.Empty;
				s_external_urls[(int)AdSystem.InternalAdType.CoinDozerPro] = string.Empty;
			}
        }
        else if (Platforms.platform == Platform.IPAD)
        {
            s_external_urls[(int)AdSystem.InternalAdType.HorseFrenzy] = HORSE_FRENZY_EXTERNAL_URL_IPAD;
            s_external_urls[(int)AdSystem.InternalAdType.PrizeClaw] = PRIZE_CLAW_EXTERNAL_URL_IPAD;
            s_external_urls[(int)AdSystem.InternalAdType.Paplinko] = PAPLINKO_EXTERNAL_URL_IPAD ;
            s_external_urls[(int)AdSystem.InternalAdType.CookieDozer] = COOKIE_DOZER_EXTERNAL_URL_IPAD;
            s_external_urls[(int)AdSystem.InternalAdType.CoinDozerSeasons] = COIN_DOZER_SEASONS_EXTERNAL_URL_IPAD;
            s_external_urls[(int)AdSystem.InternalAdType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_IPAD;
			s_external_urls[(int)AdSystem.InternalAdType.CoinDozerPro] = COIN_DOZER_PRO_EXTERNAL_URL_IPAD;
        }
        else if (Platforms.platform == Platform.IPHONE)
        {
            s_external_urls[(int)AdSystem.InternalAdType.HorseFrenzy] = HORSE_FRENZY_EXTERNAL_URL_IPHONE;
            s_external_urls[(int)AdSystem.InternalAdType.PrizeClaw] = PRIZE_CLAW_EXTERNAL_URL_IPHONE;
            s_external_urls[(int)AdSystem.InternalAdType.Paplinko] = PAPLINKO_EXTERNAL_URL_IPHONE ;
            s_external_urls[(int)AdSystem.InternalAdType.CookieDozer] = COOKIE_DOZER_EXTERNAL_URL_IPHONE;
            s_external_urls[(int)AdSystem.InternalAdType.CoinDozerSeasons] = COIN_DOZER_SEASONS_EXTERNAL_URL_IPHONE;
            s_external_urls[(int)AdSystem.InternalAdType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_IPHONE;
			s_external_urls[(int)AdSystem.InternalAdType.CoinDozerPro] = COIN_DOZER_PRO_EXTERNAL_URL_IPHONE;
        }
        else
        {
            Debug.LogError("Warning, platform not correct for URLs", this);
        }
	}
	#endregion
	
	#region PUBLIC_STATIC_METHODS
	/// <summary>
	/// Returns the component recorded by the latest Awake.
	/// </summary>
	public static URLData get_instance()
	{
		if(s_instance == null)
		{
			s_instance = new URLData();
		}
		return s_instance;
	}

	/// <summary>
	/// A Hashtable lookup of a missing key gives null, which is the only case logged. A key set to
	/// string.Empty returns empty without logging, so callers get an empty string either way and
	/// can't tell the two apart.
	/// </summary>
	public static string get_app_url(AdSystem.InternalAdType app)
	{
		if (s_external_urls[(int)app] != null)
		{
			return s_external_urls[(int)app].ToString();
		}
		else
		{
			Debug.Log("No URL Data For Your Platform");
			return string.Empty;
		}
		
	}

    /// <summary>
    /// Picks the scheme from Platforms.platform on each read rather than from the table; Android
    /// and any other platform get an empty string after a log line.
    /// </summary>
    public static string HorseFrenzyInternalURL
    {
        get 
        {
            if (Platforms.platform == Platform.IPAD)
            {
                return URLData.HORSE_FRENZY_INTERNAL_URL_IPAD;
            }
            else if (Platforms.platform == Platform.IPHONE)
            {
                return URLData.HORSE_FRENZY_INTERNAL_URL_IPHONE;
            }
            else
            {
                Debug.Log("No HorseFrenzyInternalURL Data For Your Platform");
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Same choice as HorseFrenzyInternalURL, with separate iPad and iPhone schemes.
    /// </summary>
    public static string PrizeClawInternalURL
    {
        get 
        {
            if (Platforms.platform == Platform.IPAD)
            {
                return URLData.PRIZE_CLAW_INTERNAL_URL_IPAD;
            }
            else if (Platforms.platform == Platform.IPHONE)
            {
                return URLData.PRIZE_CLAW_INTERNAL_URL_IPHONE;
            }
            else
            {
                Debug.Log("No PrizeClawInternalURL Data For Your Platform");
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// iPad and iPhone share one scheme here; other platforms log and get an empty string.
    /// </summary>
    public static string PaplinkoInternalURL
    {
        get
        {
            if (Platforms.platform == Platform.IPAD || Platforms.platform == Platform.IPHONE)
            {
                return URLData.PAPLINKO_INTERNAL_URL_UNIVERSAL;
            }
            else
            {
                Debug.Log("No PaplinkoInternalURL Data For Your Platform");
                return string.Empty;
            }
        }
    }

    public static string PrivacyPolicyURL
    {
        get { return URLData.PRIVACY_POLICY_URL; }
    }

    public static string TermsOfServiceURL
    {
        get { return URLData.TERMS_OF_SERVICE_URL; }
    }
	#endregion
}
