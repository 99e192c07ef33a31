/*
 * Keeps dates in PlayerPrefs as the decimal string of DateTime.ToBinary, one key per date, and
 * converts older saves that split a date over several integer keys into that form.
 * get_date_from_key and save_date_with_key read and write the single-key form.
 * update_legacy_timestamps converts through save_date_with_key and deletes the old keys. Until it
 * has run, get_date_from_key on a converted key returns the default.
 */
using System;
using UnityEngine;

public static class TimeUtility
{
	/// <summary>
	/// Keys under which the dates are stored; update_legacy_timestamps writes its converted values
	/// to these.
	/// </summary>
	public const string INSTALL_TIME = "install_time";
	public const string TIER_POPUP_TIME = "tier_popup_time";
	public const string LOGOFF_TIME = "logoff_time";
	public const string SALE_01_ACTIVATION_TIME = "sale_01_activation_time";
	public const string SALE_01_START_TIME = "sale_01_start_time";
	
	/// <summary>
	/// Returns default_date when the key is missing or its stored string doesn't parse as a long.
	/// </summary>
	public static DateTime get_date_from_key(string key,DateTime default_date)
	{
		long long_date = default_date.ToBinary();
		// The default's own binary string is passed as the PlayerPrefs fallback, so a missing key
		// parses back to default_date; a failed parse falls through to the return below instead.
		if(long.TryParse(PlayerPrefs.GetString(key,long_date.ToString()),out long_date))
		{
			return DateTime.FromBinary(long_date);
		}
		return default_date;
	}

	/// <summary>
	/// ToBinary keeps the DateTime's Kind together with its ticks, which FromBinary in
	/// get_date_from_key reads back.
	/// </summary>
	public static void save_date_with_key(string key,DateTime date)
	{
		PlayerPrefs.SetString(key,date.ToBinary().ToString());
	}
	
