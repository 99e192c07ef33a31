/*
 * Filters log messages by a level and by optional zone lists before handing them to the native
 * renleria logger. Each log_* method calls ignore_log with its own level, then prefixes the
 * message with the zone and ":C#:". LogLevel keeps the managed threshold and pushes the same value
 * to the native side. The allowed and disallowed zone lists are static, so all callers share them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
using RenleRia.Errors;

namespace RenleRia.Utility
{
    public class GCLogging
    {
        [DllImport("renleria")]
        private static extern void _renleria_set_log_level(short level);

        [DllImport("renleria")]
        private static extern short _renleria_get_log_level();

        [DllImport("renleria")]
        private static extern void _renleria_log_general(string message);

        [DllImport("renleria")]
        private static extern void _renleria_log_critical(string message);

        [DllImport("renleria")]
        private static extern void _renleria_log_error(string message);

        [DllImport("renleria")]
        private static extern void _renleria_log_warning(string message);

        [DllImport("renleria")]
        private static extern void _renleria_log_debug(string message);

        [DllImport("renleria")]
        private static extern void _renleria_log_trace(string message);

        public GCLogging()
        {
        }



        /*** ZONE LEVEL SETTINGS ***/
        protected static List<string>   s_allow_zones = new List<string>();
        protected static List<string>   s_disallow_zones = new List<string>();
        /// <summary>
        /// Starts at General_Critical in managed code; the native level changes only when LogLevel
        /// is assigned.
        /// </summary>
        protected static Levels   s_log_level = Levels.General_Critical;
        public static Levels LogLevel {
            set {
                s_log_level = value;
                _renleria_set_log_level((short)value);
            }
            get {
                return  s_log_level;
            }
        }

        public  static  void    add_allowed_zone(string zone_name)
        {
            // Duplicates are skipped, so each zone appears in the list once.
            if (s_allow_zones.Contains(zone_name)) {
                return;
            }
            s_allow_zones.Add(zone_name);
        }

        public  static  void    remove_allowed_zone(string zone_name)
        {
            if (!s_allow_zones.Contains(zone_name)) {
                return;
            }
            s_allow_zones.Remove(zone_name);
        }

        /// <summary>
        /// The zone_name argument is ignored and the whole list is emptied.
        /// </summary>
        public  static  void    clear_all_allowed(string zone_name)
        {
            s_allow_zones.Clear();
        }

        public  static  void    add_disallowed_zone(string zone_name)
        {
            if (s_disallow_zones.Contains(zone_name)) {
                return;
            }
            s_disallow_zones.Add(zone_name);
        }

        public  static  void    remove_disallowed_zone(string zone_name)
        {
            if (!s_disallow_zones.Contains(zone_name)) {
                return;
            }
            s_disallow_zones.Remove(zone_name);
        }

        /// <summary>
        /// This also ignores its argument and empties the whole list.
        /// </summary>
        public  static  void    clear_all_disallowed(string zone_name)
        {
            s_disallow_zones.Clear();
        }

        /// <summary>
        /// Ordered from quietest to most verbose. ignore_log compares these numbers, so a threshold
        /// also lets every lower level through.
        /// </summary>
        public enum Levels
        {
            Off = 0,
            General_Critical = 1,
            Error_Warning = 2,
            Debug = 3,
            Trace = 4
        }

        protected static bool   ignore_log(Levels level, string zone)
        {
            // A message passes only if its level is at or below the threshold. With LogLevel
            // Error_Warning (2), log_error (2) passes and log_debug (3) is dropped.
            if (s_log_level < level) {
                return  true;
            }
            // Messages without a zone skip both zone lists.
            if (zone == null) {
                return  false;
            }
            // A non-empty allow list acts as a whitelist: with allow = {net}, zone "ui" is dropped
            // even when the disallow list is empty.
            if ((s_allow_zones.Count != 0) && (!s_allow_zones.Contains(zone))) {
                return  true;
            }
            // Checked after the allow list, so a zone that appears in both lists is still dropped.
            if ((s_disallow_zones.Count != 0) && s_disallow_zones.Contains(zone)) {
                return true;
            }
            return false;
        }

        public  static  void    log_general(string message, string zone = null)
        {
            if (ignore_log(Levels.General_Critical, zone)) {
                return;
            }
            // A null zone concatenates as empty text, so the output is ":C#:" followed by the
            // message.
            _renleria_log_general(zone + ":C#:" + message);
        }

        public  static  void    log_critical(string message, string zone = null)
        {
            if (ignore_log(Levels.General_Critical, zone)) {
                return;
            }
            // Critical messages share the General_Critical level with log_general; only the native
            // entry point differs.
            _renleria_log_critical(zone + ":C#:" + message);
        }

        public  static  void    log_error(string message, string zone = null)
        {
            if (ignore_log(Levels.Error_Warning, zone)) {
                return;
            }
            _renleria_log_error(zone + ":C#:" + message);
        }

        public  static  void    log_warning(string message, string zone = null)
        {
            if (ignore_log(Levels.Error_Warning, zone)) {
                return;
            }
            _renleria_log_warning(zone + ":C#:" + message);
        }

        public  static  void    log_debug(string message, string zone = null)
        {
            if (ignore_log(Levels.Debug, zone)) {
                return;
            }
            _renleria_log_debug(zone + ":C#:" + message);
        }

        public  static  void    log_trace(string message, string zone = null)
        {
            if (ignore_log(Levels.Trace, zone)) {
                return;
            }
            _renleria_log_trace(zone + ":C#:" + message);
        }
    } // GCLogging
}   // RenleRia.Utility
