// The game's own filled classes: the build's platform and product ids, shipped data, device and screen classes, house-ad banner taps, helpers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in this named collection share one static engine world, and xUnit runs the tests of a
/// collection one after another, so no two tests touch the engine state at once.
/// </summary>
[Collection("Game engine")]
public class GameClassesTests
{
	/// <summary>
	/// Collects every public static property of IAPIDs by reflection, so the count and prefix
	/// checks cover each product id. Each call runs the getters again, which is why the test calls
	/// it a second time after switching the Amazon flag.
	/// </summary>
	static List<string> product_ids()
	{
		List<string> ids = new List<string>();
		foreach (PropertyInfo p in typeof(IAPIDs).GetProperties(BindingFlags.Public | BindingFlags.Static))
			ids.Add((string)p.GetValue(null));
		return ids;
	}

	[Fact]
	public void this_build_sells_google_play_products_and_the_amazon_flag_switches_every_id_to_amazon()
	{
		Assert.Equal(Platform.Android, Platforms.platform);
		Assert.False(Platforms.isPro);
		Assert.False(Platforms.isAmazon);
		Assert.Equal("com.example.google.coins_tier_1", IAPIDs.IAPCoinsTier1ID);
		List<string> google = product_ids();
		// Thirteen ids in the list and thirteen in the set means no two products share an id.
		Assert.Equal(13, google.Count);
		Assert.All(google, id => Assert.StartsWith("com.example.google.", id));
		Assert.Equal(13, new HashSet<string>(google).Count);

		// Platforms.isAmazon is static and outlives this test, so the finally block puts it back
		// to false and later tests see the Google ids.
		Platforms.isAmazon = true;
		try
		{
			Assert.Equal("com.example.amazon.remove_ads", IAPIDs.IAPRemoveAdsID);
			Assert.All(product_ids(), id => Assert.StartsWith("com.example.amazon.", id));
		}
		finally
		{
			Platforms.isAmazon = false;
		}
	}

	[Fact]
	public void platform_spellings_of_one_platform_are_one_value_and_platforms_differ()
	{
		// Each spelling is an alias with the same enum value, so == compares equal across
		// spellings.
		Assert.True(Platform.Google == Platform.ANDROID && Platform.ANDROID == Platform.Android_Market
			&& Platform.GooglePlay == Platform.Android && Platform.Android_Google == Platform.Android);
		Assert.True(Platform.iOS == Platform.IPHONE && Platform.kIOS == Platform.Iphone && Platform.APPLE_IPHONE == Platform.iOS_Apple);
		Assert.True(Platform.IPAD == Platform.ipad && Platform.APPLE_IPAD == Platform.IOS_TABLET);
		Assert.True(Platform.kAmazon == Platform.AMAZON && Platform.AmazonOld == Platform.AMAZON_NEW && Platform.Android_Amazon == Platform.Amazon);
		// Enum.GetValues lists aliases as repeated values; the set folds them, leaving ten
		// distinct platforms.
		Assert.Equal(10, new HashSet<Platform>((Platform[])Enum.GetValues(typeof(Platform))).Count);
		Assert.NotEqual(Platform.iOS, Platform.Android);
		Assert.NotEqual(Platform.IOS, Platform.IPAD);
		Assert.NotEqual(Platform.Amazon, Platform.Android);
		Assert.Equal("Android", Platforms.platform.ToString());
	}

	[Fact]
	public void app_info_ships_as_data_read_by_resources_load()
	{
		AppInfo info = Resources.Load("AppInfo", typeof(AppInfo)) as AppInfo;
		Assert.NotNull(info);
		Assert.Equal(5.1f, Convert.ToSingle(info.version));
		Assert.Equal(0, info.revision);
	}

