/*
 * Converts the current time, or a given date, into seconds since the Unix epoch in UTC, either as
 * a truncated whole-second string or as a fractional double.
 */
using System;

namespace RenleRia.Utility
{
    public class DateTimeUtils
    {
        public DateTimeUtils()
        {
        }

        public static string    get_epoch_utc_timestamp()
        {
            var timeSpan = (DateTime.UtcNow - new DateTime(1970, 1, 1));
            // The cast truncates toward zero, so 1.9 seconds past the epoch gives "1".
            var secondsTimestamp = (int)timeSpan.TotalSeconds;
            return Convert.ToString(secondsTimestamp);
        }    

        public	static	double	get_epoch_utc_timestamp_double()
        {
            DateTime    utc_time = DateTime.UtcNow;
            DateTime    epoch = new DateTime(1970, 1, 1);
            TimeSpan    span = utc_time - epoch;
            return  span.TotalSeconds;
        }

        public  static  double  get_timestamp_from_epoch_double(DateTime date)
        {
            // ToUniversalTime leaves Utc values unchanged and treats Local or Unspecified ones as
            // local time; dates before the epoch give negative seconds.
            DateTime    utc_date = date.ToUniversalTime();
            DateTime    epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan    span = utc_date - epoch;
            return  span.TotalSeconds;
        }
    }   // DateTimeUtils
}
