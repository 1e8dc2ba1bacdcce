/*
 * Keeps three 32-bit error words per channel in a shared 12-byte file under the common application
 * data folder, with a named mutex so several processes can read and change it in turn. Writers
 * call Update, which reads the file under the mutex, changes one word, writes the file back and
 * then refreshes the cached copy. Readers use the cached words. A directory watcher restarts a
 * one-shot timer on each change to the file, and the timer's Read loads the file and raises a
 * notification for each word that differs from the cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.GlobalError.Storage.Helpers;
using Timer = System.Threading.Timer;

namespace Welnovel.GlobalError.Storage
{
    /// <summary>
    /// Each member's numeric value is the index of its word in the file and in the cache, and its
    /// name is the property name raised when that word changes.
    /// </summary>
    public enum GlobalErrorOwner
    {
        Panel,
        Analytic,
        AnalogTransmitter
    }

    public class GlobalErrorsBus : NotifyPropertyChanged, IDisposable
    {
        private const int ValuesCount = 3;
        /// <summary>
        /// Three UInt32 words of 4 bytes each make 12 bytes, and a shorter file is treated as
        /// unreadable.
        /// </summary>
        private const int FileLength = ValuesCount*sizeof(UInt32);
        private static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(10);
        private readonly int _channel;
        private readonly string _fileName;
        private readonly Mutex _mutex;
        /// <summary>
        /// Milliseconds the timer waits after the last change event, so a burst of events within
        /// one second leads to a single read.
        /// </summary>
        private const int ReadDelay = 1000;
        private readonly Timer _readingTimer;
        private readonly UInt32[] _values = new UInt32[ValuesCount];
        private readonly FileSystemWatcher _watcher;

        internal GlobalErrorsBus(int channel)
        {
            _channel = channel;

            // For example, channel 2 maps to errors_ch2.txt in the Welnovel\GlobalErrors
            // subfolder.
            _fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Welnovel", "GlobalErrors",
                string.Format("errors_ch{0}.txt", channel));
            // The mutex is named after the file without its extension, for example errors_ch2, so
            // every bus on the same channel locks the same mutex.
            _mutex = new Mutex(false, Path.GetFileNameWithoutExtension(_fileName));
            // Created without a due time, so the timer fires only after FileChanged sets one.
            _readingTimer = new Timer(state => Read());

            try
            {
                string dir = Path.GetDirectoryName(_fileName);
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                // Watches the whole folder because all channels share it, and FileChanged picks
                // out this channel's file.
                _watcher = new FileSystemWatcher(dir);
                _watcher.Changed += FileChanged;
                _watcher.Created += FileChanged;
                _watcher.EnableRaisingEvents = true;
            }
            catch (Exception e)
            {
                // If the watcher can't be set up, _watcher stays null and explicit reads and
                // updates still work.
                EventsLogger.Error(this, e, "{6F2B1C0E-8A43-4E0F-9C1D-2B7E5A9D4C31}");
            }

            // Loads the current words so the getters are valid right after construction.
            Read();
        }

        public int Channel
        {
            get { return _channel; }
        }

        private void FileChanged(object sender, FileSystemEventArgs e)
        {
            if (string.Equals(_fileName, e.FullPath, StringComparison.OrdinalIgnoreCase))
                _readingTimer.Change(ReadDelay, -1);
        }

        private bool EnterLock()
        {
            try
            {
                return _mutex.WaitOne(LockTimeout);
            }
            catch (AbandonedMutexException)
            {
                // The thread still owns an abandoned mutex, so it counts as entered and must still
                // be released.
                return true;
            }
        }

        private UInt32[] ReadFile()
        {
            var items = new UInt32[ValuesCount];
            if (File.Exists(_fileName))
                using (
                    var source = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // A file shorter than 12 bytes yields null, while a missing file falls through
                    // to three zeros.
                    if (source.Length < FileLength) return null;
                    using (var reader = new BinaryReader(source)) for (int i = 0; i < ValuesCount; i++) items[i] = reader.ReadUInt32();
                }
            return items;
        }

        private void WriteFile(UInt32[] values)
        {
            var data = new byte[FileLength];
            // Word i fills bytes i*4 to i*4+3, the same order in which ReadFile reads the words
            // back.
            for (int i = 0; i < ValuesCount; i++) Array.Copy(BitConverter.GetBytes(values[i]), 0, data, i*4, 4);
            using (
                var stream = new FileStream(_fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                stream.Write(data, 0, data.Length);
        }

        private UInt32[] Snapshot()
        {
            lock (_values)
            {
                return (UInt32[]) _values.Clone();
            }
        }

        private void Apply(UInt32[] values)
        {
            var properties = new List<string>();
            // The lock keeps the timer thread and callers from interleaving, and the events are
            // raised after the lock is released.
            lock (_values) for (int i = 0; i < ValuesCount; i++) if (_values[i] != values[i])
            {
                _values[i] = values[i];
                properties.Add(((GlobalErrorOwner)i).ToString());
            }
            if (properties.Count > 0) RaisePropertyChanged(properties.ToArray());
        }

        private void Read()
        {
            UInt32[] values = null;
            // If the mutex isn't obtained within ten seconds, the read is skipped without logging.
            if (!EnterLock()) return;
            try
            {
                values = ReadFile();
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{384099F6-199B-40CE-BD14-249C393964A9}");
            }
            finally
            {
                _mutex.ReleaseMutex();
            }

            // A null result leaves the cache unchanged and raises no events.
            if (values != null) Apply(values);
        }

        public void Update(
            GlobalErrorOwner owner, Func<UInt32, UInt32> change)
        {
            if (!EnterLock())
            {
                EventsLogger.Error(this,
                    new TimeoutException(string.Format("GlobalError bus {0} is locked", _channel)), "{0C5E7D2A-3B91-4F6C-A8E4-71D9B2F05E68}");
                return;
            }
            UInt32[] values;
            try
            {
                // A short file falls back to the cached words, so the other owners' values are
                // kept when writing.
                values = ReadFile() ?? Snapshot();
                int i = (int) owner;
                UInt32 prev = values[i], current = change(prev);
                values[i] = current;
                // Only a real change is written, so an update with no effect leaves the file alone
                // and starts no watcher events.
                if (prev != current)
                {
                    WriteFile(values);
                    LogEntry(owner, prev, current);
                }
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{BDAE28B7-A964-4DB8-A177-DA901D8F6FCF}");
                // After a failure Apply is skipped, so the cache keeps its earlier values.
                return;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }

            // Runs even when this owner's word didn't change, so words written by other processes
            // reach the cache here too.
            Apply(values);
        }

        public void SetBits(GlobalErrorOwner owner, UInt32 bits, bool value)
        {
            // For example, bits 0x4 with value true turns 0x1 into 0x5, and with false turns 0x5
            // into 0x1.
            Update(owner, current => value ? current | bits : current & ~bits);
        }

        private UInt32 Get(GlobalErrorOwner owner)
        {
            lock (_values) return _values[(int) owner];
        }

        private void LogEntry(GlobalErrorOwner owner, UInt32 prevValue, UInt32 currentValue)
        {
        }

        public UInt32 Panel
        {
            get { return Get(GlobalErrorOwner.Panel); }
            // The new word ignores the current one, and writing an equal value changes nothing on
            // disk.
            set { Update(GlobalErrorOwner.Panel, current => value); }
        }

        public UInt32 Analytic
        {
            get { return Get(GlobalErrorOwner.Analytic); }
            set { Update(GlobalErrorOwner.Analytic, current => value); }
        }

        public UInt32 AnalogTransmitter
        {
            get { return Get(GlobalErrorOwner.AnalogTransmitter); }
            set { Update(GlobalErrorOwner.AnalogTransmitter, current => value); }
        }

        public void Dispose()
        {
            if (_watcher != null) _watcher.Dispose();
            _readingTimer.Dispose();
            _mutex.Close();
        }

        private static string GetBin(UInt32 source)
        {
            return Convert.ToString(source, 2).PadLeft(32, '0');
        }

        public const string PanelPropertyName = "Panel";
        public const string AnalyticPropertyName = "Analytic";
        public const string AnalogTransmitterPropertyName = "AnalogTransmitter";
    }
}
