/*
 * Plain data holder for an account: display name, login, password and an administrator flag.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Redmine.Net.Api.Internals;

namespace Browser
{
    public class RedmineAccount
    {
        public string Name { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }
        
        public bool IsAdmin { get; set; }
    }
}
