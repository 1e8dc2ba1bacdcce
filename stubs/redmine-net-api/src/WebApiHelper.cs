// Stand-in for redmine-net-api's Redmine.Net.Api.Internals: sends a request body and reads the XML reply.
using System.IO;
using System.Net;
using System.Xml.Linq;

namespace Redmine.Net.Api.Internals
{
    internal static class WebApiHelper
    {
        public static XElement Send(HttpWebRequest request, byte[] body)
        {
            request.ContentLength = body.Length;
            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return XElement.Parse(reader.ReadToEnd());
        }
    }
}

namespace Redmine.Net.Api.Extensions
{
    // Browser's bug collector imports this namespace and uses none of its extensions.
    internal static class RedmineManagerExtensions
    {
    }
}
