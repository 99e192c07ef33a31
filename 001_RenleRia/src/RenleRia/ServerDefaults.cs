/*
 * Builds a fixed table of two boxed integer settings, Leader.PostScoreInterval = 60 and
 * Leader.BoardUpdateInterval = 90, once in the static constructor. get_settings returns that same
 * shared dictionary, so any change a caller makes is seen by every later caller.
 */
using System.Collections.Generic;

namespace RenleRia
{
    public class ServerDefaults
    {
        public ServerDefaults()
        {
        }
        static ServerDefaults()
        {
            Dictionary<string, object>  defaults = new Dictionary<string, object>();
            defaults.Add("Leader.PostScoreInterval", 60);
            defaults.Add("Leader.BoardUpdateInterval", 90);
            m_settings = defaults;
        }

        private static Dictionary<string, object>  m_settings;

        public  static  Dictionary<string, object>  get_settings()
        {
            return m_settings;
        }
    }   // ServerDefaults
}   // RenleRia
