/*
 * A timestamped text entry, plus a subtype that adds an error flag and a source; Same decides
 * whether two entries count as repeats.
 */
using System;
using Welnovel.Panel.Scheduler.Log.Helpers;

namespace Welnovel.Panel.Scheduler.Log
{
	public class Message
	{
		public DateTime Time { get; set; }

		public string Value { get; set; }

        public virtual bool Same(Message other)
		{
            if (other == null)
		        return false;

			return Equals(other.Value, Value);
		}
	}

	public class SmartMessage : Message
	{
		public bool IsError { get; set; }

		public string Source { get; set; }

		/// <summary>
		/// Only another SmartMessage can match, and both Value and Source must be equal; Time and
		/// IsError are ignored.
		/// </summary>
		public override bool Same(Message other)
		{
			var message = other as SmartMessage;
			if (message == null)
				return false;

			return Equals(message.Value, Value) && Equals(message.Source, Source);
		}
	}
}
