using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Text;
using RenleRia;
using RenleRia.ApiActions;
using RenleRia.ApiActions.Internal;
using RenleRia.Net;
using RenleRia.Errors;
using RenleRia.Utility;

namespace RenleRia.IAP
{
	/// <summary>
	/// Verifies a store receipt through the /store endpoint. The request carries an RC4-encrypted
	/// code, and the reply must return the same code or it is reported as a possible forgery.
	/// </summary>
	public class GCIAPVerifier : GCBaseApiRequestAction
	{
		//string constants specific to this class
		public const int MISSING_RECEIPT = 1;
		protected const string RECEIPT_KEY = "receipt";
		protected const string UUID_KEY = "uuid";
		protected const string TIMESTAMP_KEY = "timestamp";
		protected const string BUILD_KEY = "build";
		protected const string PRODUCT_KEY = "product_id";
		protected const string CODE_KEY = "code";
		protected const string VERIFY_KEY = "verify";
		protected const string STATUS_KEY = "status";
		protected const string STORE_PATH= "/store";
		protected const string USE_COUNT_KEY = "uses";
		protected const double RETRY_WAIT_IAP = 5.0;
		protected const int MAX_RETRIES = 4;

		//error constants
		protected const string ERROR_SERVER_UNREACHABLE = "42005";
		protected const string ERROR_MALFORMED_JSON = "42006";
		protected const string ERROR_POSSIBLE_FORGED = "42007";
		protected const string ERROR_SERVER = "42008";

		//fields
		protected int m_use_count = 0;
		protected string m_receipt = string.Empty;
		protected string m_code = string.Empty;
		protected string m_item_id = string.Empty;

		/// <summary>
		/// Receipt checks retry up to MAX_RETRIES times, waiting RETRY_WAIT_IAP seconds between
		/// attempts.
		/// </summary>
		public GCIAPVerifier() : base(){
			//set retries to be high
			m_max_retries = MAX_RETRIES;
			m_retry_wait_time = RETRY_WAIT_IAP;

		}


		//properties

		public string ProductId {
			get{ return m_item_id;}
			set{ m_item_id = value;}
		}

		public string Receipt {
			get { return m_receipt;}
			set { m_receipt = value;}
		}

		public int UseCount {
			get { return m_use_count;}
		}

		//GCBaseApiRequestAction Class methods
		protected string generate_code(){

			// Builds "deviceUniqueIdentifier:epochSeconds" and keeps this plain text in m_code for
			// checking the reply. It returns the text encrypted with Manager.EKey. Each call
			// overwrites m_code, so only a reply to the latest request can match.
			StringBuilder sb = new StringBuilder();
			sb.Append(SystemInfo.deviceUniqueIdentifier);
			sb.Append(":" + DateTimeUtils.get_epoch_utc_timestamp());

			//set the code
			m_code = sb.ToString();

			return Crypto.gc_rc4_encrypt(Manager.Instance.EKey, sb.ToString());

		}

		protected override void prep_action ()
		{
			//make sure receipt id is not null
			if(string.IsNullOrEmpty(m_receipt)){
				notify_missing_argument_listeners(MISSING_RECEIPT);
			}

			//properly setup url and body, then call base class...
			m_server_url += STORE_PATH;

			//create the verify object within body
			Hashtable verify = new Hashtable();

			// The body sent is { verify: { receipt, uuid, timestamp, build, product_id, code } }.
			verify[RECEIPT_KEY] = m_receipt;
			verify[UUID_KEY] = Manager.Instance.DeviceId;
			verify[TIMESTAMP_KEY] = DateTimeUtils.get_epoch_utc_timestamp();
			verify[BUILD_KEY] = SystemInfoUtils.GameVersion;
			verify[PRODUCT_KEY] = m_item_id;
			// generate_code must run during prep because it sets the m_code that
			// sub_callback_success compares against.
			verify[CODE_KEY] = generate_code();

			//add to body
			m_body.Add(VERIFY_KEY, verify);

		}

		protected override void sub_callback_success (object data, GCHttpCall response)
		{

			//MiniJSON gives the data as a hashtable
			Hashtable data_action = data as Hashtable;

			//check if its null and return if so
			if(data_action == null){
				GCLogging.log_error("Data was not a hashtable. expecting hashtable.");
				sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}

			//verify sure the verify key is present, its not an important check really
			if(!data_action.ContainsKey(VERIFY_KEY)){
				GCLogging.log_error("verify key is missing.");
				sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}

			//grab verify part within the json data
			data_action = data_action[VERIFY_KEY] as Hashtable;
			
			//cast data to a ,Hashtable
			if(data_action == null){
				GCLogging.log_error("Verify was not a hashtable. expecting hashtable.");
				sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}
			
			GCLogging.log_debug("IAP verify call finished");
			GCLogging.log_debug(HashtableUtils.print_hashtable(data_action));

			//check for code
			if(!data_action.ContainsKey(CODE_KEY)){
				GCLogging.log_error("Code is missing.");
				base.sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}

			//check for status
			if(!data_action.ContainsKey(STATUS_KEY)){
				GCLogging.log_error("status is missing.");
				base.sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}

			//decrypt the code to make sure it is the same that we passed into the json request
			string end_code = Crypto.gc_rc4_decrypt(Manager.Instance.EKey, (string)data_action[CODE_KEY]);
			if(m_code != end_code){
				//the server has returned some garbage
				base.sub_callback_failure(ERROR_POSSIBLE_FORGED, response);
				return;
			}

			//set the internal fields we really care about
			if(data_action.ContainsKey(USE_COUNT_KEY)){
				// Only a string value parses. Any other type, or an unparsable string, sets
				// UseCount to 0.
				Int32.TryParse(data_action[USE_COUNT_KEY] as string, out m_use_count);
			}

			//trigger listeners
			base.sub_callback_success(data_action[STATUS_KEY], response);

		}

		/// <summary>
		/// Reduces every failure to one of the numeric string error codes. GCErrorCodes values
		/// without a case fall through to the string check and end as malformed JSON.
		/// </summary>
		protected override void sub_callback_failure (object error, GCHttpCall response)
		{
			//cast error object to GCErrorCodes
			if(error is GCErrorCodes){

				//check specific values
				GCLogging.log_debug("Checking GCErrorCodes");

				GCErrorCodes code = (GCErrorCodes)error;

				switch(code){
				case GCErrorCodes.MalformedJSON:
					base.sub_callback_failure(ERROR_MALFORMED_JSON, response);
					return;
				case GCErrorCodes.ServerTimeoutUnreachable:
					base.sub_callback_failure(ERROR_SERVER_UNREACHABLE, response);
					return;
				case GCErrorCodes.PossibleForgedResponse:
					base.sub_callback_failure(ERROR_POSSIBLE_FORGED, response);
					return;
				case GCErrorCodes.UknownServerError:
					base.sub_callback_failure(ERROR_SERVER, response);
					return;
				}
			}

			if(!(error is string)){
				GCLogging.log_error("error was not a string.");
				base.sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}

			GCLogging.log_debug("IAP verify call failed");
			GCLogging.log_debug("Error:" + error.ToString());

			int temp = 0;
			// A string error is passed on unchanged only when it parses as an integer, such as
			// "42006".
			if(!Int32.TryParse((string)error , out temp)){
				GCLogging.log_error("string was not an integer");
				base.sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}

			base.sub_callback_failure(error, response);

		}



	}

}
