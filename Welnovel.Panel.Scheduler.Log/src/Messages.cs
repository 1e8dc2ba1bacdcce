/*
 * XmlInclude lets XmlSerializer write and read SmartMessage items stored in this list of Message.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Welnovel.Panel.Scheduler.Log
{
	[XmlInclude(typeof (Message))]
	[XmlInclude(typeof (SmartMessage))]
	public class Messages : ObservableCollection<Message>
	{
	}
}
