/*
 * Observable list of Sequence that Plan stores and watches for added and removed sequences.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Welnovel.Panel.Scheduler.Log
{
	public class Sequences : ObservableCollection<Sequence>
	{
	}
}
