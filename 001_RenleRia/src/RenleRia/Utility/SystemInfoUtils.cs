/*
 * Reports device and build identifiers and runs a network speed test through the Java class
 * exposed by RenleRiaBindings.JavaObject. The identifier getters return an empty string when that
 * Java class is unavailable. The speed test registers a one-shot KVOCentral observer on Manager's
 * game object and then starts the Java test, whose broadcast delivers the measured double to the
 * caller's notifier.
 */
using System;
using UnityEngine;


namespace RenleRia.Utility
{
    public class SystemInfoUtils
    {
        public const    string  SPEED_TEST_DONE = "speedTestDone";

        private    const    string  JAVA_FUNC_GET_VENDOR_ID = "renleria_get_vendor_id";
        private    const    string  JAVA_FUNC_GET_ADVERTISER_ID = "renleria_get_advertiser_id";
        private    const    string  JAVA_FUNC_GET_NETWORK_SPEED = "renleria_check_network_speed";

        public SystemInfoUtils()
        {
        }

        /// <summary>
        /// GameVersion returns this field, which starts as "0000".
        /// </summary>
        protected static string s_version = "0000";
        public  static string   GameVersion  {
            get {
                return  s_version;
            }
        }

        public  static string   OSVersion {
            get {
                return  string.Empty;
            }
        }

        public  static string   get_vendor_id()
        {
            AndroidJavaClass    javalink = RenleRiaBindings.JavaObject;
            if (javalink == null) {
                return  string.Empty;
            }

            return javalink.CallStatic<string>(JAVA_FUNC_GET_VENDOR_ID);
        }

        public  static string   get_advertiser_id()
        {
            AndroidJavaClass    javalink = RenleRiaBindings.JavaObject;
            if (javalink == null) {
                return  string.Empty;
            }

            return javalink.CallStatic<string>(JAVA_FUNC_GET_ADVERTISER_ID);
        }

        /// <summary>
        /// Returns the advertiser id unchanged.
        /// </summary>
        public  static string   get_kontagent_id()
        {
            return  get_advertiser_id();
        }
        
        public  static string   get_ios_device_id()
        {
            return  string.Empty;
        }

        public  static  void    get_network_speed(string speed_file, int max_time, System.Action<double> notifier)
        {
            // Declared before it is assigned so the delegate can refer to itself when removing its
            // own registration.
            System.Action<string, object>    finish_speed_test = null;
            finish_speed_test = delegate(string message, object arg2)
            {
                // Unregisters first, so the observer fires at most once even when the checks below
                // reject the message.
                KVOCentral.remove_observer(Manager.Instance.AttachedGameObject, SPEED_TEST_DONE, finish_speed_test);
                GCLogging.log_debug("Entered get_network_speed_delegate");
                if (message != SPEED_TEST_DONE) {
                    GCLogging.log_error("get_network_speed delegate called with a different message than expecting.");
                    return;
                }
                // Only a boxed double reaches notifier; any other type is logged and dropped, and
                // notifier is not called.
                if (arg2.GetType() != typeof(double)) {
                    GCLogging.log_error("Type of object passed in for get_network_speed delegate was not a double.");
                    return;
                }
                notifier((double)arg2);
            };

            // Registered before the Java call starts so that a fast result is not missed.
            KVOCentral.add_observer(Manager.Instance.AttachedGameObject,
                                  SPEED_TEST_DONE,
                                  KVOCentral.NotificationTypes.MessageBroadcast,
                                  finish_speed_test);

            AndroidJavaClass    javalink = RenleRiaBindings.JavaObject;
            // Without the Java link the test never starts; the observer stays registered and
            // notifier is never called.
            if (javalink == null) {
                return;
            }
            javalink.CallStatic(JAVA_FUNC_GET_NETWORK_SPEED, speed_file, max_time);
        }

    } // SystemInfoUtilities
}
