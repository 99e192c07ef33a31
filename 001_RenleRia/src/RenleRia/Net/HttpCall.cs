/*
 * Models HTTP requests made through the native renleria layer. HttpBase is a standalone request
 * description with a multi-value header store. GCHttpCall, which does not derive from it, is the
 * call that actually runs. Its constructor validates the URI and enqueues the call with Manager,
 * and connect hands method, URI, body, timeout, call id, headers and thread name to a Java class.
 * Later, complete or complete_with_error pull the outcome from native code by the same call id,
 * free that native entry and fire the success or failure listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;
using RenleRia.Utility;

namespace RenleRia.Net
{
    /// <summary>
    /// Holds the method, version, URI, body and headers of a request; headers map each lower-cased
    /// name to a list, so one name can carry several values.
    /// </summary>
    public class HttpBase
    {
        protected HttpMethods m_method = HttpMethods.GET;
        protected static byte[] m_eol = { (byte)'\r', (byte)'\n' };
        protected byte[] m_body;
        protected Uri   m_uri;

        protected Dictionary <string, List<string> > m_headers = new Dictionary<string, List<string> >();

        protected HttpVersions  m_version = HttpVersions.HttpV11;

        /// <summary>
        /// Turns the enum into its HTTP token; GET, and any value not listed, yields "GET".
        /// </summary>
        protected string get_method_str(HttpMethods method)
        {
            switch (method)
            {
            case    HttpMethods.CONNECT:
                return  "CONNECT";
            case    HttpMethods.DELETE:
                return  "DELETE";
            case    HttpMethods.HEAD:
                return  "HEAD";
            case    HttpMethods.OPTIONS:
                return  "OPTIONS";
            case    HttpMethods.PATCH:
                return  "PATCH";
            case    HttpMethods.POST:
                return  "POST";
            case    HttpMethods.PUT:
                return  "PUT";
            case    HttpMethods.TRACE:
                return  "TRACE";
            default:
                return  "GET";
            }
        }

        protected string    get_http_version(HttpVersions version)
        {
            switch (version)
            {
            case    HttpVersions.HttpV09:
                return  "HTTP/0.9";
            case    HttpVersions.HttpV10:
                return  "HTTP/1.0";
            default:
                return  "HTTP/1.1";
            }
        }

        public byte[]            Data {
            set {
                m_body = value;
            }
            get {
                return  m_body;
            }
        }

        public HttpMethods      Method {
            set {
                m_method = value;
            }
            get {
                return m_method;
            }
        }

        public HttpVersions     ProtocolVerion {
            set {
                m_version = value;
            }
            get {
                return  m_version;
            }
        }

        /// <summary>
        /// The setter parses with System.Uri, which throws on a malformed or relative string; m_uri
        /// starts null, so set it before reading the getter.
        /// </summary>
        public  string      Uri {
            set {
                m_uri = new Uri(value);
            }
            get {
                return  m_uri.ToString();
            }
        }

        //!
        //! The headers are all transformed to be lower case on insertion. This is to make
        //!  search easier and faster without having to concern ourselves with case.
        //!
        public void add_header(string hkey, string hvalue)
        {
            // Keys are lower-cased and trimmed, and values are trimmed. Repeated adds append:
            // add_header("Accept","a") followed by add_header("ACCEPT","b") leaves accept => [a,
            // b].
            hkey = hkey.ToLower().Trim();
            hvalue = hvalue.Trim();
            if (!m_headers.ContainsKey(hkey))
            {
                m_headers[hkey] = new List<string>();
            }
            m_headers[hkey].Add(hvalue);
        }

        // get_header("Accept").
        public  string  get_header(string hkey)
        {
            // The key is used exactly as given, with no lower-casing, so pass the stored
            // lower-case form. A missing name or an empty list gives string.Empty; several values
            // give the first.
            if (!m_headers.ContainsKey(hkey) || m_headers[hkey].Count == 0)
            {
                return  string.Empty;
            }
            return  m_headers[hkey][0];
        }

        // [0] = text/plain, [1] = text/html, [2] = application/json
        //  get_headers(Accept).
        public  List<string>  get_headers(string hkey)
        {
            // The key is used as given here too. A missing key gets a new empty list stored under
            // it, and the live list is returned, so changing it changes the headers.
            if (!m_headers.ContainsKey(hkey))
            {
                m_headers[hkey] = new List<string>();
            }
            return  m_headers[hkey];
        }

        // set_header(Accept, text/plain).
        public  void    set_header(string hkey, string hvalue)
        {
            hkey = hkey.ToLower().Trim();
            hvalue = hvalue.Trim();
            if (!m_headers.ContainsKey(hkey))
            {
                m_headers[hkey] = new List<string>();
            }
            // Clearing and then adding leaves exactly one value, replacing anything add_header
            // collected.
            m_headers[hkey].Clear();
            m_headers[hkey].Add(hvalue);
        }
    } // HttpBase


    /// <summary>
    /// Runs one request through the Java plugin and the native library; its header store is a
    /// Hashtable holding one string per lower-cased name.
    /// </summary>
    public class GCHttpCall
    {
        // Returns JSON string
        [DllImport("renleria")]
        private static extern string    _renleria_get_http_call_data(int call_id);

        [DllImport("renleria")]
        private static extern void    _renleria_remove_http_call(int call_id);

        [DllImport("renleria")]
        private static extern string    _renleria_get_http_call_error(int call_id);

        [DllImport("renleria")]
        private static extern string    _renleria_get_http_call_headers(int call_id);

        [DllImport("renleria")]
        private static extern int   _renleria_get_http_call_status(int call_id);

        private const   string  JAVA_UNITY_HTTPCALL_CLASS = "com.dalratec.renleria.GCUnityHttpCall";

        private const   string  JAVA_FUNC_START_HTTP_CALL = "_renleria_start_http_call";
        /// <summary>
        /// The default of 10 is what connect passes to Java unless Timeout is set.
        /// </summary>
        private   const   int      TIMEOUT_DEFAULT_IPHONE_ANDROID = 10,   //!< seconds
                                         TIMEOUT_DEFAULT_EDITOR = 10000;   //!< milliseconds
        
        private const   string  HOST_HEADER = "host";
        private const   string  HTTPS_URL = "https";
        private const   string  CONTENT_LENGTH_HEADER = "content-length";
        /// <summary>
        /// complete_with_error treats this native error code as a connection timeout.
        /// </summary>
        private const   string  TIME_OUT_CONNECTION = "-1001";
        private const   string  UNKNOWN_SERVER_ERROR = "300"; 
        private const   string  PLUGIN_DOMAIN = " C# Plugin Domain";   
        private const   string  CODE_KEY = "code";
        private const   string  DOMAIN_KEY = "domain";

        private static AndroidJavaClass s_plugin_class;

        private System.Uri    m_uri;
        private HttpMethods   m_method = HttpMethods.GET;

        private int           m_timeout = TIMEOUT_DEFAULT_IPHONE_ANDROID;

        private HttpVersions  m_version = HttpVersions.HttpV11;

        private string        m_thread_name = string.Empty; //!< allows assigning the http call to a thread.

        private byte[]        m_data;
        /// <summary>
        /// Stays -1 until set through CallId; connect and all native lookups use this value to find
        /// the call.
        /// </summary>
        private int           m_call_id = -1;

        /// <summary>
        /// Filled by the constructor on a bad URI, by connect on failure and by
        /// complete_with_error; nothing here resets it.
        /// </summary>
        private System.Exception  m_error;

        private Hashtable     m_headers = new Hashtable();

        private byte[]        m_response_data;

        private int           m_response_status = -1;
        /// <summary>
        /// Decoded from JSON in complete; it stays null until then, or when the header string is
        /// missing or is not a JSON object.
        /// </summary>
        private Hashtable     m_response_headers;

        protected volatile  bool m_thread_call_error = true;

        protected  Action<GCHttpCall>   m_success_listeners;
        protected  Action<GCHttpCall>   m_failure_listeners;

        public GCHttpCall(string uri, HttpMethods method = HttpMethods.GET, string thread_name = null) :
        this(uri, null, method, thread_name)
        {
        }

        /// <summary>
        /// If System.Uri rejects the string, Error is set with the ServerInvalidParams code and the
        /// constructor returns before storing data or enqueuing, so check Error after construction.
        /// A valid call is handed to Manager's queue from inside the constructor.
        /// </summary>
        public GCHttpCall(string uri, byte[] data, HttpMethods method = HttpMethods.GET, string thread_name = null)
        {
            try {
                m_uri = new System.Uri(uri);
            }
            catch(System.Exception)
            {
                m_error = new GCHttpException(RenleRia.Errors.GCErrorCodes.ServerInvalidParams.ToString(), PLUGIN_DOMAIN, null);
                return;
            }
            m_data = data;
            m_method = method;
            m_thread_name = thread_name;
            Manager.Instance.enqueue_http_call(this);
        }


        /// <summary>
        /// Runs before the first use of GCHttpCall, so all instances share one Java class handle.
        /// </summary>
        static GCHttpCall()
        {
            s_plugin_class = new AndroidJavaClass(JAVA_UNITY_HTTPCALL_CLASS);
        }


        public  bool   ThreadCallError {
            set {
                m_thread_call_error = value;
            }
            get {
                return  m_thread_call_error;
            }
        }

        public  int     Timeout {
            set {
                // Negative values are dropped and the previous timeout kept; zero is accepted.
                if (value < 0) {
                    return;
                }
                m_timeout = value;                
            }
            get {
                return m_timeout;
            }
        }

        public int  CallId {
            set {
                m_call_id = value;
            }
            get {
                return m_call_id;
            }
        }

        public  HttpMethods     Method {
            set {
                m_method = value;
            }
            get {
                return m_method;
            }
        }

        public  HttpVersions    ProtocolVerion {
            set {
                m_version = value;
            }
            get {
                return  m_version;
            }
        }

        public  string  Uri {
            set {
                // A bad string is logged and m_uri keeps its previous value; unlike the
                // constructor, this does not record an Error.
                try
                {
                    m_uri = new System.Uri(value);
                }
                catch ( System.Exception e )
                {
                    GCLogging.log_error("GCHttpCall exception setting Uri. Exception:" + e.ToString());
                }
            }
            get {
                return m_uri.ToString();
            }
        }

        public  byte[]      Data {
            set {
                m_data = value;
            }
            get {
                return  m_data;
            }
        }

        public  System.Exception    Error {
            get {
                return  m_error;
            }
        }

        public byte[]   ResponseData {
            get {
                return m_response_data;
            }
        }

        public  int     ResponseStatus {
            get {
                return  m_response_status;
            }
        }

        /// <summary>
        /// Lower-cases the requested name before the lookup, so it only matches keys stored in
        /// lower case in the decoded table. Returns null when no headers were decoded, the name is
        /// absent, or the value is not a string.
        /// </summary>
        public  string  ResponseHeader(string header)
        {
            if (m_response_headers == null) {
                return  null;
            }
            header = header.ToLower();
            if (!m_response_headers.ContainsKey(header)) {
                return  null;
            }
            return  m_response_headers[header] as string;
        }

        public  void    add_success_listener(Action<GCHttpCall> callback)
        {
            // Listeners are multicast delegates: adding the same callback twice runs it twice, and
            // removal drops the last matching entry.
            m_success_listeners += callback;
        }

        public  void    remove_success_listener(Action<GCHttpCall> callback)
        {
            m_success_listeners -= callback;
        }

        /// <summary>
        /// Runs every subscribed callback in subscription order; if one throws, the rest do not
        /// run.
        /// </summary>
        public  void    notify_success_listeners(GCHttpCall obj)
        {
            if (m_success_listeners != null) {
                m_success_listeners(obj);
            }
        }

        public  void    add_failure_listener(Action<GCHttpCall> callback)
        {
            m_failure_listeners += callback;
        }

        public  void    remove_failure_listener(Action<GCHttpCall> callback)
        {
            m_failure_listeners -= callback;
        }

        public  void    notify_failure_listeners(GCHttpCall obj)
        {
            if (m_failure_listeners != null) {
                m_failure_listeners(obj);
            }
        }
            
        // This will be asyncronous and use Unity Call backs
        public  void    connect()
        {
            // Only starts the request; the outcome arrives later through complete or
            // complete_with_error.
            GCLogging.log_trace("entered connect");
            try 
            {
                string  headers = MiniJSON.jsonEncode(m_headers);
                string  body = string.Empty;
                if (m_data != null)
                {
                    // The body is sent as text, so m_data is decoded as UTF-8 here; with no data
                    // an empty string is sent.
                    body = Encoding.UTF8.GetString(m_data);
                }
                if (s_plugin_class == null)
                {
                    // This path records the error and returns without firing the failure
                    // listeners; only exceptions thrown inside the try reach them.
                    m_error = new GCHttpException("Android plugin was not found and is null");
                    return;
                }
                // Arguments go by position, so their order must match the Java method's
                // parameters: method, URI, body, timeout, call id, headers, thread name. A null
                // m_uri left by a failed constructor throws here and ends in the failure
                // listeners.
                s_plugin_class.CallStatic(JAVA_FUNC_START_HTTP_CALL, 
                                          get_method_str(m_method),
                                          m_uri.ToString(),
                                          body,
                                          m_timeout,
                                          m_call_id,
                                          headers,
                                          m_thread_name);

            }
            catch(System.Exception e)
            {
                m_error = e;
                notify_failure_listeners(this);
            }
        }

        /// <summary>
        /// Returns the native error decoded as a Hashtable, or null when there is no error string
        /// or the JSON is not an object.
        /// </summary>
        protected  Hashtable    get_native_error()
        {
            string  error = null;
            error = _renleria_get_http_call_error(m_call_id);
            if (error != null) {
                return  MiniJSON.jsonDecode(error) as Hashtable;
            }
            return null;
        }

        protected  void remove_native_call()
        {
            _renleria_remove_http_call(m_call_id);
        }

        public  void    complete_with_error()
        {
            // Outcomes by case. No table, or no code key, gives code "300" in the plugin domain. A
            // code with no domain keeps that code in the plugin domain. Code "-1001" with a domain
            // sets ResponseStatus to 408 and leaves Error as it was. Anything else takes both the
            // code and the domain. The code value must be a string, or the cast throws. For
            // example, {code:"-1001", domain:"x"} gives status 408.
            Hashtable   error = get_native_error();
            if (error == null) {
                GCLogging.log_error("GCHttpRequest error hashtable was null");
                // this is something that should not be able to happen, but if not.
                m_error = new GCHttpException(UNKNOWN_SERVER_ERROR, PLUGIN_DOMAIN);
            }
            else if (!error.ContainsKey(CODE_KEY)) {
                m_error = new GCHttpException(UNKNOWN_SERVER_ERROR, PLUGIN_DOMAIN);
            }
            else if (!error.ContainsKey(DOMAIN_KEY)) {
                m_error = new GCHttpException((string)error[CODE_KEY], PLUGIN_DOMAIN);
            }
            else if ((string)error[CODE_KEY] == TIME_OUT_CONNECTION)
            {
                m_response_status = 408;
            }
            else {
                m_error = new GCHttpException((string)error[CODE_KEY], error[DOMAIN_KEY] as string);
            }
            // The native entry is freed before listeners run, so they must read results from this
            // object, not from native code.
            remove_native_call();
            notify_failure_listeners(this);
        }

        public  void    complete()
        {
            GCLogging.log_debug("Entered http_call:complete");
            string  data = null;
            string  headers = null;
            // The response body comes back as a string and is re-encoded to UTF-8 bytes; a null
            // string leaves ResponseData untouched.
            data = _renleria_get_http_call_data(m_call_id);
            if (data != null) {
                m_response_data = Encoding.UTF8.GetBytes(data);
            }

            m_response_status = _renleria_get_http_call_status(m_call_id);

            // Response Headers was encoded into MiniJSON by the java side.
            headers = _renleria_get_http_call_headers(m_call_id);
            if (headers != null) {
                GCLogging.log_debug("Response Headers:" + headers); 
                m_response_headers = MiniJSON.jsonDecode(headers) as Hashtable;
            }

            remove_native_call();
            notify_success_listeners(this); 
        }









        protected string get_method_str(HttpMethods method)
        {
            switch (method)
            {
            case    HttpMethods.CONNECT:
                return  "CONNECT";
            case    HttpMethods.DELETE:
                return  "DELETE";
            case    HttpMethods.HEAD:
                return  "HEAD";
            case    HttpMethods.OPTIONS:
                return  "OPTIONS";
            case    HttpMethods.PATCH:
                return  "PATCH";
            case    HttpMethods.POST:
                return  "POST";
            case    HttpMethods.PUT:
                return  "PUT";
            case    HttpMethods.TRACE:
                return  "TRACE";
            default:
                return  "GET";
            }
        }

        protected string    get_http_version(HttpVersions version)
        {
            switch (version)
            {
            case    HttpVersions.HttpV09:
                return  "HTTP/0.9";
            case    HttpVersions.HttpV10:
                return  "HTTP/1.0";
            default:
                return  "HTTP/1.1";
            }
        }

        public  void    set_header(string hkey, string hvalue)
        {
            if (hkey == null || hvalue == null) {
                return;
            }
            // One value per key, so a later set replaces the earlier one; a null key or value is
            // ignored.
            m_headers[hkey.ToLower().Trim()] = hvalue.Trim();
        }

        public  string  get_header(string hkey)
        {
            // Looks up hkey exactly as given, so pass the lower-cased, trimmed name that
            // set_header stored; returns null when the name is absent.
            if (!m_headers.ContainsKey(hkey)) {
                return null;
            }
            return m_headers[hkey] as string;
        }

    }   // GCHttpCall
}   // RenleRia.Net
