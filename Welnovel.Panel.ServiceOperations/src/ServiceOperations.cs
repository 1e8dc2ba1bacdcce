/*
 * Keeps one process-wide list of service operations, stored as serialized ".sop" files in a
 * per-application, per-locale folder under common application data. The first read of Instance
 * runs the constructor. It hooks collection changes, and then Load seeds the folder from four
 * embedded operations whose files are missing, deserializes every .sop file and leaves at most one
 * operation selected. Each added operation is watched for IsSelected, so selecting one clears the
 * flag on the others and makes it ActiveOperation. Nothing reaches disk until Save, except
 * RemoveOperation deleting a file. Load and save errors are logged per file, and other failures
 * are swallowed.
 */
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.ServiceOperations.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Collections.Specialized;
using System.IO;
using System.Windows;

namespace Welnovel.Panel.ServiceOperations
{
    public class ServiceOperations : NotifyPropertyChanged
    {
        #region static methods
        /// <summary>
        /// Created on the first read of Instance.
        /// </summary>
        private static ServiceOperations _instance;
        #endregion

        #region internal members
        /// <summary>
        /// Set from the constructor, the selection handler and AddNewOperation.
        /// </summary>
        private ServiceOperation _activeOperation;
        private readonly ObservableCollection<ServiceOperation> _operations = new ObservableCollection<ServiceOperation>();
        private const string OperationExtension = ".sop";
        /// <summary>
        /// Each entry is a serialized operation shipped with the assembly.
        /// PreparePermanentOperations writes it out only when no file with its Id exists, so a file
        /// already on disk is never overwritten by it.
        /// </summary>
        private readonly byte[][] _permanentOperations = {
                                                          Resources.ServiceOperation1,
                                                          Resources.ServiceOperation2,
                                                          Resources.ServiceOperation3,
                                                          Resources.ServiceOperation4
                                                        };
        /// <summary>
        /// Computed once by GetOperationsFolder and reused afterwards.
        /// </summary>
        private static string _operationsFolder;
        #endregion

        #region private methods
        /// <summary>
        /// Builds CommonApplicationData/Welnovel/&lt;entry assembly
        /// name&gt;/ServiceOperations/&lt;locale resource&gt;, caches it and tries to create it.
        /// The path is returned even if creation failed.
        /// </summary>
        private static string GetOperationsFolder()
        {
            if (!String.IsNullOrEmpty(_operationsFolder)) return _operationsFolder;
            Assembly assembly = Assembly.GetEntryAssembly();
            _operationsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
                                             "Welnovel", 
                                             assembly.GetName().Name, 
                                             "ServiceOperations", 
                                             Resources.ServiceOperations_Locale);
            try
            {
                // This does nothing when the folder already exists, so calling it on every first
                // lookup is harmless.
                Directory.CreateDirectory(_operationsFolder);
            }
            catch { }
            return _operationsFolder;
        }

        /// <summary>
        /// The handler must be attached before Load, or the loaded operations would never get their
        /// IsSelected subscription. ActiveOperation is read after Load has cut the selection down
        /// to at most one.
        /// </summary>
        private ServiceOperations()
        {
            _operations.CollectionChanged += OperationsCollectionChanged;
            Load();
            ActiveOperation = _operations.FirstOrDefault(o => o.IsSelected);
        }

