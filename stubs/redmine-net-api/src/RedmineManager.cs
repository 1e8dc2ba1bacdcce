// Stand-in for redmine-net-api's RedmineManager: a client of the Redmine REST API at the host it is given
// (basic authentication, X-Redmine-Switch-User for ImpersonateUser): POST /uploads.xml gives an upload token,
// POST /issues.xml creates an issue.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Redmine.Net.Api.Internals;
using Redmine.Net.Api.Types;

namespace Redmine.Net.Api
{
    public enum MimeFormat
    {
        Xml,
        Json
    }

    public class RedmineManager
    {
        private readonly string _host;
        private readonly NetworkCredential _credential;

        public RedmineManager(string host, string login, string password, MimeFormat mimeFormat = MimeFormat.Xml)
        {
            _host = host.TrimEnd('/');
            _credential = new NetworkCredential(login, password);
        }

        public string ImpersonateUser { get; set; }

        public Upload UploadFile(byte[] data)
        {
            var response = WebApiHelper.Send(CreateRequest("uploads.xml", "application/octet-stream"), data);
            return new Upload { Token = (string)response.Element("token") };
        }

        public T CreateObject<T>(T obj) where T : class, new()
        {
            // This stub handles only Issue and throws for any other type, while redmine-net-api's
            // manager creates many object types.
            var issue = obj as Issue;
            if (issue == null)
                throw new NotSupportedException(typeof(T).Name);
            var response = WebApiHelper.Send(CreateRequest("issues.xml", "application/xml"),
                Encoding.UTF8.GetBytes(issue.ToXml().ToString(SaveOptions.DisableFormatting)));
            issue.Id = (int?)response.Element("id") ?? 0;
            return obj;
        }

        private HttpWebRequest CreateRequest(string path, string contentType)
        {
            var request = (HttpWebRequest)WebRequest.Create(_host + "/" + path);
            request.Method = "POST";
            request.ContentType = contentType;
            request.Headers[HttpRequestHeader.Authorization] = "Basic " +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(_credential.UserName + ":" + _credential.Password));
            if (!string.IsNullOrEmpty(ImpersonateUser))
                request.Headers.Add("X-Redmine-Switch-User", ImpersonateUser);
            return request;
        }
    }
}
