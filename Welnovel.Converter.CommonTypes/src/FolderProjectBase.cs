/*
 * Keeps a project's chromatogram list in step with the files of its folder. A FileSystemWatcher
 * started in the constructor reports created, changed and deleted files. Each handler filters by
 * the extension check the subclass supplies and queues its work through ThreadHelper. The queued
 * items share one lock, so adds, replacements and removals run one at a time, and adds and
 * replacements wait with WaitForFile until the file can be read. Close stops the watcher before
 * the base project closes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.CommonTypes
{
    public abstract class FolderProjectBase : ProjectBase
    {
        /// <summary>
        /// Null until RunWatcher creates it, and null again after StopWatcher.
        /// </summary>
        private FileSystemWatcher _fileWatcher;
        /// <summary>
        /// Lock shared by the queued add, change and remove work on the chromatogram list.
        /// </summary>
        private readonly object _sync = new object();

        /// <summary>
        /// The base constructor runs first and supplies the Path that RunWatcher watches.
        /// </summary>
        protected FolderProjectBase(string path) : base(path)
        {
            RunWatcher();
        }

        /// <summary>
        /// The watcher stops first so it raises no more events once the base project has closed.
        /// </summary>
        public override void Close()
        {
            StopWatcher();
            base.Close();
        }

        public abstract bool IsRegisteredExtension(string ext);
        public abstract ChromatogramBase CreateNewChromatogram(string path);

        protected virtual void RunWatcher()
        {
            try
            {
                // With no folder there is no watcher; a folder the watcher rejects is logged by
                // the catch below.
                if (string.IsNullOrEmpty(Path))
                    return;
                if (_fileWatcher == null)
                {
                    _fileWatcher = new FileSystemWatcher(Path) { NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite };
                }
                // Removing each handler before adding it keeps it attached once even when
                // RunWatcher is called again.
                _fileWatcher.Created -= ChromatogramFileCreated;
                _fileWatcher.Created += ChromatogramFileCreated;
                _fileWatcher.Deleted -= ChromatogramFileDeleted;
                _fileWatcher.Deleted += ChromatogramFileDeleted;
                _fileWatcher.Changed -= ChromatogramFileChanged;
                _fileWatcher.Changed += ChromatogramFileChanged;
                _fileWatcher.EnableRaisingEvents = true;

            }
            catch (Exception exc)
            {
                EventsLogger.Error(this, exc, "{58688678-50F8-4438-AFE6-9D8F484CC1EA}");
            }
        }

        /// <summary>
        /// Detaches the handlers and drops the watcher, so a later RunWatcher builds a new one.
        /// Internal access lets a project that aggregates others silence their watchers.
        /// </summary>
        protected internal virtual void StopWatcher()
        {
            if (_fileWatcher == null)
                return;
            _fileWatcher.EnableRaisingEvents = false;
            _fileWatcher.Created -= ChromatogramFileCreated;
            _fileWatcher.Deleted -= ChromatogramFileDeleted;
            _fileWatcher.Changed -= ChromatogramFileChanged;
            _fileWatcher = null;
        }

        private void ChromatogramFileCreated(object sender, FileSystemEventArgs e)
        {
            AddChromatogram(e.FullPath);
        }

        /// <summary>
        /// The checks run on the caller's thread: nothing happens while _chromatograms is null, and
        /// the file must exist and carry a registered extension.
        /// </summary>
        protected void AddChromatogram(string path)
        {
            if (_chromatograms == null)
                return;
            if (!File.Exists(path))
                return;
            var ext = System.IO.Path.GetExtension(path);
            if (!IsRegisteredExtension(ext))
                return;
            // Loading runs in a queued work item under _sync, after WaitForFile, so a file still
            // being written is not read at once.
            ThreadHelper.QueueUserWorkItem(() =>
            {
                try
                {
                    lock (_sync)
                    {
                        WaitForFile(path);
                        CreateChromatogram(path);
                    }
                }
                catch (Exception exc)
                {
                    EventsLogger.Error(this, exc, "{07BFD8E2-1DE0-4AFE-9D7B-9E3515F72E60}");
                }
            });
        }

        private void ChromatogramFileChanged(object sender, FileSystemEventArgs e)
        {
            if (_chromatograms == null)
                return;
            string ext = System.IO.Path.GetExtension(e.FullPath);
            if (!IsRegisteredExtension(ext))
                return;
            ChangeChromatogram(e.FullPath);
        }

        /// <summary>
        /// Replaces the chromatogram whose Path equals path exactly with a freshly read one at the
        /// same index, so the list order is kept. A path that is not yet listed is ignored, and the
        /// old chromatogram is closed before the swap.
        /// </summary>
        protected void ChangeChromatogram(string path)
        {
            ThreadHelper.QueueUserWorkItem(() =>
            {
                lock (_sync)
                {
                    try
                    {
                        ChromatogramBase oldCromatogram = Chromatograms.FirstOrDefault(ch => ch.Path == path);

                        if (oldCromatogram == null)
                            return;
                        ChromatogramBase newChromatogram = CreateNewChromatogram(path);
                        newChromatogram.FromNativeWithDelay(path, null);
                        WaitForFile(path);
                        int ind = Chromatograms.IndexOf(oldCromatogram);
                        oldCromatogram.Close();
                        newChromatogram.ResetPassportData();
                        newChromatogram.ToLigthMode();
                        Chromatograms.RemoveAt(ind);
                        Chromatograms.Insert(ind, newChromatogram);
                    }
                    catch (Exception exc)
                    {
                        EventsLogger.Error(this, exc, "{25F756CB-A0B5-4D2A-BA15-2D5611F3F3BA}");
                    }
                }
            });
        }

        private void ChromatogramFileDeleted(object sender, FileSystemEventArgs e)
        {
            if (_chromatograms == null)
                return;
            RemoveChromatogram(e.FullPath);
        }

        /// <summary>
        /// The extension is checked before queueing, and every listed chromatogram with exactly
        /// this path is removed.
        /// </summary>
        protected void RemoveChromatogram(string path)
        {
            string ext = System.IO.Path.GetExtension(path);
            if (!IsRegisteredExtension(ext))
                return;
            ThreadHelper.QueueUserWorkItem(() =>
            {
                lock (_sync)
                {
                    try
                    {
                        // ToArray snapshots the matches so removing from Chromatograms doesn't
                        // disturb the enumeration.
                        foreach (ChromatogramBase chrmatogram in Chromatograms.Where(ch => ch.Path == path).ToArray())
                        {
                            Chromatograms.Remove(chrmatogram);
                        }
                    }
                    catch (Exception exc)
                    {
                        EventsLogger.Error(this, exc, "{F3B8CB4B-457D-47D7-90B3-CE3E005649B5}");
                    }
                }
            });
        }

        /// <summary>
        /// Returns true once the file opens for reading and is non-empty; it gives up after 10
        /// failed tries, about a second, and returns false. An empty file that opens counts as a
        /// failed try.
        /// </summary>
        protected bool WaitForFile(string path)
        {
            var locked = false;
            var count = 0;
            while (!locked && (count < 10))
            {
                try
                {
                    // FileShare.ReadWrite lets the open succeed while another process still writes
                    // the file, so each try tests for readability and content, not exclusive
                    // access.
                    using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // The using block disposes the stream on continue too, so no handle stays
                        // open between tries.
                        if (fs.Length == 0)
                        {
                            System.Threading.Thread.Sleep(100);
                            count++;
                            continue;
                        }
                    }
                    locked = true;
                }
                catch (Exception)
                {
                    System.Threading.Thread.Sleep(100);
                    count++;
                }
            }
            return locked;
        }

        /// <summary>
        /// Skips a path already listed, compared ignoring case, so a repeated Created event or an
        /// already loaded file adds nothing. The chromatogram is added only if reading succeeds,
        /// and it is selected when its path equals ChromatogramPath.
        /// </summary>
        private void CreateChromatogram(string path)
        {
            if (Chromatograms.Any(ch => ch.Path.Equals(path, StringComparison.CurrentCultureIgnoreCase)))
                return;
            var chromatogram = CreateNewChromatogram(path);
            try
            {
                chromatogram.FromNativeWithDelay(path, null);
                Chromatograms.Add(chromatogram);
                if (chromatogram.Path == ChromatogramPath)
                    chromatogram.IsSelected = true;
            }
            catch (Exception)
            {
            }
        }
    }
}
