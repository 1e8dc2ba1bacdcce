/*
 * Keeps objects in step with their settings files. Each object is loaded when connected, saved to
 * its file whenever it raises PropertyChanged, and reloaded when a FileSystemWatcher reports a
 * create, change, delete or rename in that file's directory. _dic groups objects by file name,
 * _fileNameDic maps each object back to its file, and a single watcher serves each directory.
 * Saves and reloads run under lock(this), and loads detach the PropertyChanged handler so property
 * changes made by loading don't cause a save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welnovel.CommonSettingsLibrary
{
    public class CSLFileConnector
    {
       /// <summary>
       /// This is looked up with the watcher's FullPath, so a name given to ConnectToFile matches
       /// only when written as the same full path with the same case.
       /// </summary>
       private readonly Dictionary<string, List<IFileConnectorObject>> _dic = new Dictionary<string, List<IFileConnectorObject>>();
        private readonly Dictionary<object, string> _fileNameDic = new Dictionary<object, string>();
        private readonly List<FileSystemWatcher> _watchers = new List<FileSystemWatcher>();
        /// <summary>
        /// Set only while ObjPropertyChanged holds the lock; UpdateAllObjects skips this object.
        /// </summary>
        private object _proceedObject;

        public void ConnectToFile(IFileConnectorObject obj, string fileName)
        {
            List<IFileConnectorObject> list;
            if (!_dic.TryGetValue(fileName, out list))
            {
                list = new List<IFileConnectorObject>();
                _dic[fileName] = list;
            }
            // An object connected again is appended again, and _fileNameDic keeps only its latest
            // file, which is where its saves go.
            list.Add(obj);
            _fileNameDic[obj] = fileName;
            lock (this)
            {
                UpdateObject(obj, fileName);
            }
            CreateWatcherIfNeeded(fileName);
        }

        private void CreateWatcherIfNeeded(string fileName)
        {
            try
            {
                var path = Path.GetDirectoryName(fileName);
                // A name with no directory part, such as a bare "settings.xml", is rejected. The
                // catch below only logs it, so the object stays connected and loaded but
                // unwatched.
                if (string.IsNullOrEmpty(path)) throw new System.Exception(string.Format("Неверное имя фала = {0}", fileName));
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                // The watcher covers every file in the folder; events for files nobody connected
                // find no entry in _dic and are ignored.
                if (_watchers.Any(a => a.Path == path)) return;
                var watcher = new FileSystemWatcher
                                     {
                                         NotifyFilter = NotifyFilters.FileName | NotifyFilters.Attributes | NotifyFilters.LastWrite,
                                         Path = path
                                     };
                watcher.Created += WatcherChanged;
                watcher.Renamed += WatcherRenamed;
                watcher.Changed += WatcherChanged;
                watcher.Deleted += WatcherChanged;
                watcher.EnableRaisingEvents = true;
                _watchers.Add(watcher);
            }
            catch (System.Exception ex)
            {
                CSLStaticLog.Log(ex);
            }
        }

        private void ObjPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                lock (this)
                {
                    _proceedObject = sender;
                    var fn = _fileNameDic[sender];
                    ((IFileConnectorObject)sender).Save(fn);
                    _proceedObject = null;
                }
            }
            catch (System.Exception ex)
            {
                CSLStaticLog.Log(ex);
            }
        }

        private void UpdateAllObjects(string fileName)
        {
            try
            {
                lock (this)
                {
                    List<IFileConnectorObject> list;
                    if (!_dic.TryGetValue(fileName, out list)) return;
                    foreach (var obj in list.Where(a => !ReferenceEquals(a, _proceedObject))) UpdateObject(obj, fileName);
                }
            }
            catch (System.Exception ex)
            {
                CSLStaticLog.Log(ex);
            }
        }

        private void UpdateObject(IFileConnectorObject fileConnectorObject, string fileName)
        {
            try
            {
                // Detaching first and reattaching in finally leaves exactly one subscription,
                // however often an object is reloaded.
                fileConnectorObject.PropertyChanged -= ObjPropertyChanged;
                fileConnectorObject.Load(fileName);
            }
            catch (System.Exception ex)
            {
                CSLStaticLog.Log(ex);
            }
            finally
            {
                fileConnectorObject.PropertyChanged += ObjPropertyChanged;
            }
        }

        private void WatcherChanged(object sender, FileSystemEventArgs e)
        {
            UpdateAllObjects(e.FullPath);
        }

        private void WatcherRenamed(object sender, RenamedEventArgs e)
        {
            // For BaseSettings objects the old path no longer exists, so their Load resets them to
            // defaults.
            UpdateAllObjects(e.OldFullPath);
            UpdateAllObjects(e.FullPath);
        }
    }
}
