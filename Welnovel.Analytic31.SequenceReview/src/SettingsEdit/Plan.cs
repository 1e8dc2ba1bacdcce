/*
 * Holds a plan: its name, file, last edit time, connection, sampler, instrument serial and its
 * Sequences. Events is an unsaved flat list of the events of every sequence, kept in step by two
 * handlers. One, on the Sequences collection, hooks each sequence's event collection and copies
 * its events in or out. The other, on each hooked event collection, mirrors single adds and
 * removes. Load and Save read and write the plan as XML through XmlSerializer.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model.Helpers;
using System.Collections.Specialized;

namespace Welnovel.Analytic31.SequenceReview.SettingsEdit
{
    public class Plan : NotifyPropertyChanged
    {
        /// <summary>
        /// A field initializer, so the list exists before the constructor's Sequences assignment
        /// starts adding to it; readonly, so the handlers always fill this one instance.
        /// </summary>
        private readonly ObservableCollection<Event> _events = new Events(); 

        public Plan()
        {
            // Goes through the setter, so even a new plan has its Sequences collection hooked and
            // any sequence added later feeds Events.
            Sequences = new Sequences();
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty ( ref _name, value, "Name" );
            }
        }

        private string _file;
        public string File
        {
            get { return _file; }
            set
            {
                SetProperty ( ref _file, value, "File" );
            }
        }

        private DateTime _lastEdit;
        public DateTime LastEdit
        {
            get { return _lastEdit; }
            set
            {
                SetProperty ( ref _lastEdit, value, "LastEdit" );
            }
        }

        private string _connection;
        public string Connection
        {
            get { return _connection; }
            set { SetProperty(ref _connection, value, "Connection"); }
        }

        private string _sampler;
        public string Sampler
        {
            get { return _sampler; }
            set { SetProperty(ref _sampler, value, "Sampler"); }
        }

        private string _instrumentSerial;
        public string InstrumentSerial
        {
            get { return _instrumentSerial; }
            set { SetProperty(ref _instrumentSerial, value, "InstrumentSerial"); }
        }

        private Sequences _sequences;
        public Sequences Sequences
        {
            get { return _sequences; }
            // Unhooks the old collection before replacing it, so changes to a detached collection
            // no longer touch Events. Events already copied from it are not removed here; the
            // sequences already in the new collection are hooked and their events added.
            set
            {
                if (_sequences != null)
                {
                    _sequences.CollectionChanged -= SequencesCollectionChanged;
                }

                SetProperty(ref _sequences, value, "Sequences");

                if (_sequences != null)
                {
                    _sequences.CollectionChanged += SequencesCollectionChanged;
                    // A synthetic Add for the sequences already in the new collection, so their
                    // event collections get hooked and their events copied like those of later
                    // additions.
                    SequencesCollectionChanged(_sequences, new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Add, _sequences.ToList()));
                }
            }
        }

        private void SequencesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var sequence in e.NewItems.OfType<Sequence>())
                {
                    // Unsubscribing first leaves a sequence added again with only one handler,
                    // though its events are still appended to Events again.
                    sequence.Events.CollectionChanged -= EventsCollectionChanged;
                    sequence.Events.CollectionChanged += EventsCollectionChanged;

                    foreach (var @event in sequence.Events)
                    {
                        Events.Add(@event);
                    }
                }
            }
            // A removed sequence is unhooked and each of its events removed once from Events. A
            // Reset, as raised by Clear, carries neither NewItems nor OldItems, so Events keeps
            // its entries then.
            if (e.OldItems != null)
            {
                foreach (var sequence in e.OldItems.OfType<Sequence>())
                {
                    sequence.Events.CollectionChanged -= EventsCollectionChanged;

                    foreach (var @event in sequence.Events)
                    {
                        Events.Remove(@event);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors changes inside one hooked sequence: added events are appended at the end of
        /// Events, not at the sequence's position, and removed ones are taken out; a Replace runs
        /// both branches.
        /// </summary>
        private void EventsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var @event in e.NewItems.OfType<Event>())
                {
                    Events.Add(@event);
                }
            }
            if (e.OldItems != null)
            {
                foreach (var @event in e.OldItems.OfType<Event>())
                {
                    Events.Remove(@event);
                }
            }
        }

        /// <summary>
        /// Not written to XML; its content comes only from the hooked sequences.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public ObservableCollection<Event> Events { get { return _events; } }

        internal static Plan Load(string fileName)
        {
            // Returns null when the file is missing but an empty new Plan when the file exists and
            // cannot be deserialised, so callers can tell the two cases apart.
            if (!System.IO.File.Exists ( fileName ) ) return null;

            // FileShare.ReadWrite lets the file be opened while another handle has it open for
            // writing.
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                try
                {
                    XmlSerializer s = new XmlSerializer(typeof(Plan));
                    return (Plan)s.Deserialize(stream);
                }
                catch
                {
                }

                return new Plan();
            }
        }

        public void Save(string fileName)
        {
          // OpenOrCreate does not truncate, so SetLength(0) empties an existing file first and a
          // shorter plan leaves none of the old content behind.
          using (var stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
            {
                stream.SetLength(0);

                var b = new XmlSerializer(typeof(Plan));
                b.Serialize(stream, this);
                // Flush(true) also flushes the operating system's buffers to disk before the
                // stream closes.
                stream.Flush(true);
            }
        }
    }
}
