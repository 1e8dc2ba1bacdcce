/*
 * Keeps the methods of one device in an observable list and persists them in one of two ways. The
 * first constructor stores one file per method in a folder named after the device id under
 * StorageHelper.RootPath. The second stores them as a single Base64 string in an
 * IPeripheralStorage, keyed by that id. Every method that is loaded or added is subscribed to its
 * change events; in file mode a change queues it in ChangedMethods, and an AsyncRuner writes the
 * queue in the background. Renaming deletes the old file and re-runs the name deduplication that
 * also precedes every full save. Refresh, Add, Remove and ApplyFrom raise OnRefreshed so listeners
 * can re-read Methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.ASCommon.Properties;
using Welnovel.PeripheryPlugin.Common;

using System.Collections.ObjectModel;

namespace Welnovel.Periphery.ASCommon
{
    public class ASMethodStorage<T>
        : INotifyPropertyChanged,
          IMethodStorage
        where T : BasePeripheryMethod, new()
    {
        private String _newMethodStr;

        #region CTOR

        private readonly String _deviceId;
        /// <summary>
        /// Set only by the internal-storage constructor; every file operation checks it first.
        /// </summary>
        private readonly Boolean _isInternal;

        /// <summary>
        /// Applied to every new instance in NewMethod and again to each method in
        /// CheckAllAndCorrect.
        /// </summary>
        internal Action<T> MethodInit;

        public ASMethodStorage(String deviceId, String ext, Action<T> methodInit)
        {
            _deviceId = deviceId;
            Path = GetPath(deviceId);
            Ext = ext ?? String.Empty;
            // Normalizes the extension: null or empty becomes ".", "xml" becomes ".xml", and
            // ".xml" stays as it is.
            if (!Ext.StartsWith("."))
                Ext = "." + Ext;
            // Init ends with Refresh, which reads Path and Ext, so both must be set before it.
            Init(methodInit);
        }

        private void Init(Action<T> methodInit)
        {
            Methods = new ObservableCollection<T>();
            ChangedMethods = new List<T>();
            // AsyncSave is the work this runner performs when AddToSave calls AsyncExecute.
            _asyncRuner = new AsyncRuner(AsyncSave, false, 500L);
            MethodInit = methodInit;
            Refresh();            
        }

        public string GetPath(String deviceId)
        {
            return System.IO.Path.Combine(StorageHelper.RootPath, deviceId);
        }

        public void ApplyFrom(ASMethodStorage<T> methodStorage)
        {
            // Replaces this storage's contents with copies of another storage's methods; null or
            // the same storage does nothing.
            if (methodStorage == null || methodStorage == this)
                return;

            Methods.Clear();

            // In file mode every file with this extension is deleted first, so methods absent from
            // the source do not survive on disk.
            if (!_isInternal && Directory.Exists(Path))
                foreach (var file in GetFiles())
                    File.Delete(file);

            foreach (var method in methodStorage.Methods)
            {
                // Each method is copied through its serialized form into a fresh instance, so the
                // two storages hold distinct method objects.
                var memory = method.ToMemoryStream();
                memory.Position = 0;
                var providedMethod = NewMethod(false);
                providedMethod.FromStream(memory);
                Subscribe(providedMethod);
                Methods.Add(providedMethod);
            }
            // Save deduplicates the names and writes the full set, as files or as the storage
            // string.
            Save();
            CallOnRefresh();
        }

        #endregion

        #region Асинхронное сохранение

        private AsyncRuner _asyncRuner;

        /// <summary>
        /// Drains the queue built by AddToSave, saving each method and then removing it. It
        /// iterates over a copy because the list changes inside the loop, and it holds the lock so
        /// that AddToSave and RemoveMethod wait.
        /// </summary>
        private void AsyncSave(Object value)
        {
            lock (ChangedMethods)
                foreach (var method in ChangedMethods.ToArray())
                {
                    Save(method);
                    ChangedMethods.Remove(method);
                }
        }

        /// <summary>
        /// Список измененных методов, которые будут автоматически сохранятся.
        /// </summary>
        internal List<T> ChangedMethods { get; private set; }

        #endregion
        
        /// <summary>
        /// Every instance comes from here, so MethodInit always runs; the default variant gets the
        /// resource name and the fixed Id "default".
        /// </summary>
        protected T NewMethod(Boolean isDefault)
        {
            var m = new T();
            MethodInit(m);
            if (isDefault)
            {
                m.Name = GetDefaultMethodName();
                m.Id = "default";
            }
            return m;
        }

        protected virtual String GetDefaultMethodName()
        {
            return Resources.ASMethodStorage_NewMethod__По_умолчанию_;
        }

        /// <summary>
        /// Removing each handler before adding it means that a repeated call for the same method
        /// still leaves one handler of each kind.
        /// </summary>
        protected void Subscribe(T method)
        {
            method.PropertyChanged -= MethodPropertyChanged;
            method.PropertyChanged += MethodPropertyChanged;
            method.OnMethodChanged -= method_OnMethodChanged;
            method.OnMethodChanged += method_OnMethodChanged;
        }
        private IEnumerable<String> GetFiles()
        {
            // Only the top folder is searched.
            return Directory.EnumerateFiles(Path, "*" + Ext); //All methods must have the same extention
        }

        #region IMethodStorage<PeripheralMethod> Members

        /// <summary>
        /// Перезапросить все Методы
        /// </summary>
        public void Refresh()
        {
            // Internal mode reloads from the storage string instead of the folder.
            if (_isInternal)
            {
                InternalStorageRefresh();
                return;
            }
            try
            {
                // The list is cleared before the folder check, so a missing folder leaves it
                // empty; the early return still runs the finally block.
                Methods.Clear();
                if (!Directory.Exists(Path))
                    return;

                foreach (var fl in GetFiles())
                {
                    var memory = StorageHelper.LoadFile(fl);
                    // Files for which LoadFile returns null are skipped.
                    if (memory != null)
                    {
                        var method = NewMethod(false);
                        method.FromStream(memory);
                        Methods.Add(method);
                        Subscribe(method);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error stops the loop and is logged; methods already loaded stay in the list.
                StaticLog.Log(ex, false);
            }
            finally
            {
                // Runs on every path out of Refresh, including the early return and the error
                // path.
                CheckEmpty();
                CallOnRefresh();
            }
        }

        /// <summary>
        /// Hook that does nothing here; it runs after each refresh and each RemoveMethod.
        /// </summary>
        protected virtual void CheckEmpty()
        {
        }

        /// <summary>
        /// Удалить Метод
        /// </summary>
        public void Remove(Object method)
        {
            // The cast throws for an object of another type; a null gets through the cast, fails
            // inside RemoveMethod and is logged there.
            RemoveMethod((T)method);
            CallOnRefresh();
        }

        protected virtual String GetNewMethodName()
        {
            return Resources.ASMethodStorage_New_Новый_метод;
        }

        /// <summary>
        /// Создать новый метод с параметрами "По умолчанию". 
        /// Уже добавлен в список
        /// </summary>
        public Object New()
        {
            // The new method gets the new-method name and is corrected, then goes through Add,
            // which may rename it and writes it at once.
            var method = NewMethod(false);
            method.Name =  GetNewMethodName();
            method.CheckAllAndCorrect();
            Add(method);
            return method;
        }

        public Object Create()
        {
            // Unlike New, the instance is not added, subscribed or saved.
            return NewMethod(false);
        }

        /// <summary>
        /// Добавить метод в хранилище для работы с устройством.
        /// Добавленный метод будет автоматически отслеживаться и сохраняться
        /// </summary>
        public void Add(Object methodObj)
        {
            // Anything that is not a T, including null, is ignored without raising an event.
            var method = methodObj as T;
            if (method == null)
                return;

            Methods.Add(method);
            // Deduplication walks the list in order, so existing names win and the appended method
            // gets the suffix; it is saved under that final name before it is subscribed.
            CheckUniqueName();
            Save(method);
            Subscribe(method);
            CallOnRefresh();
        }

        /// <summary>
        /// Получить метод по Id
        /// </summary>
        public Object GetMethodById(String id)
        {
            // Returns the first method with that Id, or null.
            return Methods.FirstOrDefault(a => a.Id == id);
        }

        #endregion

        #region Обработка событий

        public event RefreshedDelegate OnRefreshed;

        private void CallOnRefresh()
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot cause a null call.
            var handler = OnRefreshed;
            if (handler != null)
                handler(this, new EventArgs());
        }

        #endregion

        private void AddToSave(T method)
        {
            // Internal mode never queues; its methods are written only by an explicit Save().
            if (_isInternal) return;
            lock (ChangedMethods)
            {
                // A method already in the queue is not added twice and does not start another run.
                if (ChangedMethods.Contains(method))
                    return;
                ChangedMethods.Add(method);
                _asyncRuner.AsyncExecute(null);
            }
        }

        #region Обработка событий

        void method_OnMethodChanged(BasePeripheryMethod obj)
        {
            AddToSave((T) obj);
        }

        private void MethodPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                // Only PropertyChangedEventArgsEx carries the old name, so the old file is deleted
                // only when the event supplies that name, and only in file mode.
                var args = e as PropertyChangedEventArgsEx;
                if (args != null && !_isInternal)
                    StorageHelper.DeleteFile(GetFullFileName(args.OldValue as String));
                // Re-running deduplication after a rename can change this method's name or
                // others'; afterwards every change, name or not, queues the sender for saving.
                CheckUniqueName();
            }

            AddToSave((T)sender);
        }

        #endregion

        private void CheckUniqueName()
        {
            var files = new List<String>();
            foreach (var method in Methods)
            {
                // Empty names become "_" and other names pass through Utils.MakeFileNameValid;
                // collisions are found case-insensitively and get " (n)" appended. Example: A, a,
                // A become A, a (1), A (2).
                var nm = String.IsNullOrEmpty(method.Name) ? "_" : (Utils.MakeFileNameValid(method.Name));
                var fileName = nm;
                var num = 1;
                while (files.Contains(fileName.ToLowerInvariant()))
                    fileName = String.Format("{0} ({1})", nm, num++);
                method.Name = fileName;
                files.Add(fileName.ToLowerInvariant());
            }
        }

        #region Save

        public void Save()
        {
            if (_isInternal)
            {
                InternalStorageSave();
                return;
            }
            try
            {
                // Creates the folder on the first save.
                if (!Directory.Exists(Path))
                    Directory.CreateDirectory(Path);
                CheckUniqueName();
                foreach (var method in Methods)
                {
                    // Each method is saved on its own, so one failure is logged and the rest are
                    // still written.
                    try
                    {
                        Save(method);
                    }
                    catch (Exception ex)
                    {
                        StaticLog.Log(ex, false);
                    }
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        protected void Save(T method)
        {
            // The file name follows the method's current Name; internal mode writes nothing here.
            if (_isInternal)
                return;
            StorageHelper.SaveToFile(method.ToMemoryStream(), GetFullFileName(method));
        }

        #endregion

        #region IMethodStorage Members

        public ObservableCollection<T> Methods { get; private set; }

        #endregion

        public T GetMethod(String id)
        {
            // Typed counterpart of GetMethodById, with the same first-match rule.
            return Methods.FirstOrDefault(a => a.Id == id);
        }

        public void RemoveMethod(T method)
        {
            try
            {
                Methods.Remove(method);
                // Detaching the handlers stops later edits of the removed object from queuing
                // saves.
                method.PropertyChanged -= MethodPropertyChanged;
                method.OnMethodChanged -= method_OnMethodChanged;
                // Dropping the method from the queue under the same lock keeps the background
                // saver from writing the file again after it is deleted.
                lock (ChangedMethods)
                    ChangedMethods.Remove(method);
                if (_isInternal)
                    return;
                // The file is located by the method's current Name.
                File.Delete(GetFullFileName(method));
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
            finally
            {
                // Runs whether or not the removal succeeded.
                CheckEmpty();
            }
        }

        private String GetFullFileName(String name)
        {
            // Example: the name Test and the Ext .m give Path combined with Test.m.
            return System.IO.Path.Combine(Path, name + Ext);
        }

        private String GetFullFileName(T method)
        {
            // Empty or null names map to "_", the same name CheckUniqueName assigns.
            var nm = String.IsNullOrEmpty(method.Name) ? "_" : (method.Name);
            return GetFullFileName(nm);
        }

        public void CheckAllAndCorrect()
        {
            foreach (var method in Methods)
            {
                // MethodInit runs again before each method checks and corrects itself.
                MethodInit(method);
                method.CheckAllAndCorrect();
            }
        }

        private String _ext;
        public String Ext
        {
            get { return _ext; }
            // Every assignment raises PropertyChanged, even when the value is the same.
            set { _ext = value; OnPropertyChanged("Ext"); }
        }

        private String _path;
        public String Path
        {
            get { return _path; }
            set { _path = value; OnPropertyChanged("Path"); }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        
        #region CTOR internal

        /// <summary>
        /// Path and Ext stay null here, because in this mode every file operation is skipped by the
        /// _isInternal checks.
        /// </summary>
        public ASMethodStorage(String deviceId, IPeripheralStorage storage, Action<T> methodInit)
        {
            _deviceId = deviceId;
            _isInternal = true;
            _storage = storage;
            Init(methodInit);
        }
        #endregion

        private IPeripheralStorage _storage;

        #region Хранение во внутреннем хранилище

        /// <summary>
        /// Строка в хранилище периферии
        /// </summary>
        protected String StorageString { get { return _storage[_deviceId]; } set { _storage[_deviceId] = value; } }

        /// <summary>
        /// Load decodes everything before the list is filled, so a decoding error leaves Methods
        /// empty and is logged.
        /// </summary>
        private void InternalStorageRefresh()
        {
            try
            {
                Methods.Clear();
                foreach (var method in Load(StorageString))
                {
                    Methods.Add(method);
                    Subscribe(method);
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
            finally
            {
                CheckEmpty();
                CallOnRefresh();
            }

        }

        private void InternalStorageSave()
        {
            CheckUniqueName();
            // Deduplicates the names, then replaces the whole stored string with all current
            // methods.
            StorageString = Save(Methods.ToArray());
        }

        private T[] Load(String value)
        {
            // A null or empty string means no methods.
            if (String.IsNullOrEmpty(value))
                return new T[0];
            var res = new List<T>();
            using (var ms = new MemoryStream(Convert.FromBase64String(value)))
            {
                // The layout is Base64 of a stream holding a count followed by that many strings,
                // each a method's own Base64 form.
                var cnt = ms.ReadCount();
                for (var i = 0; i < cnt; i++)
                {
                    var method = NewMethod(false);
                    method.FromBase64String(ms.ReadString(false));
                    res.Add(method);
                }
            }
            return res.ToArray();
        }

        /// <summary>
        /// Mirror of Load: the count first, then each method's Base64 string, and the whole stream
        /// encoded as Base64 again.
        /// </summary>
        private String Save(T[] methods)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteCount(methods.Length);
                for (var i = 0; i < methods.Length; i++)
                    ms.WriteString(methods[i].ToBase64String(), false);
                ms.Position = 0;
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        #endregion
    }
}
