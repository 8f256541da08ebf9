/*
 * Sends requests to a web API and turns the JSON replies into objects, writing each URL, posted
 * body and reply into an optional text box. The generic get and post methods build URLs from
 * baseURI and a function name. The plain variants add the comm token held by the shared
 * Program.wuMFR instance as a last path segment, while the NoConnection variants leave it out. A
 * token exists only after activateResp holds an "ok" reply with a device. An error reply saying
 * the account is inactive or blocked clears that shared activateResp, so later calls get a null
 * token until it is set again.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pilot.Utilities;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace PelroNor
{
	//handle webUser API

	public class WebUser
	{
		public string userid = "";
		public string password = "";
		public string baseURI;

		public dynamic activateResp { get; set; }

		/// <summary>
		/// Returns null unless activateResp is set, its status is "ok" and it has a device.
		/// </summary>
		public string getCommToken()
		{
			string token = null;
			if (activateResp != null)
			{
				if (activateResp.status == "ok" && activateResp.device != null)
				{
					token = (string)activateResp.device.comm_token;
				}

			};

			return token;
		}

		protected string MakeRequest(string tempURI, TextBox txtBox)
		{
			Debug.Print(tempURI);
			add_to_textbox(txtBox, string.Format("\r\n{0}\r\n", tempURI));
			string url = tempURI;

			var client = new HttpUtils.RestClient(url);


			var responseValue = client.MakeRequest(txtBox);
			add_to_textbox(txtBox, string.Format("{0}\r\n", responseValue.ToString()));
			return responseValue;
		}
		protected string PostRequest(string tempURI, string postdata, TextBox txtBox)
		{
			string url = tempURI;
			add_to_textbox(txtBox, string.Format("\r\n{0}\r\n", tempURI));
			var client = new HttpUtils.RestClient(url);
			client.Method = HttpVerb.POST;
			// The content type is chosen by URI substring, so ".../activate" is sent as
			// multipart/form-data. A URI containing both "get_report" and "activate" matches
			// get_report first.
			if (tempURI.Contains("get_report"))
				client.ContentType = "application/x-www-form-urlencoded";
			else if (tempURI.Contains("activate"))
				client.ContentType = "multipart/form-data";
			else
				client.ContentType = "application/json";

			client.PostData = postdata;
			add_to_textbox(txtBox, string.Format("{0}\r\n", postdata));
			var responseValue = client.MakeRequest(txtBox);
			add_to_textbox(txtBox, string.Format("{0}\r\n", responseValue.ToString()));
			return responseValue;
		}

		protected string PostFile(string tempURI, string paramName, string fileName, string filePath, TextBox txtBox)
		{
			add_to_textbox(txtBox, string.Format("\r\n{0}\r\n", tempURI));
			var client = new HttpUtils.RestClient();

			// The upload always declares the file as image/png, whatever filePath points to.
			var responseValue = client.HttpUploadFile(tempURI, fileName, filePath, paramName, "image/png");
			add_to_textbox(txtBox, string.Format("{0}\r\n", responseValue.ToString()));
			return responseValue;
		}

		public void add_to_textbox(TextBox txtBox, string text)
		{
			if (txtBox != null)
			{
				// Once the box holds more than 30000 characters it is cleared before appending, so
				// only recent output stays visible.
				if (txtBox.TextLength > 30000)
				{
					txtBox.ResetText();

				}
				txtBox.AppendText(text);
			}
		}
		public static string convertToJson(object data)
		{
			string jsonData = JsonConvert.SerializeObject(data);
			return jsonData;


		}
		public static object convertFromJson(string json)
		{
			return System.Web.Helpers.Json.Decode(json);

		}
		public object getGenericData(TextBox txtBox, string func, string addData)
		{

			string url = string.Format("{0}/{1}/{2}", baseURI, func, Program.wuMFR.getCommToken());

			if (addData != null)
				url = url + addData;

			var responseValue = MakeRequest(url, txtBox);

			dynamic obj = null;
			// A null or empty reply gives null. Any other reply must parse as a JSON object.
			if (responseValue != null && responseValue != "")
			{

				obj = JObject.Parse(responseValue.ToString());

			}

			if (obj != null)
			{
				// Clearing the shared activation makes every later token-based call go out without
				// a valid token until it is activated again.
				if (obj.status == "error" && (((string)obj.message).Contains("is inactive") || ((string)obj.message).Contains("was blocked")))
				{
					Program.wuMFR.activateResp = null;
				}
			}

			return obj;
		}

		public object getGenericDataNoConnection(TextBox txtBox, string func, string addData)
		{

			// Builds the URL without a token, for calls that need no activation.
			string url = string.Format("{0}/{1}", baseURI, func);

			if (addData != null)
				url = url + addData;

			var responseValue = MakeRequest(url, txtBox);

			object obj = null;
			if (responseValue != null && responseValue != "")
			{

				obj = JObject.Parse(responseValue.ToString());

			}

			return obj;
		}


		public object postGenericData(TextBox txtBox, string func, string jsonData)
		{


			// Posts jsonData to the token-bearing URL and applies the same inactive or blocked
			// check as getGenericData.
			string url = string.Format("{0}/{1}/{2}", baseURI, func, Program.wuMFR.getCommToken());

			var responseValue = PostRequest(url, jsonData, txtBox);

			dynamic obj = null;
			if (responseValue != null && responseValue != "")
			{

				obj = JObject.Parse(responseValue.ToString());

			}

			if (obj != null)
			{
				if (obj.status == "error" && (((string)obj.message).Contains("is inactive") || ((string)obj.message).Contains("was blocked")))
				{
					Program.wuMFR.activateResp = null;
				}
			}

			return obj;
		}

		public object postGenericDataNoConnection(TextBox txtBox, string func, string jsonData)
		{


			string url = string.Format("{0}/{1}", baseURI, func);

			var responseValue = PostRequest(url, jsonData, txtBox);

			object obj = null;
			if (responseValue != null && responseValue != "")
			{
				obj = JObject.Parse(responseValue.ToString());
			}

			return obj;
		}
		public object getFile(string url, string filePath)
		{
			Debug.Print(url);

			HttpUtils.RestClient client = new HttpUtils.RestClient();

			var responseValue = client.GetFile(url, filePath);

			object obj = null;
			if (responseValue != null && responseValue != "")
			{
				// Only non-empty replies are logged, tagged with the running module's name, before
				// they are parsed as JSON.
				string logdata = string.Format("[{0}]GetFile Response {1}. ", System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName, responseValue);
				LogUtility.LogEntry(System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName, logdata, "Information");
				obj = JObject.Parse(responseValue.ToString());

			}

			return obj;
		}
	}
}
