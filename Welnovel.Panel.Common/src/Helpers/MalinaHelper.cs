/*
 * Reads and sets an IP address, a gateway and a GC address on a device over plain HTTP on port
 * 55555. Getters send a GET with a 500 ms timeout and return the response body, or null on any
 * failure. Setters POST the value as a JSON string and log errors instead of throwing. Each
 * property wraps one get/set pair, so every property read is a fresh network call.
 */
using System;
using System.IO;
using System.Net;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Common.Helpers
{
	public class MalinaHelper
	{
		private readonly string _baseUrl;

		public MalinaHelper(IPAddress ipAddress)
		{
			_baseUrl = string.Format("http://{0}:55555/addresshelper/", ipAddress);
			EventsLogger.Warning(this, _baseUrl ?? "");
		}

		public string GetIpAddress()
		{
			return GetResponse("getaddress");
		}
		public string GetGcAddress()
		{
			return GetResponse("getgcaddress");
		}
		public string GetGateway()
		{
			return GetResponse("getgateway");
		}

		public void SetIpAddress(string address)
		{
			Post("setaddress", address);
		}

		public void SetGcAddress(string address)
		{
			Post("setgcaddress", address);
		}

		public void SetGateway(string gateway)
		{
			Post("setgateway", gateway);
		}

		private string GetResponse(string subAddress)
		{
			try
			{
				var webRequest = WebRequest.Create(_baseUrl + subAddress);
				webRequest.Timeout = 500;
				var responseStream = webRequest.GetResponse().GetResponseStream();
				if (responseStream == null)
				{
					return null;
				}

				using (var reader = new StreamReader(responseStream))
				{
					return reader.ReadToEnd();
				}
			}
			catch
			{
				// Any exception, including a timeout or a non-success HTTP status, gives null,
				// which MalinaExists reads as no device.
				return null;
			}
		}

		private void Post(string subAddress, string data)
		{
			try
			{
				var request = WebRequest.Create(_baseUrl + subAddress);
				request.Method = "POST";

				request.ContentType = "application/json";

				using (var sw = request.GetRequestStream())
				{
					using (StreamWriter stream = new StreamWriter(sw))
					{
						stream.Write('\"' + data + '\"');
					} sw.Close();
				}

				using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
				{
					reader.ReadToEnd();
				}
			}
			catch (Exception e)
			{
				// Errors are swallowed here, so a setter gives its caller no sign of failure.
				EventsLogger.Error(this, e, "{e03a0610-d4fa-496c-9cbe-e4221da91884}");
			}
		}

		public bool MalinaExists
		{
			// Each read makes a getaddress request, so it can block for up to the timeout.
			get { return !string.IsNullOrEmpty(IpAddress); }
		}

		public string IpAddress
		{
			get { return GetIpAddress(); }
			set { SetIpAddress(value); }
		}

		public string Gateway
		{
			get { return GetGateway(); }
			set { SetGateway(value); }
		}

		public string GcAddress
		{
			get { return GetGcAddress(); }
			set { SetGcAddress(value); }
		}
	}
}
