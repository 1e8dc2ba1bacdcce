/*
 * Issues a single HTTP request, GET unless another method is given, with browser-like headers, and
 * returns the whole response body as a string.
 */
using System;
using System.IO;
using System.Net;

namespace Welnovel.AnalogTransmitter.Helpers
{
    public static class HttpPoster
    {
        public static String Post(String url, String method = "GET")
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Accept = "text/html, application/xml;q=0.9, application/xhtml+xml, image/png, image/webp, image/jpeg, image/gif, image/x-xbitmap, */*;q=0.1";
            request.ContentType = "text/html";
            request.UserAgent = "Opera/9.80 (Windows NT 6.1; WOW64) Presto/2.12.388 Version/12.13";

            // GetResponse throws WebException on network failures and error status codes, so
            // callers get an exception rather than an empty result.
            using (var response = request.GetResponse())
            {
                using (var stream = response.GetResponseStream())
                {
                    // A missing response stream yields an empty string.
                    if (stream == null)
                    {
                        return "";
                    }
                    var reader = new StreamReader(stream);
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
