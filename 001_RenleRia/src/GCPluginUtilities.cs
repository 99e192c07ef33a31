/*
 * Routes three plugin calls to native code: setting the log level, setting the default message
 * target and logging a message. The GCPluginUtilities facade forwards each call to
 * GCPluginUtilitiesAndroid, which talks to a Java singleton. GCPluginUtilitiesDefault has the same
 * signatures with empty bodies, and GCPluginUtilitiesiOS sends the calls through P/Invoke into the
 * app binary. LOG_LEVEL values cross the native boundary as plain integers.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class GCPluginUtilities {

    public enum BANNER_POSITION
    {
        BOTTOM = 0,
        TOP    = 1,
    }

    /// <summary>
    /// The numbers 0 to 4 reach native code as ints through the casts below, so reordering or
    /// renumbering members changes what the native side receives.
    /// </summary>
    public enum LOG_LEVEL
    {
        VERBOSE = 0,
        DEBUG   = 1,
        WARNING = 2,
        ERROR   = 3,
        NONE  =   4,
    };

    public  static  void    set_log_level(LOG_LEVEL level)
    {
        GCPluginUtilitiesAndroid.set_log_level(level);
    }


    public  static  void    set_default_event_target(string target)
    {
        GCPluginUtilitiesAndroid.set_default_event_target(target);
    }

    public  static  void    log_msg(LOG_LEVEL level, string message)
    {
        GCPluginUtilitiesAndroid.log_msg(level, message);
    }

}

public class GCPluginUtilitiesAndroid
{
    private     static  AndroidJavaObject   s_plugin;

    /// <summary>
    /// Fetches the Java singleton once through the class's static "instance" method and caches it
    /// in s_plugin. The using block releases only the class handle; the returned object is kept for
    /// later calls.
    /// </summary>
    private     static  AndroidJavaObject   plugin_instance()
    {
        if (s_plugin == null) {
            using (var pluginClass = new AndroidJavaClass("com.dalratec.GCPluginUtilities"))
            {
                s_plugin = pluginClass.CallStatic<AndroidJavaObject>("instance"); 
            }
        }
        return  s_plugin;
    }

    public static void  set_log_level(GCPluginUtilities.LOG_LEVEL level)
    {
        plugin_instance().Call("set_log_level", (int)level);
    }

    //Sets a general target for all calls.
    public static void  set_default_event_target(string target)
    {
        // The Java method called here is named set_default_message_target, not
        // set_default_event_target.
        plugin_instance().Call("set_default_message_target", target);
    }

    public  static  void    log_msg(GCPluginUtilities.LOG_LEVEL level, string message)
    {
        plugin_instance().Call("log_msg", (int)level, message);
    }
}

public class GCPluginUtilitiesDefault
{
    public  static  void    set_log_level(GCPluginUtilities.LOG_LEVEL level)
    {
    }

    public  static  void    set_default_event_target(string target)
    {
    }

    public  static  void    log_msg(GCPluginUtilities.LOG_LEVEL level, string message)
    {
    }
}

public class GCPluginUtilitiesiOS
{
    /// <summary>
    /// "__Internal" binds to symbols linked into the app binary itself rather than to a separate
    /// library.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void  _set_log_level(int level);

    [DllImport("__Internal")]
    private static extern void  _set_default_message_target(string target);

    [DllImport("__Internal")]
    private static extern void  _log_msg(int level, string message);

    public  static  void    set_log_level(GCPluginUtilities.LOG_LEVEL level)
    {
        _set_log_level((int)level);
    }

    public  static  void    set_default_event_target(string target)
    {
        _set_default_message_target(target);
    }

    public  static  void    log_msg(GCPluginUtilities.LOG_LEVEL level, string message)
    {
        _log_msg((int)level, message);
    }
}
