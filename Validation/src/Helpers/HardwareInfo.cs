/*
 * Collects a snapshot of the machine's operating system, CPU, memory, video, disk and printer
 * details as display strings. The constructor that takes a data-store path fills every field in
 * one pass, mostly through WMI queries. GetProperty flattens WMI instances into name/value pairs
 * for the per-device formatters. GetGraphicAdapter and GetSystemDrive set fields as side effects
 * instead of returning them. The public properties just read and write the fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using Welnovel.Account;

namespace Validation.Helpers
{
    [Serializable]
    public class HardwareInfo
    {
        private string _winBuildVersion;
        private string _winName;
        private string _winBitOs;
        private string _computerName;
        private string _workGroupName;
        private string _processor;
        private string _memory;
        private string _graphicAdapter;
        private string _videoMemory;
        private string _screenResolution;
        private string _systemDriveTotal;
        private string _systemDriveFree;
        private string _dataStoreDriveTotal;
        private string _dataStoreDriveFree;
        private string _printerList;

        /// <summary>
        /// Leaves every field null until it is assigned through the properties.
        /// </summary>
        public HardwareInfo() {}

        public HardwareInfo(string dataStore)
        {
            // All steps share one try, so the first exception stops the sequence: every field
            // assigned after the failing step stays null, and nothing is rethrown.
            try
            {
                _winBuildVersion = Environment.OSVersion.ToString();

                ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
                object osName = mos.Get().Cast<ManagementObject>().Select(x => x.GetPropertyValue("Caption")).FirstOrDefault();
                // With no Win32_OperatingSystem instance, FirstOrDefault yields null and the name
                // becomes "Unknown".
                _winName = osName != null ? osName.ToString() : "Unknown";

                // Only two labels exist; any non-64-bit OS is reported as "x32".
                _winBitOs = Environment.Is64BitOperatingSystem ? "x64" : "x32";
                _computerName = Registr.GetRegistrValue(@"SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName", "ComputerName");
                _workGroupName = GetWorkGroup();
                _processor = GetProcessorInfo();
                _memory = GetMemoryInfo();
                _graphicAdapter = GetGraphicAdapter();
                // This step may throw, for example on a null dataStore in ToUpper. In that case
                // the printer list below is never read.
                GetSystemDrive(dataStore);             
                _printerList = GetPrinters();
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }
        }

        /// <summary>
        /// Returns one pair per property for each instance, in instance order. Two processors give
        /// two "Name" pairs, so callers format each device separately. A property whose value is
        /// null is mapped to an empty string rather than skipped.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> GetProperty(string managmentClass) {
            var mos = new ManagementClass(managmentClass);      
            var moc = mos.GetInstances(); 
            // The property list comes from the class definition, so every instance reports the
            // same set of names.
            var props = mos.Properties;	  

            var resultCollection = new List<KeyValuePair<string, string>>();
            foreach (ManagementObject mo in moc) {
                foreach (PropertyData prop in props) {
                    object value = mo.Properties[prop.Name].Value;
                    resultCollection.Add(new KeyValuePair<string, string>(prop.Name, value != null ? value.ToString() : string.Empty));
                }        
            }

            return resultCollection;
        }

        /// <summary>
        /// Returns the Workgroup value of the first Win32_ComputerSystem instance. If that value is
        /// null, the query fails or there is no instance, the exception is logged and the user's
        /// domain name is returned instead.
        /// </summary>
        private string GetWorkGroup() {
            try
            {
                var search = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem");
                var workGroup = new List<string>();
                foreach (ManagementObject info in search.Get())
                {
                    workGroup.Add(info["Workgroup"].ToString());
                }
                return workGroup.First();
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
                return Environment.UserDomainName;
            }
        }

        /// <summary>
        /// Builds one line per recognised key, each prefixed with a localised label. Pairs with
        /// other keys are ignored. With several processors, the lines of each processor follow one
        /// another.
        /// </summary>
        private string GetProcessorInfo()
        {
            var resultCollection = GetProperty("Win32_Processor");
            StringBuilder builder = new StringBuilder();
            foreach (var pair in resultCollection) {             
                if (pair.Key.Equals("Name")) {
                    builder.Append(Validation.Properties.Resources.HardwareInfo_Name + pair.Value + "\n");
                }
                if (pair.Key.Equals("NumberOfCores")) {
                    builder.Append(Validation.Properties.Resources.HardwareInfo_NumberOfCores + pair.Value + "\n");
                }
                if (pair.Key.Equals("CurrentClockSpeed")) {
                    builder.Append(Validation.Properties.Resources.HardwareInfo_CPU_Frequency + pair.Value + "\n");
                }                             
                if (pair.Key.Equals("SocketDesignation")) {
                    builder.Append(Validation.Properties.Resources.HardwareInfo_Socket + pair.Value + "\n");
                }               
                if (pair.Key.Equals("Caption")) {
                    builder.Append(Validation.Properties.Resources.HardwareInfo_Description + pair.Value + "\n");
                }
                if (pair.Key.Equals("ProcessorId")) {
                    // The processor id has a fixed "Id: " label instead of a resource string.
                    builder.Append("Id: " + pair.Value + "\n");
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Sums every module's Capacity in bytes and converts it to gibibytes. Two modules of
        /// 8589934592 bytes give 8 + 8, so the label is followed by " 16". The total is not
        /// rounded: 1610612736 bytes gives 1.5.
        /// </summary>
        private string GetMemoryInfo()
        {
            var resultCollection = GetProperty("Win32_PhysicalMemory");
            StringBuilder builder = new StringBuilder();

            builder.Append(Validation.Properties.Resources.HardwareInfo_Memory);
            double memorySize = 0;
            
            foreach (var pair in resultCollection) {
                if (pair.Key.Equals("Capacity")) {
                    // An empty Capacity, meaning a null WMI value, makes double.Parse throw. The
                    // exception reaches the constructor's catch, so the memory and later fields
                    // stay null.
                    double moduleMemSize = double.Parse(pair.Value);
                    memorySize += moduleMemSize / 1073741824.0;
                }
            }

            builder.Append(" " + memorySize);
            return builder.ToString();
        }

        /// <summary>
        /// Formats name, memory, video mode and refresh rate for each adapter. It also sets
        /// _videoMemory and _screenResolution, so with several adapters those fields hold the
        /// values of the last one. Any parse error is logged and whatever text was built so far is
        /// returned.
        /// </summary>
        private string GetGraphicAdapter()
        {
            var resultCollection = GetProperty("Win32_VideoController");
            StringBuilder builder = new StringBuilder();

            try
            {
                foreach (var pair in resultCollection)
                {
                    if (pair.Key.Equals("Caption")) {
                        builder.Append(Validation.Properties.Resources.HardwareInfo_Name + pair.Value + "\n");
                    }

                    if (pair.Key.Equals("AdapterRAM")) {
                        if (!string.IsNullOrEmpty(pair.Value))
                        {
                            // Bytes are converted to gibibytes and rounded to a whole number, with
                            // midpoint values going to the even neighbour. For example, 2147483648
                            // bytes gives 2 and 536870912 bytes (0.5) gives 0.
                            double ram = Math.Round(double.Parse(pair.Value) / 1073741824.0);
                            builder.Append(Validation.Properties.Resources.HardwareInfo_Memory + ram.ToString() + "\n");
                            // The displayed line uses the current culture, while the stored field
                            // uses the invariant culture.
                            _videoMemory = ram.ToString(CultureInfo.InvariantCulture);
                        }
                        else
                            _videoMemory = "n/a";
                    }

                    if (pair.Key.Equals("VideoModeDescription"))
                    {
                        if (!string.IsNullOrEmpty(pair.Value))
                        {
                            // The text is cut just before the space preceding the last "x", which
                            // drops the colour-depth part. "1920 x 1080 x 4294967296 colors" gives
                            // "1920 x 1080". A fixed prefix is also stripped. A description
                            // without any "x" makes Substring throw, and the catch below handles
                            // it.
                            string videoMode =
                                pair.Value.Substring(0, pair.Value.LastIndexOf("x", StringComparison.Ordinal) - 1)
                                    .Replace("Цвета: ", "");
                            builder.Append(Validation.Properties.Resources.HardwareInfo_VideoMode + videoMode + "\n");
                            _screenResolution = videoMode;
                        }
                        else
                            _screenResolution = "n/a";
                    }

                    if (pair.Key.Equals("CurrentRefreshRate")) {
                        builder.Append(Validation.Properties.Resources.HardwareInfo_ScreenRefreshRate + pair.Value + "\n");
                    }                   
                }
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }
            return builder.ToString();
        }

        /// <summary>
        /// A drive matches only when its root name equals the upper-cased dataStore exactly. "d:\"
        /// matches "D:\", but "d:\data" or "d:" never does. Unmatched fields stay null. Sizes use
        /// whole-number division, so 500107862016 bytes gives "465". If the data store is on C:,
        /// both pairs of fields receive the same values.
        /// </summary>
        private void GetSystemDrive(string dataStore) {
            var dataStoreDrive = dataStore.ToUpper();
            foreach (var drive in DriveInfo.GetDrives()) {
                // The system drive is assumed to be the one whose root is literally "C:\"; no
                // other drive is reported here.
                if (drive.Name.Equals(@"C:\")) {
                    _systemDriveTotal = (drive.TotalSize / (1024 * 1024 * 1024)).ToString((CultureInfo.InvariantCulture));
                    _systemDriveFree = (drive.TotalFreeSpace / (1024 * 1024 * 1024)).ToString((CultureInfo.InvariantCulture));
                }

                if (drive.Name.Equals(dataStoreDrive))
                {
                    _dataStoreDriveTotal = (drive.TotalSize / (1024 * 1024 * 1024)).ToString(CultureInfo.InvariantCulture);
                    _dataStoreDriveFree = (drive.TotalFreeSpace / (1024 * 1024 * 1024)).ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Lists the names of the installed printers, each followed by a newline. With no printers
        /// the result is an empty string.
        /// </summary>
        private string GetPrinters()
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (string prnName in PrinterSettings.InstalledPrinters)
            {
                stringBuilder.Append(prnName + "\n");
            }

            return stringBuilder.ToString();
        }


        public string WinBuildVersion {
            get { return _winBuildVersion; }
            set { _winBuildVersion = value; }
        }

        public string WinName {
            get { return _winName; }
            set { _winName = value; }
        }

        public string WinBitOs {
            get { return _winBitOs; }
            set { _winBitOs = value; }
        }

        public string ComputerName {
            get { return _computerName; }
            set { _computerName = value; }
        }

        public string WorkGroupName {
            get { return _workGroupName; }
            set { _workGroupName = value; }
        }

        public string Processor {
            get { return _processor; }
            set { _processor = value; }
        }

        public string Memory {
            get { return _memory; }
            set { _memory = value; }
        }

        public string GraphicAdapter {
            get { return _graphicAdapter; }
            set { _graphicAdapter = value; }
        }

        public string VideoMemory {
            get { return _videoMemory; }
            set { _videoMemory = value; }
        }

        public string ScreenResolution {
            get { return _screenResolution; }
            set { _screenResolution = value; }
        }

        public string SystemDriveTotal {
            get { return _systemDriveTotal; }
            set { _systemDriveTotal = value; }
        }

        public string SystemDriveFree {
            get { return _systemDriveFree; }
            set { _systemDriveFree = value; }
        }

        public string DataStoreDriveTotal {
            get { return _dataStoreDriveTotal; }
            set { _dataStoreDriveTotal = value; }
        }

        public string DataStoreDriveFree {
            get { return _dataStoreDriveFree; }
            set { _dataStoreDriveFree = value; }
        }

        public string PrinterList {
            get { return _printerList; }
            set { _printerList = value; }
        }

    }

}