	[Fact]
	public void random_helpers_give_unique_numbers_in_range_and_chances_at_the_bounds()
	{
		// The picks are random, so the checks repeat fifty times. Two unique numbers are drawn
		// from 0..3, and InRange includes both ends. A 0% chance must always be false and a 100%
		// chance always true.
		for (int n = 0; n < 50; n++)
		{
			List<int> picks = Utility.get_random_unique_numbers_from_range(2, 0, 3);
			Assert.Equal(2, picks.Count);
			Assert.NotEqual(picks[0], picks[1]);
			Assert.All(picks, i => Assert.InRange(i, 0, 3));
			Assert.False(UnityHelper.get_random_chance_from_percentage(0));
			Assert.True(UnityHelper.get_random_chance_from_percentage(100));
		}
		// Asking for ten numbers from 5..8 gives each of the four numbers exactly once, which
		// shows that both ends of the range can be picked.
		List<int> all = Utility.get_random_unique_numbers_from_range(10, 5, 8);
		all.Sort();
		Assert.Equal(new List<int> { 5, 6, 7, 8 }, all);
	}

	[Fact]
	public void this_device_is_the_newest_generation_and_the_screen_picks_its_aspect_ratio()
	{
		// The engine is reset before and after, so the screen sizes set here don't leak into other
		// tests.
		EngineHost.Reset();
		try
		{
			Assert.Equal(Utility.num_generations, Utility.device_generation);
			Assert.Equal(MPTKAspectRatio.AR_960_540, AspectRatios.aspect_ratio);
			// A portrait 600x1024 screen still maps to AR_1024_600. A 1280x720 screen (16:9) maps
			// to 960x540, and 1024x768 (4:3) maps to 320x240.
			Screen.width = 600; Screen.height = 1024;
			Assert.Equal(MPTKAspectRatio.AR_1024_600, AspectRatios.aspect_ratio);
			Screen.width = 1280; Screen.height = 720;
			Assert.Equal(MPTKAspectRatio.AR_960_540, AspectRatios.aspect_ratio);
			Screen.width = 1024; Screen.height = 768;
			Assert.Equal(MPTKAspectRatio.AR_320_240, AspectRatios.aspect_ratio);
		}
		finally
		{
			EngineHost.Reset();
		}
	}

	[Fact]
	public void a_tap_on_a_house_ad_banner_opens_its_game_in_the_store()
	{
		EngineHost.Reset();
		List<string> log = new List<string>();
		// The engine log and the tap handler are swapped in here and restored in finally, so other
		// tests keep the normal log and no extra listener.
		Action<string> old_log = EngineHost.Log;
		string tapped = null;
		Action<string> on_tapped = name => tapped = name;
		EngineHost.Log = log.Add;
		AdSystem.on_internal_ad_tapped_event += on_tapped;
		try
		{
			EngineHost.SetOnline(true);
			new GameObject("URLData").AddComponent<URLData>();
			GameObject banner = new GameObject("Banner");
			AdBanner ad = banner.AddComponent<AdBanner>();
			// The ad type is a private field, so it is set by reflection instead of through game
			// setup.
			typeof(AdBanner).GetField("m_internal_ad_type", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ad, AdSystem.InternalAdType.PrizeClaw);
			Assert.Equal(AdSystem.InternalAdType.PrizeClaw, ad.get_internal_ad_type());

			// SendMessage("OnClick") sends the click the way the engine delivers a tap.
			banner.SendMessage("OnClick");

			Assert.Equal("PrizeClaw", tapped);
			// The store link opened through Application.OpenURL appears as a log line that ends
			// with the game's name.
			Assert.Contains(log, line => line.StartsWith("OpenURL: ") && line.EndsWith("PrizeClaw"));
		}
		finally
		{
			AdSystem.on_internal_ad_tapped_event -= on_tapped;
			EngineHost.Log = old_log;
			EngineHost.Reset();
		}
	}

	[Fact]
	public void tween_scale_toggle_grows_to_its_scale_and_goes_back()
	{
		EngineHost.Reset();
		try
		{
			UITweenScaleToggle toggle = new GameObject("Button").AddComponent<UITweenScaleToggle>();
			toggle.set_direction(true);
			// One second of engine time lets the tween finish. The scale is then compared to three
			// decimal places: 1.1 when grown, 1 when back.
			EngineHost.RunSeconds(1f);
			Assert.Equal(1.1f, toggle.transform.localScale.x, 3);
			toggle.set_direction(false);
			EngineHost.RunSeconds(1f);
			Assert.Equal(1f, toggle.transform.localScale.x, 3);
		}
		finally
		{
			EngineHost.Reset();
		}
	}
}
