/*
 * Plain data holder for a project's id, display name and identifier, all stored as strings.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Redmine.Net.Api.Internals;

namespace Browser
{
    public class RedmineProject
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Identifier { get; set; }
    }
}
