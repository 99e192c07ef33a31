// Generic Flurry SDK Interface

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every member forwards straight to FlurryAndroid with the arguments it was given; nothing here
/// uses the MonoBehaviour base.
/// </summary>
public class FlurryGeneric : MonoBehaviour
{
    /// <summary>
    /// Starts the session through FlurryAndroid with both extra flags fixed at false, so callers of
    /// this wrapper cannot set them.
    /// </summary>
    public  static  void    onStartSession(string apiKey)
    {
        FlurryAndroid.onStartSession(apiKey, false, false);
    }

    public  static  void    onEndSession()
    {
        FlurryAndroid.onEndSession();
    }

    public  static  void    logEvent(string eventName)
    {
        FlurryAndroid.logEvent(eventName);
    }

    public  static  void    logEvent(string eventName, Dictionary<string, string> parameters)
    {
        FlurryAndroid.logEvent(eventName, parameters);
    }

    /// <summary>
    /// timed_for_iphone is not passed on, so this overload logs exactly as the two-argument one
    /// does.
    /// </summary>
    public  static  void    logEvent(string eventName, Dictionary<string, string> parameters, bool timed_for_iphone)
    {
        FlurryAndroid.logEvent(eventName, parameters);
    }

    public  static  void    setUserID(string userId)
    {
        FlurryAndroid.setUserID(userId);
    }
    
    public  static  void    setAge(int age)
    {
        FlurryAndroid.setAge(age);
    }
}
