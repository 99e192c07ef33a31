/*
 * Provides an interstitial-ad interface in which every method is a no-op. Init, logging, request,
 * show, back-button, destroy and unpause calls do nothing, and no callback target is ever used.
 */
using UnityEngine;

public class DefaultInterstitialWrapper
{
    public DefaultInterstitialWrapper()
    {
    }

    public  static  void    set_callback_handler(string target)
    {
    }

    public  static  void    enable_sdk_logging()
    {
    }

    public  static  void    enable_test_mode()
    {
    }
    public  static  void    init(string appId)
    {
    }

    public  static  void    init(string secret, string token)
    {
    }

    public  static  void    request_interstitial(bool cache)
    {
    }

    public  static  void    request_interstitial(string location, bool cache)
    {
    }

    /// <summary>
    /// Always false, because nothing is ever requested or cached here, so callers that check it
    /// before showing will skip show_cached_interstitial.
    /// </summary>
    public  static  bool    has_cached_interstitial()
    {
        return  false;
    }

    public  static  void    show_cached_interstitial()
    {
    }

    public  static  void    back_button_pressed()
    {
    }

    public  static  void    destroy_chartboost()
    {
    }

    public  static  void    destroy_mopub()
    {
    }

    public  static  void    unpaused()
    {
    }
}