	/// <summary>
	/// Each block runs only while its legacy key exists and deletes the old keys before saving, so
	/// a second call finds nothing to convert.
	/// </summary>
	public static void update_legacy_timestamps()
	{
		// install year
		if(PlayerPrefs.HasKey("install_year"))
		{
			// A missing month or day falls back to today's; the result has a time of midnight
			// because no time of day was stored.
			DateTime install_time = new DateTime(PlayerPrefs.GetInt("install_year",DateTime.Now.Year),
																		   PlayerPrefs.GetInt("install_month",DateTime.Now.Month),
			                                                               PlayerPrefs.GetInt("install_day",DateTime.Now.Day));
			
			PlayerPrefs.DeleteKey("install_year");
			PlayerPrefs.DeleteKey("install_month");
			PlayerPrefs.DeleteKey("install_day");
			
			save_date_with_key(INSTALL_TIME,install_time);
		}
		
		// tier pop up year
		if(PlayerPrefs.HasKey("tier_popup_year"))
		{
			// Only the date was stored, so the current hour, minute and second fill in the time of
			// day.
			DateTime tier_time = new DateTime(PlayerPrefs.GetInt("tier_popup_year",1970),
			                                  PlayerPrefs.GetInt("tier_popup_month",1),
			                                  PlayerPrefs.GetInt("tier_popup_day",1),
			                                  DateTime.Now.Hour,
			                                  DateTime.Now.Minute,
			                                  DateTime.Now.Second);
			
			PlayerPrefs.DeleteKey("tier_popup_year");
			PlayerPrefs.DeleteKey("tier_popup_month");
			PlayerPrefs.DeleteKey("tier_popup_day");
			
			save_date_with_key(TIER_POPUP_TIME,tier_time);
		}
		
		// logoff time
		if(PlayerPrefs.HasKey("logoff_month"))
		{
			// The old format kept no year, so the logoff is first placed in the current year, with
			// the second taken from now.
			DateTime logoff_time = new DateTime(DateTime.Now.Year,
			                                    PlayerPrefs.GetInt("logoff_month",DateTime.Now.Month),
			                                    PlayerPrefs.GetInt("logoff_day",DateTime.Now.Day),
			                                    PlayerPrefs.GetInt("logoff_hour",DateTime.Now.Hour),
			                                    PlayerPrefs.GetInt("logoff_minute",DateTime.Now.Minute),
			                                    DateTime.Now.Second);
			
			PlayerPrefs.DeleteKey("logoff_month");
			PlayerPrefs.DeleteKey("logoff_day");
			PlayerPrefs.DeleteKey("logoff_hour");
			PlayerPrefs.DeleteKey("logoff_minute");
			
			bool is_one_year_ago = false;
			
			// A stored month, day, hour or minute later than now can't be from this year; e.g. on
			// March 5 a stored logoff of December 20 has month 12 > 3 and becomes December 20 of
			// last year.
			if(logoff_time.Month > DateTime.Now.Month)
			{
				is_one_year_ago = true;
			}
			else if(logoff_time.Month == DateTime.Now.Month)
			{
				if(logoff_time.Day > DateTime.Now.Day)
				{
					is_one_year_ago = true;
				}
				else if(logoff_time.Day == DateTime.Now.Day)
				{
					if(logoff_time.Hour > DateTime.Now.Hour)
					{
						is_one_year_ago = true;
					}
					else if(logoff_time.Hour == DateTime.Now.Hour)
					{
						if(logoff_time.Minute > DateTime.Now.Minute)
						{
							is_one_year_ago = true;
						}
					}
				}
			}
			
			if(is_one_year_ago)
			{
				logoff_time = logoff_time.AddYears(-1);
			}
			
			save_date_with_key(LOGOFF_TIME,logoff_time);
		}
		
		// sale 01 time
		if(PlayerPrefs.HasKey("sale_01_activation_year"))
		{
			// Missing parts default to the matching part of DateTime.MaxValue, so a sale with only
			// a year key gets December 31, 23:59:59 of that year.
			DateTime sale_time = new DateTime(PlayerPrefs.GetInt("sale_01_activation_year",DateTime.MaxValue.Year),
			                                  PlayerPrefs.GetInt("sale_01_activation_month",DateTime.MaxValue.Month),
			                                  PlayerPrefs.GetInt("sale_01_activation_day",DateTime.MaxValue.Day),
			                                  PlayerPrefs.GetInt("sale_01_activation_hour",DateTime.MaxValue.Hour),
			                                  PlayerPrefs.GetInt("sale_01_activation_minute",DateTime.MaxValue.Minute),
			                                  PlayerPrefs.GetInt("sale_01_activation_second",DateTime.MaxValue.Second));
			
			PlayerPrefs.DeleteKey("sale_01_activation_year");
			PlayerPrefs.DeleteKey("sale_01_activation_month");
			PlayerPrefs.DeleteKey("sale_01_activation_day");
			PlayerPrefs.DeleteKey("sale_01_activation_hour");
			PlayerPrefs.DeleteKey("sale_01_activation_minute");
			PlayerPrefs.DeleteKey("sale_01_activation_second");
			
			save_date_with_key(SALE_01_ACTIVATION_TIME,sale_time);
		}
		
		// sale 01 start
		if(PlayerPrefs.HasKey("sale_01_start_year"))
		{
			// Same conversion and DateTime.MaxValue fallbacks as the activation time above.
			DateTime sale_start_time = new DateTime(PlayerPrefs.GetInt("sale_01_start_year",DateTime.MaxValue.Year),
			                                        PlayerPrefs.GetInt("sale_01_start_month",DateTime.MaxValue.Month),
			                                        PlayerPrefs.GetInt("sale_01_start_day",DateTime.MaxValue.Day),
			                                        PlayerPrefs.GetInt("sale_01_start_hour",DateTime.MaxValue.Hour),
			                                        PlayerPrefs.GetInt("sale_01_start_minute",DateTime.MaxValue.Minute),
			                                        PlayerPrefs.GetInt("sale_01_start_second",DateTime.MaxValue.Second));
			
			PlayerPrefs.DeleteKey("sale_01_start_year");
			PlayerPrefs.DeleteKey("sale_01_start_month");
			PlayerPrefs.DeleteKey("sale_01_start_day");
			PlayerPrefs.DeleteKey("sale_01_start_hour");
			PlayerPrefs.DeleteKey("sale_01_start_minute");
			PlayerPrefs.DeleteKey("sale_01_start_second");
			
			save_date_with_key(SALE_01_START_TIME,sale_start_time);
		}
	}

}
