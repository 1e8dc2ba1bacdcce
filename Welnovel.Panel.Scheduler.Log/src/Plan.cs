/*
 * Models one scheduler run plan: header fields, a list of sequences and, through them, the events.
 * The plan hooks its Sequences collection and each sequence's Events collection so that the
 * read-only Events property is a flat, live list of every event from every sequence, updated as
 * sequences or events are added and removed. Load and Save move the plan to and from a file
 * through the shared Serializer helper, with Events left out of the XML because it is derived.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Scheduler.Log.Helpers;

namespace Welnovel.Panel.Scheduler.Log
{
	public class Plan : NotifyPropertyChanged
	{
		private string _name;
		private string _file;
		private DateTime _lastEdit;
		private string _connection;
		private string _sampler;
		private string _instrumentSerial;
		private Sequences  _sequences;
		/// <summary>
		/// Only filled by the change handlers below; nothing else adds to it.
		/// </summary>
		private readonly ObservableCollection<Event> _events = new Events();

		public Plan()
		{
			// Goes through the setter instead of the field so the new collection is hooked from
			// the start.
			Sequences = new Sequences();
		}

		public string Name
		{
			get { return _name; }
			set { SetProperty(ref _name, value); }
		}

		public string File
		{
			get { return _file; }
			set { SetProperty(ref _file, value); }
		}

		public DateTime LastEdit
		{
			get { return _lastEdit; }
			set { SetProperty(ref _lastEdit, value); }
		}

		public string Connection
		{
			get { return _connection; }
			set { SetProperty(ref _connection, value); }
		}

		public string Sampler
		{
			get { return _sampler; }
			set { SetProperty(ref _sampler, value); }
		}

		public string InstrumentSerial
		{
			get { return _instrumentSerial; }
			set { SetProperty(ref _instrumentSerial, value); }
		}

		public Sequences Sequences
		{
			get { return _sequences; }
			// Unhook the old collection before swapping so its changes no longer feed Events; the
			// sequences already in the new collection are hooked and their events added.
			set
			{
				if (_sequences != null)
					_sequences.CollectionChanged -= SequencesCollectionChanged;

				SetProperty(ref _sequences, value);

				if (_sequences != null)
				{
					_sequences.CollectionChanged += SequencesCollectionChanged;
					SequencesCollectionChanged(_sequences, new NotifyCollectionChangedEventArgs(
						NotifyCollectionChangedAction.Add, _sequences.ToList()));
				}
			}
		}

		/// <summary>
		/// Unsubscribing before subscribing keeps a sequence that is added again from being hooked
		/// twice and sending every event change twice.
		/// </summary>
		private void SequencesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (var sequence in e.NewItems.OfType<Sequence>())
				{
					sequence.Events.CollectionChanged -= EventsCollectionChanged;
					sequence.Events.CollectionChanged += EventsCollectionChanged;
					// Copies the events the sequence already holds; later additions arrive through
					// EventsCollectionChanged.
					foreach (var @event in sequence.Events)
						Events.Add(@event);
				}
			}

			if (e.OldItems != null)
			{
				foreach (var sequence in e.OldItems.OfType<Sequence>())
				{
					sequence.Events.CollectionChanged -= EventsCollectionChanged;
					foreach (var @event in sequence.Events)
						Events.Remove(@event);
				}
			}
		}

		/// <summary>
		/// Mirrors edits of any one sequence's Events into the flat list; new items are handled
		/// before old ones.
		/// </summary>
		private void EventsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (var @event in e.NewItems.OfType<Event>())
					Events.Add(@event);
			}

			if (e.OldItems != null)
			{
				foreach (var @event in e.OldItems.OfType<Event>())
					Events.Remove(@event);
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public ObservableCollection<Event> Events { get { return _events; } }

		/// <summary>
		/// Returns null when the file does not exist, and an empty Plan when the content cannot be
		/// deserialized. FileShare.ReadWrite lets the file be read while a writer still has it
		/// open.
		/// </summary>
		internal static Plan Load(string fileName)
		{
			if (!System.IO.File.Exists(fileName))
				return null;

			using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				try
				{
					return Serializer.DeserializeFromStream<Plan>(fs);
				}
				catch
				{
				}

				return new Plan();
			}
		}

		public void Save(string fileName)
		{
			// OpenOrCreate keeps any old content, so truncating is needed; otherwise a plan
			// shorter than the previous one would leave stale bytes after the new XML.
			using (var fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
			{
				fs.SetLength(0);
				Serializer.SerializeToStream(this, fs);
				fs.Flush( /* флашим буфера не только .Net, но и системы*/ true);
			}
		}
	}
}
