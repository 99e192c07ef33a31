/*
 * Collects analytics events through the static log_event, queues them under a lock, and has a
 * coroutine started in Awake forward them in small timed batches to FlurryGeneric or Kontagent
 * according to the static logging state, which init sets to LOG_TO_KONTAGENT. One instance is kept
 * in s_instance and survives scene loads; a later duplicate logs an error and destroys its
 * GameObject. Separately, a three-level category, subcategory and event dictionary accumulates
 * text lines or integer totals, which write_metrics_to_file dumps to Metrics.txt when the state is
 * LOG_TO_FILE. A/B test pairs are held statically and their JSON string is attached to every
 * Kontagent event under the "data" key.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;

public class MetricsManager : MonoBehaviour
{
    
    /// <summary>
    /// A queued event with a null parameters dictionary is sent by name only on the Flurry path,
    /// and on the Kontagent path it is given a new dictionary when A/B data must be attached.
    /// </summary>
    private class QueuedEvent
    {
		public string name = string.Empty;
        public Dictionary<string, string> parameters;
        
        public QueuedEvent(string name)
        {
            this.name = name;
        }
        
        public QueuedEvent(string name, Dictionary<string, string> parameters)
        {
			this.name = name;
			this.parameters = parameters;
        }			
    }

    private enum LoggingStates
    {
        LOG_TO_FILE = 1,
        LOG_TO_FLURRY = 2,
        LOG_TO_KONTAGENT = 3
    }
    
    /// <summary>
    /// The initializer value is replaced by LOG_TO_KONTAGENT as soon as init runs, so the Flurry
    /// branches apply only if the state is later set back.
    /// </summary>
    private static LoggingStates s_logging_state = LoggingStates.LOG_TO_FLURRY;
    
    private const int MAX_EVENTS_PER_UPDATE = 5;
    /// <summary>
    /// With these values a queue of 12 events drains in three ticks of 5, 5 and 2, each tick
    /// starting at least 0.5 s after the previous one ends.
    /// </summary>
    private const float TIME_BETWEEN_UPDATES = 0.5f;
    private const float TIME_BETWEEN_KONTAGENT_CALLS = 0.1f;
    
    private bool m_metrics_enabled = true;
    private bool m_logging_with_flurry = false;
    private bool m_is_writing = false;
    
    /// <summary>
    /// The JSON string is the cached form of the dictionary below and is only replaced while it
    /// stays under 2000 characters, so the two can differ once that limit is hit.
    /// </summary>
    private static string s_ab_test_parameters_json_string;
    private static Dictionary<string, string> s_ab_test_parameters;

    /// <summary>
    /// Maps category name to subcategory name to event name to a value string, where the value is
    /// either appended text lines or an integer total kept as text.
    /// </summary>
    private Dictionary<string, Dictionary<string, Dictionary<string, string>>> m_categories = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
    
    private Queue<QueuedEvent> m_event_queue = new Queue<QueuedEvent>();
    private readonly object m_queue_lock = new object();
    
    private static MetricsManager s_instance;

    public static MetricsManager get_instance()
    {
        return s_instance;
    }
    
    /// <summary>
    /// The queue coroutine is started here after init, so events logged before Awake wait in the
    /// queue until the first tick.
    /// </summary>
    private void Awake()
    {
        init();
        process_event_queue();
    }
    
    public void init()
    {
        // Unity's overloaded bool test on UnityEngine.Object treats a destroyed instance as
        // missing, so a new manager can take over after the old one is destroyed.
        if (!s_instance)
        {
            DontDestroyOnLoad(this);
            s_instance = this;
        }
        else if (s_instance != this)
        {
            Debug.LogError("More than one MetricsManager in scene");
            Destroy(this.gameObject);
        }
        

        // This assignment also runs for a duplicate that is about to be destroyed; it is static,
        // so it affects the surviving instance too.
        s_logging_state = LoggingStates.LOG_TO_KONTAGENT;
        
    }
    
    public void process_event_queue()
    {
        StartCoroutine(process_event_queue_coroutine());
    }

    public static void log_event(string event_name = null, string st1 = null, string st2 = null, string st3 = null, string v_value = null, string context = null)
    {
        // Before any manager has run Awake the event is dropped with a warning, not queued.
        if (s_instance)
        {
            s_instance.log_event_internal(event_name, st1, st2, st3, v_value, context);
        }
        else
        {
            Debug.LogWarning("No Metrics Manager! Cannot log: "+event_name);
        }
    }
    
    private void log_event_internal(string event_name, string st1, string st2, string st3, string v_value, string context)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // st1 is always added, even when null or empty; st2 is added only if non-empty, and st3
        // only if st2 was added, so st1 "a", st2 "", st3 "c" yields just st1.
        parameters.Add("st1", st1);
        
        if (!string.IsNullOrEmpty(st2))
        {
            parameters.Add("st2", st2);
            
            if (!string.IsNullOrEmpty(st3))
            {
                parameters.Add("st3", st3);
            }
        }

        if (!string.IsNullOrEmpty(context))
        {
            parameters.Add("l", context);
        }

        if (!string.IsNullOrEmpty(v_value))
        {
            parameters.Add("v", v_value);
        }
        
        QueuedEvent queued_event = new QueuedEvent(event_name, parameters);
        
        // The lock keeps the enqueue from overlapping with the coroutine's dequeuing.
        lock (m_queue_lock)
        {
            m_event_queue.Enqueue(queued_event);
        }
    }

    public void register_category(string category_name)
    {
        // Dictionary.Add throws ArgumentException on a name that is already present, so callers
        // check ContainsKey first, as register_subcategory does.
        m_categories.Add(category_name, new Dictionary<string, Dictionary<string, string>>());
    }

    public void register_subcategory(string category_name, string subcategory_name)
    {
        if (!m_categories.ContainsKey(category_name))
        {
            register_category(category_name);
        }

        Dictionary<string, Dictionary<string, string>> subcategories = get_subcategories_by_category(category_name);
        if (subcategories != null)
        {
            if (!subcategories.ContainsKey(subcategory_name))
            {
                subcategories.Add(subcategory_name, new Dictionary<string, string>());
            }
        }
    }

    private Dictionary<string, Dictionary<string, string>> get_subcategories_by_category(string category_name)
    {
        if (m_categories.ContainsKey(category_name))
        {
            return m_categories[category_name];
        }
        else
            return null;
    }

    /// <summary>
    /// Returns null when either the category or the subcategory is absent, so callers must register
    /// both first.
    /// </summary>
    private Dictionary<string, string> get_events_by_subcategory(string category_name, string subcategory_name)
    {
        if (m_categories.ContainsKey(category_name))
        {
            Dictionary<string, Dictionary<string, string>> subcategories = get_subcategories_by_category(category_name);
            if (subcategories != null && subcategories.ContainsKey(subcategory_name))
            {
                return subcategories[subcategory_name];
            }
            else
                return null;
        }
        else
            return null;
    }
    
    public static void log_event_to_file(string category_name, string subcategory_name, string event_name, string evnt, bool needs_timestamp)
    {
    }
    
    private void log_event_to_file_internal(string category_name, string subcategory_name, string event_name, string evnt, bool needs_timestamp)
    {
        if (m_metrics_enabled && s_logging_state == LoggingStates.LOG_TO_FILE)
        {
            // The stamp is whole seconds of Time.time scaled by Time.timeScale, so 12.7 s at scale
            // 1 gives "12" and any time at scale 0 gives "0".
            evnt = evnt + " Timestamp: " + ((int)(Time.time * Time.timeScale)).ToString();
            log_event_to_file_internal(category_name, subcategory_name, event_name, evnt);
        }
    }
    
    public static void log_event_to_file(string category_name, string subcategory_name, string event_name, string evnt)
    {
    }
    
    /// <summary>
    /// Creates the category and subcategory on demand, then appends the text to the event's
    /// existing value, so repeated calls build a multi-line entry for one event.
    /// </summary>
    private void log_event_to_file_internal(string category_name, string subcategory_name, string event_name, string evnt)
    {
        if (!m_categories.ContainsKey(category_name))
        {
            register_category(category_name);
        }

        Dictionary<string, Dictionary<string, string>> subcategories = get_subcategories_by_category(category_name);
        if (subcategories != null)
        {
            if (!subcategories.ContainsKey(subcategory_name))
            {
                register_subcategory(category_name, subcategory_name);
            }

            Dictionary<string, string> events = get_events_by_subcategory(category_name, subcategory_name);
            if (events != null)
            {
                if (events.ContainsKey(event_name))
                {
                    // The newline plus six spaces places the next appended line under the previous
                    // one inside the "    key :: value" layout of Metrics.txt.
                    events[event_name] += evnt + "\n      "; //Add the new data with a return character and indent to just make it look pretty
                }
                else
                {
                    events.Add(event_name, evnt + "\n      ");
                }
            }
        }
    }
    
    public static void log_event_to_file(string category_name, string subcategory_name, string event_name, int add_to_total)
    {
    }
    
    /// <summary>
    /// Keeps a running integer total per event: stored "3" plus add_to_total 2 becomes "5", and a
    /// new key starts at add_to_total.
    /// </summary>
    private void log_event_to_file_internal(string category_name, string subcategory_name, string event_name, int add_to_total)
    {
        if (!m_categories.ContainsKey(category_name))
        {
            register_category(category_name);
        }

        Dictionary<string, Dictionary<string, string>> subcategories = get_subcategories_by_category(category_name);
        if (subcategories != null)
        {
            if (!subcategories.ContainsKey(subcategory_name))
            {
                register_subcategory(category_name, subcategory_name);
            }

            Dictionary<string, string> events = get_events_by_subcategory(category_name, subcategory_name);
            if (events != null)
            {
                if (events.ContainsKey(event_name))
                {
                    // int.Parse throws FormatException if this event's value is text, such as one
                    // written by the string overload under the same key.
                    events[event_name] = string.Empty + (int.Parse(events[event_name]) + add_to_total);
                }
                else
                {
                    events.Add(event_name, string.Empty + add_to_total);
                }
            }
        }
    }

    private string GetDocumentsPath()
    {
        return Application.persistentDataPath;
    }

    public static void log_metrics()
    {
    }
    
    private void log_metrics_internal()
    {
        if (s_logging_state == LoggingStates.LOG_TO_FILE)
        {
            write_metrics_to_file();
        }
        else if (s_logging_state == LoggingStates.LOG_TO_FLURRY)
        {
            log_metrics_with_flurry();
        }
    }
    
    /// <summary>
    /// Replaces Metrics.txt under Application.persistentDataPath with an indented dump: category,
    /// then subcategories at two spaces, then events at four spaces as "name :: value", with a
    /// blank line after each subcategory and each category.
    /// </summary>
    private void write_metrics_to_file()
    {
        // m_is_writing is set here and cleared after file.Close, and a call made while it is still
        // set skips the dump.
        if (!m_is_writing)
        {
            m_is_writing = true;
            string filename = GetDocumentsPath() + "/Metrics.txt";
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            
            TextWriter file = File.CreateText(filename);
            
            file.WriteLine("::METRICS::");
            foreach (KeyValuePair<string, Dictionary<string, Dictionary<string, string>>> category in m_categories)
            {
                file.WriteLine(category.Key);
                foreach (KeyValuePair<string, Dictionary<string, string>> subcategory in category.Value)
                {
                    file.WriteLine("  " + subcategory.Key);
                    foreach (KeyValuePair<string, string> cur_event in subcategory.Value)
                    {
                        file.WriteLine("    " + cur_event.Key + " :: " + cur_event.Value);
                    }
                    file.WriteLine();
                }
                file.WriteLine();
            }
            file.Close();
            m_is_writing = false;
        }
    }
    
    /// <summary>
    /// m_logging_with_flurry is set around FlurryGeneric.onEndSession, and a call made while it is
    /// still set skips it.
    /// </summary>
    private void log_metrics_with_flurry()
    {
		if (!m_logging_with_flurry)
		{
			m_logging_with_flurry = true;	
			FlurryGeneric.onEndSession();
			m_logging_with_flurry = false;
		}
    }
    
    /// <summary>
    /// Runs for the whole life of the component, waking every TIME_BETWEEN_UPDATES seconds and
    /// sending at most MAX_EVENTS_PER_UPDATE queued events per wake.
    /// </summary>
    private System.Collections.IEnumerator process_event_queue_coroutine()
    {

        while (true)
        {
            yield return new WaitForSeconds(TIME_BETWEEN_UPDATES);
            
            lock (m_queue_lock)
            {
                if (m_event_queue.Count > 0)
                {
                    // The count is fixed before the loop, so events enqueued during the Kontagent
                    // waits below are left for a later tick.
                    int num_events_to_log = Mathf.Min(m_event_queue.Count, MAX_EVENTS_PER_UPDATE);
                    
                    for (int i = 0; i < num_events_to_log; i++)
                    {
                        if (m_event_queue.Peek() != null)
                        {
                            QueuedEvent queued_event = m_event_queue.Dequeue();
                            
                            // In any state other than the two handled here, such as LOG_TO_FILE,
                            // the event is dequeued and not sent anywhere.
                            if (s_logging_state == LoggingStates.LOG_TO_FLURRY)
                            {
                                if (queued_event.parameters == null)
                                {
									FlurryGeneric.logEvent(queued_event.name);
                                }
                                else
                                {
                                    FlurryGeneric.logEvent(queued_event.name, queued_event.parameters);
                                }
                            }
                            else if (s_logging_state == LoggingStates.LOG_TO_KONTAGENT)
                            {
                                // The A/B JSON is added under "data" only if the event has no
                                // "data" entry of its own, so a caller's value is not overwritten.
                                if (s_ab_test_parameters_json_string != null)
                                {
                                    if (queued_event.parameters == null)
                                    {
                                        queued_event.parameters = new Dictionary<string, string>();
                                    }
                                    if (!queued_event.parameters.ContainsKey("data"))
                                    {
                                        queued_event.parameters.Add ("data", s_ab_test_parameters_json_string);
                                    }
                                    
                                }
                                
								// On this path each send is followed by a 0.1 s wait, so a full
								// batch of five adds 0.5 s before the next half-second tick.
								Kontagent.custom_event(queued_event.name, queued_event.parameters);																

								//We do a poor-man's throttle on kontagent by just
								//not queueing up rapid-fire events.  They're used for 
								//logging KPIs, so this shouldn't affect them!
								yield return new WaitForSeconds(TIME_BETWEEN_KONTAGENT_CALLS);
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// A null or empty key is ignored; a repeated key makes Dictionary.Add throw ArgumentException,
    /// so each test key can be added only once.
    /// </summary>
    public static void add_AB_test(string ab_test_key, string ab_test_value)
    {
        if (!string.IsNullOrEmpty(ab_test_key))
        {
            if (s_ab_test_parameters == null)
            {
                s_ab_test_parameters = new Dictionary<string, string>();
            }
            s_ab_test_parameters.Add(ab_test_key, ab_test_value);
            
            string json_string = s_ab_test_parameters.toJson();
            
            //If the string is above 2000 characters, then
            //Kontagent will throw an error when we try to log it!
            //Don't cache it locally if it is too long.
            if (json_string.Length < 2000)
            {
                // When the new JSON is too long, the pair still stays in the dictionary but
                // Kontagent events keep getting the previously cached shorter string.
                s_ab_test_parameters_json_string = json_string;
            }
            else if (Debug.isDebugBuild)
            {
                Debug.LogError("MetricsManager: Can't add anymore data to s_ab_test_parameters_json_string" +
                               "\nTotal length of the data is "+json_string.Length+
                               "\nMax string length is "+2000);
            }
        }
    }
}
