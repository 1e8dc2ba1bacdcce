// Stand-in for redmine-net-api's Redmine.Net.Api.Types: the issue, its project/tracker references and uploads,
// written as the Redmine REST API's XML.
using System.Collections.Generic;
using System.Xml.Linq;

namespace Redmine.Net.Api.Types
{
    public class IdentifiableName
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public static T Create<T>(int id) where T : IdentifiableName, new()
        {
            return new T { Id = id };
        }
    }

    public class Upload
    {
        public string Token { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public string Description { get; set; }
    }

    public class Issue
    {
        public int Id { get; set; }
        public IdentifiableName Project { get; set; }
        public IdentifiableName Tracker { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public IList<Upload> Uploads { get; set; }

        internal XElement ToXml()
        {
            var issue = new XElement("issue");
            if (Project != null)
                issue.Add(new XElement("project_id", Project.Id));
            if (Tracker != null)
                issue.Add(new XElement("tracker_id", Tracker.Id));
            issue.Add(new XElement("subject", Subject), new XElement("description", Description));
            if (Uploads != null && Uploads.Count > 0)
            {
                var uploads = new XElement("uploads", new XAttribute("type", "array"));
                foreach (var upload in Uploads)
                    uploads.Add(new XElement("upload",
                        new XElement("token", upload.Token),
                        new XElement("filename", upload.FileName),
                        new XElement("description", upload.Description),
                        new XElement("content_type", upload.ContentType)));
                issue.Add(uploads);
            }
            return issue;
        }
    }
}