        /// <summary>
        /// Keeps PropertyChanged subscriptions in step with membership: added items are subscribed
        /// and removed items are unsubscribed.
        /// </summary>
        private void OperationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                e.NewItems.OfType<ServiceOperation>().ProcessAll(SubscribeItem);
            if (e.OldItems != null)
                e.OldItems.OfType<ServiceOperation>().ProcessAll(UnsubscribeItem);
        }

        private void SubscribeItem(ServiceOperation operation)
        {
            operation.PropertyChanged += OperationPropertyChanged;
        }

        private void UnsubscribeItem(ServiceOperation operation)
        {
            operation.PropertyChanged -= OperationPropertyChanged;
        }

        /// <summary>
        /// Reacts only when an operation turns IsSelected on. Clearing the others re-enters this
        /// handler, but those calls stop early because the flag is then false. The loop runs over
        /// an array snapshot.
        /// </summary>
        private void OperationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsSelected") return;
            var operation = sender as ServiceOperation;
            if (operation == null || !operation.IsSelected) return;
            foreach (ServiceOperation op in _operations.Where(o => o != operation).ToArray())
                op.IsSelected = false;
            ActiveOperation = operation;
        }
        #endregion

        #region public properties
        public static ServiceOperations Instance
        {
            get { return _instance ?? (_instance = new ServiceOperations()); }
        }

        /// <summary>
        /// Callers get a read-only view. Adding and removing go through AddNewOperation and
        /// RemoveOperation.
        /// </summary>
        public IEnumerable<ServiceOperation> Operations
        {
            get { return _operations; }
        }

        public ServiceOperation ActiveOperation
        {
            get { return _activeOperation; }
            set
            {
                SetProperty(ref _activeOperation, value, "ActiveOperation");
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Adding first means the subscription exists when IsSelected is set, so the handler can
        /// deselect the rest. ActiveOperation is still assigned directly. The new operation is only
        /// written to disk by Save.
        /// </summary>
        public ServiceOperation AddNewOperation()
        {
            var operation = new ServiceOperation();
            _operations.Add(operation);
            operation.IsSelected = true;
            ActiveOperation = operation;
            return operation;
        }

        public void RemoveOperation(ServiceOperation operation)
        {
            try
            {
                // Removal also unsubscribes the item through OperationsCollectionChanged. A failed
                // file delete is ignored, so the operation stays removed from the list.
                _operations.Remove(operation);
                try
                {
                    File.Delete(GetOperationFileName(operation));
                }
                catch
                { }
                // The last remaining operation is selected, so the selection handler can make it
                // active. With an empty list nothing is selected.
                operation = _operations.LastOrDefault();
                if (operation == null) return;
                operation.IsSelected = true;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Embedded operations are written out first so the folder scan picks them up like any
        /// other file. A file that fails to deserialize is logged and skipped.
        /// </summary>
        private void Load()
        {
            PreparePermanentOperations();
            foreach (String file in Directory.EnumerateFiles(GetOperationsFolder(), "*" + OperationExtension))
            {
                try
                {
                    _operations.Add(Serializer.DeserializeFromFile<ServiceOperation>(file));
                }
                catch (Exception ex)
                {
                    EventsLogger.Error(this, ex, "{B4EBE957-1C57-43AA-AA2A-A7D7BCC56CAF}");
                }
            }
            // For example, if the second and fourth files loaded with IsSelected set, only the
            // second keeps it. Order follows the file system enumeration.
            var selected = Operations.FirstOrDefault(o => o.IsSelected);
            foreach (ServiceOperation operation in Operations.Where(o => o != selected).ToArray())
                operation.IsSelected = false;
        }

        /// <summary>
        /// Overwrites &lt;Id&gt;.sop for every operation in the list. A failure is logged and the
        /// loop continues with the next one.
        /// </summary>
        public void Save()
        {
            foreach (ServiceOperation operation in _operations)
            {
                try
                {
                    Serializer.SerializeToFile(operation, GetOperationFileName(operation));
                }
                catch (Exception ex)
                {
                    EventsLogger.Error(this, ex, "{FDA728E4-089D-497D-83C5-D2C9089B6E3C}");
                }
            }
        }

        /// <summary>
        /// The file name depends only on Id, so two operations with the same Id share one file.
        /// </summary>
        private static String GetOperationFileName(ServiceOperation operation)
        {
            return Path.Combine(GetOperationsFolder(), operation.Id + OperationExtension);
        }

        /// <summary>
        /// Each embedded operation is deserialized to learn its Id, and its file is written only if
        /// absent. Any error for one entry is dropped silently and the next entry is tried.
        /// </summary>
        private void PreparePermanentOperations()
        {
            foreach (byte[] bytes in _permanentOperations)
            {
                using (var stream = new MemoryStream(bytes))
                {
                    try
                    {
                        ServiceOperation newOperation =
                            Serializer.DeserializeFromStream<ServiceOperation>(stream);
                        if (File.Exists(GetOperationFileName(newOperation)))
                            continue;
                        Serializer.SerializeToFile(newOperation, GetOperationFileName(newOperation));
                    }
                    catch { }
                }
            }
        }
        #endregion
    }
}
