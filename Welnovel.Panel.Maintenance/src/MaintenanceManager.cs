/*
 * Loads and saves one MaintenanceDevice per instrument serial as a serialized file in a
 * "Maintenance" folder under the log folder. A single lazily created instance captures the
 * SynchronizationContext of the thread that first touches it, and the indexer uses Send to run
 * lookups on that context synchronously. A missing or unreadable file yields a fresh default
 * device. A loaded device is merged with the current default operation list. Because operation
 * descriptions are localized, matching is done against default lists built in every supported
 * culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Welnovel.Converter.Logger;

using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;

namespace Welnovel.Panel.Maintenance
{
    public class MaintenanceManager : NotifyPropertyChanged
    {
        private static MaintenanceManager _instance;
        private readonly SynchronizationContext _syncContext;

        public static MaintenanceManager Instance
        {
            get
            {
                // Created on first access. The constructor captures that thread's
                // SynchronizationContext.
                return _instance ?? (_instance = new MaintenanceManager());
            }
        }

        private MaintenanceManager()
        {
            _syncContext = SynchronizationContext.Current;
        }

        public void Save(MaintenanceDevice device)
        {
            if (!Directory.Exists(MaintenanceFolder))
            {
                Directory.CreateDirectory(MaintenanceFolder);
            }

            Serializer.SerializeToFile(device, GetMaintenanceFileName(device.DeviceSerial));
        }

        public MaintenanceDevice this[String serial, IInstrument instrument]
        {
            get
            {
                MaintenanceDevice device = null;
                if (_syncContext != null)
                {
                    // Send blocks until the lookup has run on the context thread, so device is set
                    // before it is returned.
                    _syncContext.Send(state=> device = GetMaintenanceDevice(serial, instrument), null);
                }
                else
                {
                    device = GetMaintenanceDevice(serial, instrument);
                }

                return device;
            }
        }

        MaintenanceDevice GetMaintenanceDevice(String serial, IInstrument instrument)
        {
            try
            {
                var fileName = GetMaintenanceFileName(serial);
                // Any exception while loading or merging falls back to a new default device. The
                // unreadable file stays until the next Save overwrites it.
                return !File.Exists(fileName) ? MaintenanceDevice.CreateNew(serial, instrument) : Update(Serializer.DeserializeFromFile<MaintenanceDevice>(fileName), instrument);
            }
            catch
            {
                return MaintenanceDevice.CreateNew(serial, instrument);
            }
        }
        
        private static string GetMaintenanceFileName(string serial)
        {
            return Path.Combine(MaintenanceFolder, serial + MaintenanceFileEnding);
        }

        /// <summary>
        /// For each index of the default list, looks for a stored operation whose Description
        /// equals the description at that index in any culture's default list. If one is found, its
        /// text is rewritten in the current culture. If none is found, the default operation is
        /// inserted at that index. The thread culture is changed while the lists are built and is
        /// restored in finally.
        /// </summary>
        private MaintenanceDevice Update(MaintenanceDevice source, IInstrument instrument)
        {
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                var devices = new List<MaintenanceDevice> { MaintenanceDevice.CreateNew(source.DeviceSerial, instrument) };

                // Invariant culture has an empty name, and Path.Combine with it gives the assembly
                // folder itself, which always exists, so it is filtered out. ru-RU is always
                // added.
                foreach (var cultureInfo in GetSupportedCulture().Where(c => !String.IsNullOrEmpty(c.Name)).Concat(new[] { CultureInfo.GetCultureInfo("ru-RU") }).ToArray().Where(ci => ci != currentCulture))
                {
                    PanelThreadHelper.SetCurrentThreadCulture(cultureInfo);
                    devices.Add(MaintenanceDevice.CreateNew(source.DeviceSerial, instrument));
                }

                for (int i = 0; i < devices[0].Operations.Count; i++)
                {
                    var operation = devices[0].Operations[i];
                    // Example: a stored German "X" matches when the German default list has "X" at
                    // index i. It is then renamed to the current-culture text. This relies on
                    // every list from CreateNew having the same length and order.
                    var localDeviceOperation = source.Operations.FirstOrDefault(o => devices.Select(d => d.Operations[i]).Any(lo => lo.Description == o.Description));
                    if (localDeviceOperation == null)
                    {
                        source.Operations.Insert(i, operation);
                    }
                    else
                    {
                        localDeviceOperation.Description = operation.Description;
                        localDeviceOperation.Instruction = operation.Instruction;
                    }
                }

                // GroupBy reads the whole collection into groups before yielding the first, so
                // removing items inside the loop does not disturb enumeration. The first
                // occurrence of each description is kept.
                foreach (var g in source.Operations.GroupBy(o => o.Description))
                {
                    foreach (var maitenanceOperation in g.Skip(1))
                    {
                        source.Operations.Remove(maitenanceOperation);
                    }
                }

                return source;
            }
            finally
            {
                PanelThreadHelper.SetCurrentThreadCulture(currentCulture);
            }
        }

        /// <summary>
        /// Returns cultures that have a subfolder of the same name next to the executing assembly,
        /// the usual layout of satellite resource assemblies.
        /// </summary>
        public IEnumerable<CultureInfo> GetSupportedCulture()
        {
            var currentsCulture =  CultureInfo.GetCultures(CultureTypes.AllCultures);
            var exeLocation = Path.GetDirectoryName(Uri.UnescapeDataString(new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path));
            return currentsCulture.Where(cultureInfo => Directory.Exists(Path.Combine(exeLocation, cultureInfo.Name)));
        }

        static readonly string MaintenanceFileEnding = ".Maintenance.log";
        /// <summary>
        /// A file path is &lt;log folder&gt;/Maintenance/&lt;serial&gt;.Maintenance.log.
        /// </summary>
        static readonly string MaintenanceFolder = Path.Combine(EventsLogger.GetLogFolder(), "Maintenance");
    }
}
