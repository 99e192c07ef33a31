/*
 * Builds a received-request record from a parsed Hashtable, copying each known key into a string
 * field only when the key exists and holds a string. Nested "from" and "application" tables supply
 * the sender and app details. A missing key, a value of another type, or an argument that is not a
 * Hashtable leaves that field as an empty string instead of failing.
 */
using System.Collections;

/// <summary>
/// A class that represents a received Facebook request
/// </summary>
public class FacebookReceivedRequest {
	public string request_id = string.Empty;
	public string message = string.Empty;
	public string creation_time = string.Empty;
	public string facebook_request_type = string.Empty;
	public string message_data = string.Empty;
	public string sender_id = string.Empty;
	public string sender_name = string.Empty;
	public string from_app_id = string.Empty;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="FacebookReceivedRequest"/> class given a request object's data
	/// </summary>
	/// <param name='request_data'>A Facebook request data object</param>
	public FacebookReceivedRequest(object request_data)
	{
		// A null argument fails this test too, giving an instance whose fields are all empty.
		if (request_data is Hashtable)
		{
			Hashtable request_obj = (Hashtable)request_data;
			
			// Some keys differ from their fields: created_time fills creation_time, type fills
			// facebook_request_type, and data fills message_data.
			if (request_obj.ContainsKey("id") && request_obj["id"] is string)
				this.request_id = (string)request_obj["id"];
			if (request_obj.ContainsKey("message") && request_obj["message"] is string)
				this.message = (string)request_obj["message"];
			if (request_obj.ContainsKey("created_time") && request_obj["created_time"] is string)
				this.creation_time = (string)request_obj["created_time"];
			if (request_obj.ContainsKey("type") && request_obj["type"] is string)
				this.facebook_request_type = (string)request_obj["type"];
			if (request_obj.ContainsKey("data") && request_obj["data"] is string)
				this.message_data = (string)request_obj["data"];
			
			// Example: a "from" table holding only id "5" sets sender_id to "5" and leaves
			// sender_name empty.
			if (request_obj.ContainsKey("from") && request_obj["from"] is Hashtable)
			{
				Hashtable from_obj = (Hashtable)request_obj["from"];
				if (from_obj.ContainsKey("id") && from_obj["id"] is string)
					this.sender_id = (string)from_obj["id"];
				if (from_obj.ContainsKey("name") && from_obj["name"] is string)
					this.sender_name = (string)from_obj["name"];
			}
			
			if (request_obj.ContainsKey("application") && request_obj["application"] is Hashtable)
			{
				Hashtable app_obj = (Hashtable)request_obj["application"];
				if (app_obj.ContainsKey("id") && app_obj["id"] is string)
					this.from_app_id = (string)app_obj["id"];
			}
		}
	}
}
