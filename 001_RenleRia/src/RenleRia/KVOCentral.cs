using System;
using System.Collections.Generic;
using UnityEngine;
using RenleRia.Utility;
using RenleRia;

namespace RenleRia
{
/** KVOCentral
 * \~English
 * \brief A class that broadcasts to receivers when objects key are about to change or have changed as well as broadcasting messages. This class has a complicated declaration because the observers settings are and the callback object information are saved. Therefore the key objects can be released without giving notice to this class and it will be trimmed off the table so it doesn't cause any issues.
 */
public class KVOCentral {

	/** NotificationTypes
	 * \~English
	 * \brief Enum of types of notifications that Observers can listen for.
	 */
	public enum NotificationTypes{
		///! Send when an observer should know that a key value is about to change
		WillChange,
		///! Send when an observer should know that a key value has changed
		DidChange,
		///! Sent when a message is broadcasted
		MessageBroadcast
	};

	/// <summary>
	/// One registration. The delegate is also its dictionary key, so a delegate is held at most
	/// once per object and key, whatever its notification type.
	/// </summary>
	struct Observer{
		public Action<string, object> m_action;
		public NotificationTypes m_notification_type;
	};

	/// <summary>
	/// Maps object to key (or message name) to delegate to Observer. Value keys and broadcast
	/// message names share the same key table.
	/// </summary>
	static Dictionary<object, Dictionary<string, Dictionary<Action<string, object>, Observer> > > s_observers = new Dictionary<object, Dictionary<string, Dictionary<Action<string, object>, Observer>>>();

	/** add_observer
	 * \~English
	 * \brief A static method used to add an observer for a key at a particular notification
	 * \param obj			The object holding the key
	 * \param key			The key to observe
	 * \param notification	The type of notification to send
	 * \param observer		The method to send the notification to
	 * \returns true on complete success
	 */
	public static bool add_observer(object obj, string key, NotificationTypes notification, Action<string , object> observer){

		if(obj == null){
			GCLogging.log_error("Obj was null trying to add observer for key:" + key + " for type:" + notification.ToString());
			return false;
		}

		if(string.IsNullOrEmpty(key) || observer == null){
			GCLogging.log_error("key or observer is null");
			return false;
		}

		//create the new Observer object
		Observer o = new Observer();
		o.m_action = observer;
		o.m_notification_type = notification;

		//lets see if any observers exist for the object
		if(!s_observers.ContainsKey(obj)){
			s_observers[obj] = new Dictionary<string, Dictionary<Action<string, object>, Observer>>();
		}

		//lets see if the key exist
		if(!s_observers[obj].ContainsKey(key)){
			s_observers[obj][key] = new Dictionary<Action<string, object>, Observer>();
		}

		//possilby existing Observer
		if(s_observers[obj][key].ContainsKey(observer)){
			//observer already exist for key
			return true;
		}

		//at this point just add the observer
		s_observers[obj][key].Add(observer, o);

		// Also reached when the delegate was already registered for this key. It still returns
		// true and keeps the original notification type.
		return true;
	}


	/** remove_observer
	 * \~English
	 * \brief A static method used to remove an observer for a key
	 * \param obj			The object holding the key
	 * \param key			The key to observe
	 * \param observer		The method to send the notification to
	 */
	public static void remove_observer(object obj, string key, Action<string, object> observer){

		if(string.IsNullOrEmpty(key) || observer == null){
			return;
		}

		// With a null object, the delegate is removed only from the first object found holding it
		// under key. Emptied tables are left in place in this branch.
		if(obj == null){
			//find if exist in any observers list
			foreach(KeyValuePair<object, Dictionary<string, Dictionary<Action<string, object>, Observer > > > pair in s_observers){
				if(pair.Value.ContainsKey(key)){
					if(pair.Value[key].ContainsKey(observer)){
						//remove observer
						pair.Value[key].Remove(observer);
						break;
					}
				}
			}

			//exit method
			return;
		}

		//remove observer from objects observers list
		if(s_observers.ContainsKey(obj)){
			if(s_observers[obj].ContainsKey(key)){
				if(s_observers[obj][key].ContainsKey(observer)){
					//remove observer
					s_observers[obj][key].Remove(observer);
				}

				//make sure something still exist for this
				if(s_observers[obj][key].Count == 0){
					// Empty tables are dropped so the notify methods' ContainsKey checks fail
					// early for this object.
					s_observers[obj].Remove(key);
				}

				//make sure something still exist for this
				if(s_observers[obj].Count == 0){
					s_observers.Remove(obj);
				}
			}
		}
	}

	/** will_change_key
	 * \~English
	 * \brief A static method used to signal to all observers that a key value will change. This should be called before a new value is assigned.
	 * \param obj			The object holding the key
	 * \param key			The key to observe
	 * \param value			The value about to be assigned to the key, it is boxed into an object type
	 */
	public static void will_change_key(object obj, string key, object value){
		if(obj == null || string.IsNullOrEmpty(key)){
			return;
		}
		
		//if the object is not present then just return
		if(!s_observers.ContainsKey(obj) || !s_observers[obj].ContainsKey(key)){
			return;
		}
		
		//alert the observers
		foreach(KeyValuePair<Action<string, object>, Observer > pair in new List<KeyValuePair<Action<string, object>, Observer>>(s_observers[obj][key])){
			if(pair.Value.m_notification_type == NotificationTypes.WillChange){
				pair.Key(key, value);
			}
		}
	}

	/** did_change_key
	 * \~English
	 * \brief A static method used to signal to all observers that a key value did change. This should be called right after a new value is assigned.
	 * \param obj			The object holding the key
	 * \param key			The key to observe
	 * \param value			The value just assigned to the key, it is boxed into an object type
	 */
	public static void did_change_key(object obj, string key, object value){
		if(obj == null || string.IsNullOrEmpty(key)){
			return;
		}
		
		//if the object is not present then just return
		if(!s_observers.ContainsKey(obj) || !s_observers[obj].ContainsKey(key)){
			return;
		}
		
		//alert the observers
		foreach(KeyValuePair<Action<string, object>, Observer > pair in new List<KeyValuePair<Action<string, object>, Observer>>(s_observers[obj][key])){
			if(pair.Value.m_notification_type == NotificationTypes.DidChange){
				pair.Key(key, value);
			}
		}
	}

	/// <summary>
	/// Calls only the MessageBroadcast observers registered for obj under message, passing message
	/// and data.
	/// </summary>
	public static void broadcast_message(object obj, string message, object data = null){
		GCLogging.log_trace("Entering broadcast_message with message:" + message);

		if(obj == null || string.IsNullOrEmpty(message)){
			GCLogging.log_debug("obj or message was null or empty");
			return;
		}

		if(!s_observers.ContainsKey(obj) || !s_observers[obj].ContainsKey(message)){
			GCLogging.log_debug("obj not in observers");
			return;
		}

		//call observers for broadcast
		List<Action<string, object>> calls = new List<Action<string, object>>();


		// Callbacks are collected first and invoked afterwards, so an observer may remove itself
		// while being called. Manager.native_finished relies on this.
		foreach(KeyValuePair<Action<string, object>, Observer > pair in s_observers[obj][message]){
			if(pair.Value.m_notification_type == NotificationTypes.MessageBroadcast){
				calls.Add(pair.Key);
			}
		}

		GCLogging.log_trace("Calls to call:" + calls.Count);

		foreach(Action<string, object> remote_call in calls){
			GCLogging.log_trace("Calling action:" + remote_call.Method.Name);
			remote_call(message, data);
		}
	}

}
}
