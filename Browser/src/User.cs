/*
 * Plain data holder that pairs a user name with a password.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Welnovel.Cryptography;
using Redmine.Net.Api.Internals;

namespace Browser
{
	public class User
	{
		public string Name { get; set; }
		public string Password { get; set; }
	}
}
