/*
 * A plain holder for language and contact strings, with no behaviour.
 */
using System.Xml.Serialization;
using Browser.Helpers;

namespace Browser
{
	public class NavigatorOem
	{
		public string Lang { get; set; }
		public string Company { get; set; }
		public string Email { get; set; }
		public string SupportPhones { get; set; }
		public string Site { get; set; }
	}

}
