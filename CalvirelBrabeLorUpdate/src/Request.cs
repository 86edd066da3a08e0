/*
 * Builds an update query from a host and a product id, each read from the application settings
 * with a built-in fallback, and sends it as an HTTP GET. The reply is read as UTF-8, URL-decoded,
 * and handed to UpdateResponse.Parse if it is not empty. Every member that does the work is
 * static, so no instance state is kept.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using Calvirel.BrabeLor.Utils;
using System.Configuration;

namespace Calvirel.BrabeLor.Update
{
	/// <summary>
	/// Summary description for Request.
	/// </summary>
	public class Request
	{
        private static string SOFTWAREURL = "http://updates.example/";
        private static string PID = "R4093";

		public Request()
		{
		}

        private static string GetUpdateHost()
        {
            string val = ConfigurationManager.AppSettings.Get("update_host");
            // An empty "update_host" setting counts the same as a missing one, so the setting
            // cannot clear the host.
            if (val != null && val.Length > 0)
            {
                return val;
            }

            return SOFTWAREURL;
        }

        private static string GetUpdatePID()
        {
            string val = ConfigurationManager.AppSettings.Get("update_pid");
            if (val != null && val.Length > 0)
            {
                return val;
            }

            return PID;
        }

        public static HttpWebResponse SendHttpWebRequest(string url, int timeout, string username, string password)
        {
            HttpWebRequest webrequest = WebRequest.Create(url) as HttpWebRequest;
            webrequest.Timeout = timeout;
            // GetResponse throws on timeouts and on error status codes, and nothing here catches
            // it, so the caller receives the exception.
            HttpWebResponse response = webrequest.GetResponse() as HttpWebResponse;

            return response;
        }

        private static string SendRequest(string url, int timeout, string username, string password)
		{				
			string str;
			using (HttpWebResponse response = SendHttpWebRequest(url, timeout, username, password))
			using (StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
			{
				str = sr.ReadToEnd();
			}

            // The whole body is decoded after it has been read, so a '+' in the reply becomes a
            // space before the XML is parsed.
            str = HttpUtility.UrlDecode(str);
			
			return str;
		}

        public static UpdateResponse SendSoftwareUpdateRequest(string currentVersion, string username, string password)
        {
            string url = string.Format("{0}?Version={1}&PID={2}", GetUpdateHost(), currentVersion, GetUpdatePID());

            const int t_out = 8000;
            string response = SendRequest(url, t_out, username, password);
            UpdateResponse updateResponse = null;
            if (!String.IsNullOrEmpty(response))
            {
                updateResponse = UpdateResponse.Parse(response);
            }

            return updateResponse;
        }
	}
}
