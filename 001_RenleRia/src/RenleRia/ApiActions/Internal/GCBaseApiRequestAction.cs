using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using RenleRia.Errors;
using RenleRia.Net;
using RenleRia.Utility;

namespace RenleRia.ApiActions.Internal
{
	/// <summary>
	/// Signs each request with appid, nonce and key query parameters, and accepts a response only
	/// if its own key checks out.
	/// </summary>
	public class GCBaseApiRequestAction : GCBaseAction
	{
		protected const string ERROR_KEY = "err";
		protected const string ERROR_CODE_KEY = "code";
		protected const string ERROR_MESSAGE_KEY = "message";
		protected const string DATA_KEY = "data";
		protected const string KEY_KEY = "key";
		protected const string BODY_KEY = "body";
		protected const string APPID_KEY = "appid";
		protected const string NONCE_KEY = "nonce";
		protected const string QUERY_KEY = "query";
		protected const string KEY_STR_COMMA = ",\"key\"";
		protected const string KEY_STR_NO_COMMA = "\"key\"";
		/// <summary>
		/// Characters cut after the marker by extract_key: 6 + 16 = 22 in all after ,"key", or 5 +
		/// 16 = 21 after "key".
		/// </summary>
		protected const int KEY_STR_REMAINING_LENGTH = 16;
		
		protected const string QUERY_DELIMITER = "?";
    	protected const string QUERY_PARAM_DELIMITER = "&";
    	protected const string QUERY_PARAM_ASSIGN = "=";
		
		protected const string ACCEPTS_HEADER = "Accepts";
		protected const string CONTENT_HEADER = "Content-type";
		protected const string ACCEPTS_TYPE = "application/json";
    	protected const string CONTENT_TYPE = "application/json";
		
		protected object m_response;
		protected bool m_error;
		
		protected Hashtable m_body = new Hashtable();
		protected Hashtable m_query = new Hashtable();
		
		public GCBaseApiRequestAction()
		{
		}

		private string build_query_params()
    {
      StringBuilder retVal = new StringBuilder();
      
      // append all query params
      foreach (System.Collections.DictionaryEntry item in m_query)
      {
        // Every parameter, the first one included, gets a leading "&", giving base/?&appid=... A
        // null value throws here.
        retVal.Append(QUERY_PARAM_DELIMITER + item.Key + QUERY_PARAM_ASSIGN + item.Value.ToString());
      }
      return retVal.ToString();
    }

		protected override GCHttpCall sub_run_action()
		{
	    // we need to prep our action (once: a retry sends the prepared body to the same route again, keyed anew)
	    if (m_body.Count == 0) prep_action();
	    // Drops the hash from the previous run; otherwise it would be copied into temp below and
	    // signed.
	    m_query.Remove(KEY_KEY);
	    
	    // set our query params
	    m_query[APPID_KEY] = Manager.AppId.ToString();
	    // Rebuilt on every run, so each retry gets a fresh nonce and key.
	    m_query[NONCE_KEY] = Crypto.gc_md5(Manager.Instance.DeviceId + DateTimeUtils.get_epoch_utc_timestamp());
	
	    HttpMethods myHttpMethod = HttpMethods.GET;
	    string jsonString = null;

	    // create a copy and dump keys into the body copy
	    Hashtable temp = new Hashtable(m_body);
	
	    // make md5 for whole request and put it in json
	    if (m_body.Count != 0) {
	      jsonString = MiniJsonExtensions.toJson(temp);

	      // we may need this to defeat difference in platforms json escape sequence.
	      jsonString = jsonString.Replace(", ", ",");
	      
	      // Hashes the exact string that is sent, after the comma replacement.
	      string md5 = Crypto.gc_md5(jsonString);
	      // Added to the copy only, so m_body stays as prepared for a retry.
	      temp[md5] = md5;
	
	      // since we have a request body it must mean a Post
	      myHttpMethod = HttpMethods.POST;
	    }
	 
	    // add query params to key array
	    foreach (DictionaryEntry item in m_query) {
	      // Query values, not names, are signed. As Hashtable keys, a value equal to a body key or
	      // to the md5 counts once.
	      temp[item.Value] = item.Value;
	    }

	    // make salt
	    string key = Crypto.generate_crypt_salt();
	
	    // make string array full of values
	    string[] keyer = HashtableUtils.get_keys_string_array(temp);
	
	    // make hash
	    string hash = Crypto.gc_hash_crypt(key, keyer);
	
	    // Set after keyer is built, so the hash is not part of its own input.
	    m_query[KEY_KEY] = hash;
	    string urlWithQuery = m_server_url + QUERY_DELIMITER + build_query_params();
	    // GET calls carry no body.
	    GCHttpCall httpCall = new GCHttpCall(urlWithQuery, jsonString == null ? null : Encoding.UTF8.GetBytes(jsonString), myHttpMethod, this.GetType().Name);
	    httpCall.set_header(ACCEPTS_HEADER, ACCEPTS_TYPE);
	    httpCall.set_header(CONTENT_HEADER, CONTENT_TYPE);
			return httpCall;
		}
		
		/// <summary>
		/// Subclasses fill m_body here. It runs only while m_body is empty, so an action whose body
		/// stays empty is prepared again on every run and sent as GET.
		/// </summary>
		protected virtual void prep_action()
		{
			GCLogging.log_critical("Action didn't override prep_action. Action=" + this.GetType().Name, null);
		}

