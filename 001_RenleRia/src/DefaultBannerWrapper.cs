/*
 * Provides a banner-ad interface in which every member has an empty body. Initialising, logging,
 * creating, showing, hiding, refreshing and destroying a banner all have no effect and report
 * nothing back. The two create_banner overloads take their screen position from
 * GCPluginUtilities.BANNER_POSITION.
 */
using UnityEngine;

public class DefaultBannerWrapper
{
    public DefaultBannerWrapper()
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

    public  static  void    init()
    {
    }

    public  static  void    init(string appId)
    {
    }

	public	static	void	init(string publisherId, string appId)
	{
	}
    public  static  void    create_banner(int refresh_frequency, GCPluginUtilities.BANNER_POSITION position)
    {
    }

    public  static  void    create_banner(int refresh_frequency, GCPluginUtilities.BANNER_POSITION position, string placementId)
    {
    }

    public  static  void    show_banner()
    {
    }

    public  static  void    hide_banner()
    {
    }

    public  static  void    refresh_banner()
    {
    }

    public  static  void    destroy_banner()
    {
    }
}
