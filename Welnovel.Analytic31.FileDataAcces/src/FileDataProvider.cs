/*
 * Loads and saves chromatogram packages and their side files through file-system calls, either
 * synchronously or on background threads. The side files are mass-spectrometry data, polymer data,
 * PDA channel files, MSD search results and PNG previews. Asynchronous loads run on one
 * SingleTask: a new request aborts the running one, and the result arrives through the Loaded
 * event. Asynchronous saves are appended to _saveQueue and handled in order by a single long-lived
 * worker loop started on first use. Each finished save is removed from the queue and reported
 * through Saved. ThreadParam carries each request's inputs and its FinishedDataProviderArgs result
 * between the caller and the worker.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.SearchResult;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.WorkThreads;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Analytic31.FileDataAcces
{
    public class FileDataProvider : IDataProvider
    {
        /// <summary>
        /// Per-request bag passed to the worker threads. Save requests fill the fields copied from
        /// SaveParam; load requests fill Name, Depth, Args and NoMutexGenerator. Info receives the
        /// outcome that callers and event handlers read.
        /// </summary>
        private class ThreadParam
        {
            /// <summary>
            /// Package and addData come from the caller, and the remaining save switches are copied
            /// from SaveParam. Info stays null until InThreadSave fills it.
            /// </summary>
            public static ThreadParam FromSaveParam(SaveParam param, ChromatogramPackage chromatogramPackage,
                                                    AddData addData)
            {
                return new ThreadParam
                           {
                               ChromatogramPackage = chromatogramPackage,
                               AddData = addData,
                               Name = param.Name,
                               CreateNew = param.CreateNew,
                               Force = param.Force,
                               SavePackage = param.SavePackage,
                               SaveMSDSearchResult = param.SaveMSDSearchResult,
                               SaveFormat = param.SaveFormat,
                           };
            }

            public DataFormat SaveFormat { get; internal set; }

            public string Name { get; internal set; }

            public bool CreateNew { get; internal set; }
            
            public bool Force { get; internal set; }
            
            public bool SavePackage { get; internal set; }

            public bool SaveMSDSearchResult { get; internal set; }

            public ChromatogramPackage ChromatogramPackage { get; set; }

            /// <summary>
            /// Set only for loads, from OptionsToDepth; a plain DataProviderArgs yields
            /// FullPackage.
            /// </summary>
            public ChromatogramPackageDepth Depth { get; set; }

            public DataProviderArgs Args { get; set; }
            /// <summary>
            /// Copied from DataProviderArgsEx by SetupNoMutexGenerator and passed on unchanged to
            /// FileDataUtils.Load.
            /// </summary>
            public bool NoMutexGenerator { get; set; }

            /// <summary>
            /// Output slot: InThreadLoad and InThreadSave always assign it before returning,
            /// including on exceptions, so callers can read it without a null check on success or
            /// failure.
            /// </summary>
            public FinishedDataProviderArgs Info { get; set; }

            public AddData AddData { get; set; }
        }

        /// <summary>
        /// One task object for loads; AsyncLoad locks on it so the abort-then-run sequence of two
        /// callers cannot interleave.
        /// </summary>
        private readonly SingleTask _loader;
        private readonly SingleTask _saver;
        /// <summary>
        /// Lock object guarding IsSaverRunning, so that two concurrent first saves start only one
        /// worker loop.
        /// </summary>
        private readonly object _saverRunning = new object();

        /// <summary>
        /// Pending save requests in arrival order; every read and write goes through
        /// lock(_saveQueue). An entry stays in the list while it is being saved and is removed
        /// afterwards by InThreadSaveComplited.
        /// </summary>
        private readonly List<ThreadParam> _saveQueue;
        /// <summary>
        /// Set once by RunSaverEx when the worker loop starts; after that, RunSaverEx only returns
        /// because the loop keeps draining the queue.
        /// </summary>
        private bool IsSaverRunning
        {
            get;
            set;
        }

        public event DataAction Loaded;

        public event DataAction Saved;

        public FileDataProvider()
        {
            _loader = new SingleTask("Loader");
            _saver = new SingleTask("Saver");
            _saveQueue = new List<ThreadParam>();
        }

        public void AsyncLoad(String providerInfo, DataProviderArgs args)
        {
            // Held for the whole method, so BeforeLoad, the abort and the new Run happen as one
            // step per caller.
            lock(_loader)
            {
                OnBeforeLoad();

                // Only DataProviderArgsEx carries LoadOptions; any other args, including null,
                // load the full package.
                var depth = args is DataProviderArgsEx ? OptionsToDepth(((DataProviderArgsEx)args).LoadOptions) : ChromatogramPackageDepth.FullPackage;
                // A newer request wins: the running load is aborted and its abort callback reports
                // IsAborted through Loaded.
                if (_loader.IsRunning)
                {
                    _loader.Abort();
                }

                // When the file is missing, no thread starts. Loaded is raised synchronously on
                // the caller's thread with a FileNotFoundException, still inside the lock.
                if(File.Exists(FileDataUtils.GetFileNameFromProviderInfo(providerInfo)))
                {
                    var threadParam = new ThreadParam
                    {
                        Name = providerInfo,
                        Depth = depth,
                        Args = args,
                    };

                    SetupNoMutexGenerator(threadParam, args as DataProviderArgsEx);
                    // The third callback runs on abort or timeout and builds a fresh ThreadParam.
                    // The aborted request's partial Info is never reported; handlers get an
                    // "Aborted" exception with IsAborted set instead.
                    _loader.Run(threadParam, param => InThreadLoad((ThreadParam)param), param => InThreadLoadComplited((ThreadParam)param), (sender, o, timeOut) => InThreadLoadComplited
                        (
                            new ThreadParam
                            {
                                Info = new FinishedDataProviderArgs
                                    {
                                        Exception = new Exception("Aborted"),
                                        Name = providerInfo,
                                        ShortName = FileDataUtils.GetShortNameFromProviderInfo(providerInfo),
                                        Args = args,
                                        IsAborted = true
                                    }
                            })
                    );
                }
                else
                {
                    InThreadLoadComplited
                        (
                            new ThreadParam
                            {
                                Info = new FinishedDataProviderArgs
                                    {
                                        Exception = new FileNotFoundException(providerInfo),
                                        Name = providerInfo,
                                        Args = args
                                    }
                            }
                        );

                }
            }
        }

        /// <summary>
        /// Synchronous counterpart of AsyncLoad: no BeforeLoad, no Loaded event, no file-existence
        /// check. A missing file surfaces as the Exception inside the returned args.
        /// </summary>
        public FinishedDataProviderArgs Load(String providerInfo, DataProviderArgs args)
        {
            var depth = args is DataProviderArgsEx ? OptionsToDepth(((DataProviderArgsEx)args).LoadOptions) : ChromatogramPackageDepth.FullPackage;
            var param = new ThreadParam
                            {
                                Name = providerInfo,
                                Depth = depth,
                                Args = args
                            };
            SetupNoMutexGenerator(param, args as DataProviderArgsEx);
            InThreadLoad(param);
            // Safe to dereference because InThreadLoad assigns Info in its finally block.
            // ShortName is filled only here; the async path leaves it unset on success.
            param.Info.ShortName = FileDataUtils.GetShortNameFromProviderInfo(providerInfo);
            return param.Info;
        }

        /// <summary>
        /// Leaves NoMutexGenerator false when the args are not the extended type.
        /// </summary>
        private void SetupNoMutexGenerator(ThreadParam param, DataProviderArgsEx args)
        {
            if(args == null)
            {
                return;
            }

            param.NoMutexGenerator = args.NoMutexGenerator;
        }

        /// <summary>
        /// Maps a load option to a combination of ChromatogramPackageDepth flags. Any option that
        /// is not listed, and the default, fall back to FullPackage.
        /// </summary>
        private ChromatogramPackageDepth OptionsToDepth(LoadOptions options)
        {
            switch (options)
            {
                // Both marker variants return the same flags, Markers and Samples included.
                // Example: MainChromatogramWithMarker gives MainChromatogram, ChanneslProperties,
                // Peaks, Markers and Samples.
                case LoadOptions.MainChromatogram:
                case LoadOptions.MainChromatogramWithMarker:
                    return ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties |
                           ChromatogramPackageDepth.Peaks | ChromatogramPackageDepth.Markers | ChromatogramPackageDepth.Samples;
                case LoadOptions.MainChromatogramForCache:
                    // The cache keeps the main chromatogram without its data.
                    return ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties |
                           ChromatogramPackageDepth.Peaks;
                // Passport loads read only the main chromatogram, without channel properties or
                // peaks.
                case LoadOptions.MainChromatogramForPassport:
                case LoadOptions.Passport:
                    return ChromatogramPackageDepth.MainChromatogram;
                default:
                    return ChromatogramPackageDepth.FullPackage;
            }
        }

        public Object LoadMSDData(String providerInfo)
        {
            var msdata = MSDataUtils.LoadFromFile(Utils.UnPrefix(providerInfo), (ex) => StaticLog.Log(ex, false));
            return msdata;
        }

        private String GetPreviewFileName(String providerInfo)
        {
            return ProjectManager.GetPreviewFileName(Utils.UnPrefix(providerInfo));
        }

        /// <summary>
        /// Returns null when there is no preview name, no file, or any failure while opening the
        /// image.
        /// </summary>
        public Bitmap LoadPreview(String providerInfo)
        {
            try
            {
                var fileName = GetPreviewFileName(providerInfo);
                if(string.IsNullOrEmpty(fileName))
                {
                    return null;
                }

                if(!File.Exists(fileName))
                {
                    return null;
                }

                return new Bitmap(fileName);
            }
            catch (Exception)
            {
                return null;
            }
            
        }

        public bool CheckPreview(String providerInfo)
        {
            var fileName = GetPreviewFileName(providerInfo);
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            return File.Exists(fileName);
        }

        /// <summary>
        /// Writes under TryImpersonate. An empty preview name skips the save silently.
        /// </summary>
        public void SavePreview(String providerInfo, Bitmap bitmap)
        {
            var fileName = GetPreviewFileName(providerInfo);
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            using (SecureUser.TryImpersonate())
            {
                // Any existing preview is removed first, so the new PNG replaces it completely.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                bitmap.Save(fileName, ImageFormat.Png);
            }
        }

        private static String GetPolymerFileName(String fileName)
        {
            return Path.ChangeExtension(fileName, ".polymer");
        }

        /// <summary>
        /// Fills param.Info whatever happens. Failures of the main package load go into
        /// info.Exception instead of propagating, which lets the async callback always report
        /// through Loaded.
        /// </summary>
        private void InThreadLoad(ThreadParam param)
        {
            // A null Args is replaced by a DataProviderArgs bound to this provider, so handlers
            // always receive non-null Args.
            var info = new FinishedDataProviderArgs
                           {
                               Args = param.Args ?? new DataProviderArgs(this),
                               CreateNew = false
                           };
            try
            {
                info.Name = param.Name;
                var chromatogramPackage = FileDataUtils.Load(param.Name, param.Depth, param.NoMutexGenerator);
                info.ChromatogramPackage = chromatogramPackage;
                // Mass spectra, polymer data, detector channels and search results are read only
                // with the full package.
                if(param.Depth == ChromatogramPackageDepth.FullPackage)
                {
                    var fileName = FileDataUtils.GetFileNameFromProviderInfo(param.Name);
                    info.MSDData = LoadMSDData(fileName);
                    info.PolymerData = FileDataUtils.LoadData(GetPolymerFileName(fileName));
                    LoadPDAChannels(fileName, info);

                    // A failed search-result read only clears MSDSearchResult. The package and the
                    // other side data loaded above are still reported as a success.
                    try
                    {
                        info.MSDSearchResult = FileDataUtils.LoadMSDSearchResult(fileName);
                    }
                    catch (Exception)
                    {
                        info.MSDSearchResult = null;
                    }
                }
                param.Info = info;
            }
            catch (Exception exception)
            {
                info.Exception = exception;
            }
            finally
            {
                param.Info = info;
            }
        }

        /// <summary>
        /// Reads the 3D channel files in the order of GetAllChannel3DExtension. Channels3D stays
        /// null when none is found.
        /// </summary>
        private void LoadPDAChannels(string fileName, FinishedDataProviderArgs args)
        {
            List<FixChannel3D> channels = null;
            foreach (var extension in FileDataUtils.GetAllChannel3DExtension())
            {
                var fileNameChannel = Path.ChangeExtension(fileName, extension);
                // The first missing file ends the scan. Example: if only the first two channel
                // files exist, two channels load and later extensions are not tried.
                if (!File.Exists(fileNameChannel))
                {
                    return;
                }

                using (FileStream stream = new FileStream(fileNameChannel, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var channel = PDAWork.LoadFromStream(stream);
                    // A stream that PDAWork cannot parse also ends the scan. Channels read before
                    // it are kept.
                    if (channel == null)
                    {
                        return;
                    }

                    // The list is created and attached lazily, so Channels3D is null rather than
                    // empty when no channel loaded.
                    if (channels == null)
                    {
                        channels = new List<FixChannel3D>();
                        args.Channels3D = channels;
                    }

                    channels.Add(channel);
                }
            }
        }

        /// <summary>
        /// A null or empty list writes nothing. Otherwise channel i goes to the file named by
        /// GetPDAExtension(i), under impersonation.
        /// </summary>
        public void SavePDAChannels(String providerString, List<FixChannel3D> channels)
        {
            if(channels == null || !channels.Any())
            {
                return;
            }

            var fileName = FileDataUtils.GetFileNameFromProviderInfo(providerString);
            int channelCounter = 0;
            using (SecureUser.TryImpersonate())
            {
                foreach (var channel in channels)
                {
                    // Channel numbers start at 0 and follow list order, matching the order
                    // LoadPDAChannels reads them back. Create truncates an existing file, so no
                    // old bytes remain after a shorter new channel.
                    using (FileStream stream = new FileStream(Path.ChangeExtension(
                        fileName, FileDataUtils.GetPDAExtension(channelCounter++)), FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        PDAWork.SaveToStream(channel, stream);
                    }
                }
            }
        }

        /// <summary>
        /// Reloads chromatograms whose files changed after they were last accessed, working in the
        /// chromatograms directory of the package's file. Returns true if any entry was replaced or
        /// removed. Failures on one chromatogram are ignored and the loop moves on.
        /// </summary>
        public static bool CheckCache(ChromatogramPackage package, Func<bool> cancel)
        {
            var result = false;
            // Each chromatogram is looked up by bare file name inside this directory, not by the
            // path it was loaded from.
            var directoryName = FileDataUtils.CorrectToCromatogramsPath(Path.GetDirectoryName(FileDataUtils.GetFileNameFromProviderInfo(package)));
            var newPackages = new Dictionary<int, Chromatogram.Model.Chromatogram>();
            var remove = new List<Chromatogram.Model.Chromatogram>();
            for (var i = 0; i < package.Chromatograms.Count; i++)
            {
                try
                {
                    // Cancelling returns false before any replacement or removal is applied to the
                    // package.
                    if(cancel())
                    {
                        return false;
                    }
                    var chromatogram = package.Chromatograms[i];
                    // The provider string is preferred; the chromatogram's own file name is used
                    // when that yields null.
                    var fileName = FileDataUtils.GetFileNameFromProviderInfo(chromatogram.Provider) ?? chromatogram.GetFileName();
                    if(string.IsNullOrEmpty(fileName))
                    {
                        continue;
                    }
                    
                    fileName = Path.GetFileName(fileName);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        continue;
                    }

                    fileName = Path.Combine(directoryName, fileName);
                    var lastWriteTime = File.GetLastWriteTimeUtc(fileName);
                    // Reloads only when the file on disk is newer (UTC write time) than the
                    // chromatogram's last access time.
                    if (chromatogram.GetLastAccesTime() < lastWriteTime)
                    {
                        var diskPackage = FileDataUtils.Load(fileName, ChromatogramPackageDepth.FullPackage);
                        if (diskPackage != null)
                        {
                            // A reloaded chromatogram whose Purpose differs is dropped from the
                            // package instead of swapped in.
                            if (chromatogram.Purpose != diskPackage.Chromatogram.Purpose)
                            {
                                remove.Add(chromatogram);
                            }
                            else
                            {
                                newPackages[i] = diskPackage.Chromatogram;    
                            }                            
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Replacements go by index and are applied before removals, so the indices recorded in
            // the loop still point at the right entries. Removing first would shift them.
            foreach (var newChromatogram in newPackages)
            {
                result = true;
                package.Chromatograms[newChromatogram.Key] = newChromatogram.Value;
            }

            foreach(var r in remove)
            {
                result = true;
                package.Chromatograms.Remove(r);
            }

            return result;
        }

        /// <summary>
        /// Raises Loaded on whichever thread finished the load. Here and in the other raisers, the
        /// delegate is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot cause a null reference.
        /// </summary>
        private void InThreadLoadComplited(ThreadParam param)
        {
            var local = Loaded;
            if (local != null)
            {
                local(this, param.Info);
            }
        }

        public event StartAction BeforeLoad;
        private void OnBeforeLoad()
        {
            var local = BeforeLoad;
            if (local != null)
            {
                local(this);
            }
        }

        public event StartAction BeforeSave;
        private void OnBeforeSave()
        {
            var local = BeforeSave;
            if (local != null)
            {
                local(this);
            }
        }

        /// <summary>
        /// Fake saves return without raising BeforeSave or Saved. Other requests raise BeforeSave
        /// on the caller's thread, are queued, and are saved later by the worker.
        /// </summary>
        public void AsyncSave(ChromatogramPackage chromatogramPackage, AddData addData, SaveParam param)
        {
            if(IsFakeSave(chromatogramPackage, param))
            {
                return;
            }
            
            OnBeforeSave();
            var threadParam = ThreadParam.FromSaveParam(param, chromatogramPackage, addData);
            // The in-record check and the enqueue happen under the queue lock, so the worker never
            // sees a request that was rejected.
            lock (_saveQueue)
            {
                // A chromatogram still being recorded is not written unless Force or
                // SaveMSDSearchResult is set. Saved is raised immediately with an exception and
                // nothing is queued.
                if (chromatogramPackage.Chromatogram.GetInRecord() && !param.Force && !param.SaveMSDSearchResult)
                {
                    threadParam.Info = new FinishedDataProviderArgs{Exception = new Exception(Chromatogram.Model.Properties.Resources.FileDataProvider_AsyncSave_Мнимое_сохранение)};
                    var local = Saved;
                    if (local != null)
                    {
                        local(this, threadParam.Info);
                    }
                    return;
                }
                _saveQueue.Add(threadParam);
            }
            RunSaverEx();
        }

        /// <summary>
        /// Queues a save of additional data with no package; an Empty parameter set does nothing.
        /// </summary>
        public void AsyncSave(AddData addData, SaveParam param)
        {
            if(param.Empty)
            {
                return;
            }
            OnBeforeSave();
            ThreadParam threadParam = ThreadParam.FromSaveParam(param, null, addData);
            lock (_saveQueue)
            {
                _saveQueue.Add(threadParam);
            }
            RunSaverEx();
        }

        /// <summary>
        /// Returns true when there is nothing to write: no package or no provider. With Empty
        /// parameters it is true only when the provider equals the marker string; otherwise the
        /// caller's IsFakeSave flag decides.
        /// </summary>
        private static bool IsFakeSave(ChromatogramPackage chromatogramPackage, SaveParam param)
        {
            if (chromatogramPackage == null)
            {
                return true;
            }

            if (chromatogramPackage.Chromatogram.Provider == null)
            {
                return true;
            }

            return param.Empty ? chromatogramPackage.Chromatogram.Provider == "This chromatogram is need to be saved" : param.IsFakeSave;
        }

        /// <summary>
        /// Synchronous save on the caller's thread. No BeforeSave or Saved event, no queue, and no
        /// in-record check. Returns null for fake saves.
        /// </summary>
        public FinishedDataProviderArgs Save(ChromatogramPackage chromatogramPackage, AddData addData, SaveParam param)
        {
            if(IsFakeSave(chromatogramPackage, param))
            {
                return null;
            }
            
            var threadParam = ThreadParam.FromSaveParam(param, chromatogramPackage, addData);
            InThreadSave(threadParam);
            return threadParam.Info;
        }

        public FinishedDataProviderArgs Save(AddData addData, SaveParam param)
        {
            if(param.Empty)
            {
                return null;
            }
            ThreadParam threadParam = ThreadParam.FromSaveParam(param, null, addData);
            InThreadSave(threadParam);
            return threadParam.Info;
        }

        private void RunSaver()
        {
            lock (_saveQueue)
            {
                if (_saveQueue.Any())
                {
                    _saver.Run(_saveQueue.First(), param => InThreadSave((ThreadParam)param), param => InThreadSaveComplited((ThreadParam)param));
                }
            }
        }

        /// <summary>
        /// Starts the draining loop on the first call only. Later calls only rely on the running
        /// loop to pick up the entries they queued.
        /// </summary>
        private void RunSaverEx()
        {
            lock (_saverRunning)
            {
                if (!IsSaverRunning)
                {
                    IsSaverRunning = true;
                    _saver.Run(null, a => InThreadSaveEx());
                }
            }
        }

        /// <summary>
        /// Writes the package, then the MSD search result and polymer data. Every exception is
        /// captured in info, so Info is always set.
        /// </summary>
        private void InThreadSave(ThreadParam param)
        {
            var info = new FinishedDataProviderArgs
                           {
                               CreateNew = param.CreateNew
                           };
            // In read-only mode nothing is written unless CreateNew or Force is set. Info is
            // returned without an Exception, just as a successful save would be.
            if(RunTimeSettings.Instance.ReadOnly && !param.CreateNew && !param.Force)
            {
                info.ChromatogramPackage = param.ChromatogramPackage;
                info.Name = param.Name;
                param.Info = info;
                return;
            }

            try
            {
                using (SecureUser.TryImpersonate())
                {
                    var package = param.ChromatogramPackage;
                    if (package != null)
                    {
                        info.ChromatogramPackage = package;
                        // The returned name, not param.Name, is used to locate the side files
                        // written below.
                        info.Name = FileDataUtils.Save(package, param.Name, param.SaveFormat, param.CreateNew, !param.SavePackage);    
                    }
                    else
                    {
                        info.Name = param.Name;
                    }

                    var addData = param.AddData;
                    if (addData != null)
                    {
                        var msdSearchResult = addData.MSDSearchResult;
                        if (msdSearchResult != null)
                        {
                            // An existing search result is written only when asked for explicitly
                            // or forced.
                            if (param.SaveMSDSearchResult || param.Force)
                            {
                                FileDataUtils.SaveMSDSearchResult(msdSearchResult, info.Name);
                            }
                        }

                        var polymer = addData.Polymer;
                        if(polymer != null)
                        {
                            // The polymer file shares the main file's name with a .polymer
                            // extension, the same path InThreadLoad reads.
                            FileDataUtils.SaveData(polymer, GetPolymerFileName(FileDataUtils.GetFileNameFromProviderInfo(info.Name)));
                        }
                    }
                }
                
            }
            catch (Exception exception)
            {
                info.Exception = exception;
            }
            param.Info = info;
        }

        /// <summary>
        /// Worker loop that never returns. It peeks at the first queued request without removing
        /// it, saves it outside the lock, and leaves the removal to InThreadSaveComplited, so
        /// requests finish in arrival order.
        /// </summary>
        private void InThreadSaveEx()
        {
            while(true)
            {
                ThreadParam param;
                lock(_saveQueue)
                {
                    param = _saveQueue.FirstOrDefault();
                }
                // Empty queue: polls again after 50 ms.
                if(param == null)
                {
                    Thread.Sleep(50);
                }
                else
                {
                    InThreadSave(param);
                    InThreadSaveComplited(param);                    
                }                
            }
        }

        /// <summary>
        /// Removes the first queued entry holding the same package reference, then raises Saved
        /// outside the lock. Example: queue [A(pkg P), B(pkg Q)]; finishing A removes A.
        /// Package-less saves match the first entry whose package is null.
        /// </summary>
        private void InThreadSaveComplited(ThreadParam param)
        {
            lock (_saveQueue)
            {
                // Matching by package keeps this correct because the worker always processes the
                // first entry. The first entry for that package is therefore the one just saved.
                var remote = _saveQueue.FirstOrDefault(a => a.ChromatogramPackage == param.ChromatogramPackage);
                if(remote != null)
                {
                    _saveQueue.Remove(remote);
                }                
            }
            var local = Saved;
            if (local != null)
            {
                local(this, param.Info);
            }
        }
    }
}