    /// <summary>
    /// If you are overriding this handler, then you must ensure that you call this base function at the beginning of the override function.
    /// </summary>
    /// <param name="response"></param>
    /// <param name="status_error"></param>
		protected override void sub_handle_callback(GCHttpCall response, int status_error) { 
			
			GCLogging.log_debug("entered sub_handle_callback for GCBaseRequestAction", null);
			
			Hashtable data = null;
			
			// Null comes from rerun_action after the last retry. status_error is then
			// GCStatus.HTTP_FAILED and becomes the failure payload.
			if (response == null) {
				// we dont have a response from the server
				sub_callback_failure(status_error, response);
				return;
			}
			
			// look at status code
			if (response.ResponseStatus >= 404) {
				GCLogging.log_error("Server returned a status greater 404. Returned:" + response.ResponseStatus.ToString());
				sub_callback_failure(GCErrorCodes.UknownServerError, response);
				return;
			}
			
			// but if we did success code still wont be zero either
			// check the json
			if (response.ResponseData == null) {
				GCLogging.log_error("Server returned No data");
				sub_callback_failure(GCErrorCodes.UknownServerError, response);
				return;
			}

			GCLogging.log_trace("Json Received:" + System.Text.Encoding.UTF8.GetString(response.ResponseData));

			// deserialize the message
			Hashtable temp = (MiniJSON.jsonDecode(Encoding.UTF8.GetString(response.ResponseData)) as Hashtable);

			if (temp == null) {
				GCLogging.log_error("Json isn't valid. temp == null");
				sub_callback_failure(GCErrorCodes.MalformedJSON, response);
				return;
			}
			
			// Data and error are both in the same object. Don't know why we thought this made 
			// sense at the time, but we'll look for error first

			// see if there is an error
			if (temp.ContainsKey(ERROR_KEY)) {
				// err must be an object holding a string code, or this line throws. The server's
				// code is only logged; listeners get a local error code.
				string error = (string)(temp[ERROR_KEY] as Hashtable)[ERROR_CODE_KEY];
				if (string.IsNullOrEmpty(error)) {
					GCLogging.log_error("Error returned but code is not set or blank.");
					sub_callback_failure(GCErrorCodes.MalformedJSON, response);
					return;
				}
				GCLogging.log_error("Error returned code:" + error);
				sub_callback_failure(GCErrorCodes.UknownServerError, response);
				return;
			}
			
			// verify it has data key
			if (!temp.ContainsKey(DATA_KEY)) {
				GCLogging.log_error("Data key is missing");
				sub_callback_failure(GCErrorCodes.MalformedJSON, response);
				return;
			}
			
			// verify it contains key
			if (!temp.ContainsKey(KEY_KEY)) {
				GCLogging.log_error("Key key is missing");
				sub_callback_failure(GCErrorCodes.MalformedJSON, response);
				return;
			}
			
			// grab our data
			data = temp[DATA_KEY] as Hashtable;
			if (data == null) {
				GCLogging.log_error("Data key not a hashtable.");
				sub_callback_failure(GCErrorCodes.MalformedJSON, response);
				return;
			}
			
			// extract our key
			// we are going to key off the modifed JSON response since we aren't reserializing
			// this json in all platforms. I think this is as good as it gets.
			string json_str = extract_key(System.Text.Encoding.UTF8.GetString(response.ResponseData));
			GCLogging.log_debug("json_str:" + json_str, null);
			
			// md5 it
			json_str = Crypto.gc_md5(json_str);
			GCLogging.log_debug("md5:" + json_str, null);

			// get the key
			string key = (string)temp[KEY_KEY];
			
			// add the md5 key to
			data.Add(json_str,json_str);
			// Removes the key member inside data, so listeners never see it; the top-level key was
			// read above.
			data.Remove(KEY_KEY);
			
			// maky keyer
			string[] keyer = new string[data.Keys.Count];
			// The received key is both the salt and the expected result below, so the check passes
			// only when hashing with it reproduces it. keyer follows Hashtable enumeration order.
			int i = 0;
			foreach (DictionaryEntry entry in data)
			{
				GCLogging.log_trace("Key:" + entry.Key.ToString(), null);
				keyer[i++] = entry.Key.ToString();
			}

			// hash all responses
			string hash = Crypto.gc_hash_crypt(key, keyer);
			
			// remove md5 key
			data.Remove(json_str);

			// check our key
			if (hash != key) {
				GCLogging.log_error("Keys do not match. Recieved:" + key + " Computed:" + hash);
				sub_callback_failure(GCErrorCodes.PossibleForgedResponse, response);
				return;
			}
	        
			// ok return
			sub_callback_success(data, response);
		}
		
		protected override void do_queue_notification()
		{
			// m_response holds the data Hashtable on success and the error code on failure.
			if (m_error) {
				notify_failure_listeners(m_response);
			} else {
				notify_success_listeners(m_response);
			}
		}
		
		protected virtual void sub_callback_success(object data, GCHttpCall response)
		{
			m_error = false;
			m_response = data;
			queue_notification();
		}
		
		protected virtual void sub_callback_failure(object error, GCHttpCall response)
		{
			m_error = true;
			m_response = error;
			queue_notification();
		}

    /// <summary>
    /// Returns the text unchanged when neither marker is found. Every occurrence of the cut
    /// fragment is removed. A marker closer than 16 characters to the end makes Substring throw.
    /// </summary>
    protected string extract_key(string the_str)
    {
      string key_fragment;
      int start_pos = the_str.IndexOf(KEY_STR_COMMA);
      int length_to_remove = KEY_STR_COMMA.Length;
      if (start_pos == -1)
      {
        start_pos = the_str.IndexOf(KEY_STR_NO_COMMA);
        length_to_remove = KEY_STR_NO_COMMA.Length;
        if (start_pos == -1)
        {
          return the_str;
        }
      }
      length_to_remove += KEY_STR_REMAINING_LENGTH;
      key_fragment = the_str.Substring(start_pos, length_to_remove);
      return the_str.Replace(key_fragment, string.Empty);
    }
	}
}
