/*
 * Plugs into a chromatogram process pipeline to work out the ethanol concentration of a
 * biological-fluid sample and log the result to a database. The plugin registers a report template
 * and saves its file to disk, declares the user-editable settings, and on Run looks up ethanol and
 * propanol peaks in the current chromatogram. It then finds a companion chromatogram in the same
 * folder by number and takes a calibration factor from the package's chromatograms. It combines
 * these into a concentration that is stored on the peak and on the chromatogram. It finally
 * appends one row per run to a database file, which is written from an embedded copy when missing.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using BioliquidAlcoholReport.Properties;
using Path = System.IO.Path;

namespace BioliquidAlcoholReport
{
    /// <summary>
    /// The class is both the process itself and its plugin metadata; Report is a static template
    /// object shared by every instance, so Init and Clear add and remove the same object.
    /// </summary>
    [PluginExport("Rennodex.Chromatogram.BioliquidAlcoholReport.Id")]
    public class BioliquidAlcoholReport : BaseProcess, IPluginInfo, IPluginMetadata
    {
        /// <summary>
        /// Default database location, offered as the initial "DataBase" setting; Run reads the
        /// setting and falls back to this path.
        /// </summary>
        readonly string _dbPath = Path.Combine(Analytic3DataPath.Reports, "Database.mdb");
       
        /// <summary>
        /// Writes the embedded report template to the templates folder only when no file exists
        /// there yet, so an edited template is never overwritten. A failed write is retried inside
        /// the SecureUser.Impersonate(false) scope, and a second failure is swallowed silently.
        /// </summary>
        private static void SaveTemplate()
        {
            var filename = Path.Combine(Analytic3DataPath.Templates, "Welnovel.Analytic31.Calculation.CalculationMiddle",
                string.Concat(Resources.ReportName, ".frx"));

            if (File.Exists(filename))
            {
                return;
            }

            var file = Resources.ReportTemplate;
            var dir = Path.GetDirectoryName(filename);
            try
            {
                if (dir != null && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                File.WriteAllBytes(filename, file);
            }
            catch
            {
                try
                {
                    using (SecureUser.Impersonate(false))
                    {
                        if (dir != null && !Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }

                        File.WriteAllBytes(filename, file);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes the embedded database image to path, replacing any file there, with the same
        /// one-retry pattern as SaveTemplate; returns false only when both attempts throw.
        /// </summary>
        private static bool SaveDataBase(string path)
        {
            var file = Resources.Database;
            var dir = Path.GetDirectoryName(path);
            try
            {
                if (dir != null && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                File.WriteAllBytes(path, file);
                return true;
            }
            catch
            {
                try
                {
                    using (SecureUser.Impersonate(false))
                    {
                        if (dir != null && !Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }

                        File.WriteAllBytes(path, file);
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Doctor, Clinic and DataBase go into settings, while the per-sample fields go into data.
        /// Run later reads each key with the same default, so these keys must stay in step with it.
        /// </summary>
        public void InitSettings(PluginData data, Extras settings)
        {
            SetDescription(settings, Resources.Description);

            AddValue(settings, "Doctor", Resources.Doctor, string.Empty);
            AddValue(settings, "Clinic", Resources.Clinic, string.Empty);
            AddValue(settings, "DataBase", Resources.DataBasePath, _dbPath);

            AddValue(data, "Laborant", Resources.Laborant, string.Empty);
            // "1", "2" and "3" select blood, urine and saliva in Run; any other value leaves the
            // coefficient at 0, which gives a concentration of 0.
            AddValue(data, "BioliquidType", Resources.BioliquidType, "1");
            AddValue(data, "Patient", Resources.Patient, string.Empty);
            AddValue(data, "PatientBirth", Resources.PatientBirth, string.Empty);
            AddValue(data, "DoctorDest", Resources.DoctorDest, string.Empty);
            AddValue(data, "ClinicDest", Resources.ClinicDest, string.Empty);
            AddValue(data, "WithoutISTD", Resources.WithoutISTD, 0);
        }

        private static readonly ReportTemplate Report = new ReportTemplate(Resources.ReportName, Resources.ReportTemplate);

        /// <summary>
        /// Order: settings are declared first, then the template file is ensured on disk, then the
        /// template is registered; the Contains check keeps repeated Init calls from adding it
        /// twice.
        /// </summary>
        public override void Init(PluginData data, Extras settings)
        {
            InitSettings(data, settings);

            SaveTemplate();

            if (!data.ReportTemplates.Contains(Report))
            {
                data.ReportTemplates.Add(Report);
            }
        }

        public override void Clear(PluginData data) 
        {
            if (data.ReportTemplates.Contains(Report))
            {
                data.ReportTemplates.Remove(Report);
            }
        }

        public BioliquidAlcoholReport() : base(Resources.ProcessName)
        {
            Icon = Resources.Plugin_Icon;
            Group = Resources.ProcessGroup;
        }

        PluginUse IPluginInfo.Use => PluginUse.Process;

        /// <summary>
        /// Only analysis chromatograms are processed. Other purposes return before any value is
        /// written.
        /// </summary>
        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            if (data.Package.Chromatogram.Purpose != ChromatogramPurpose.Analysis)
            {
                return;
            }

            Peak etPeakMix = null;
            Peak prPeakMix = null;
            Peak etPeak = null;
            Peak prPeak = null;

            string mixChannelName = string.Empty;
            // Scans every channel; when several peaks share a name the last one found wins, and
            // mixChannelName comes from the channel of the last ethanol peak.
            foreach (Channel ch in data.Package.Chromatogram.Channels)
            {
                foreach (Peak p in ch.Peaks)
                {
                    if (String.Equals(p.Name, Resources.Ethanol, StringComparison.CurrentCultureIgnoreCase))
                    {
                        etPeak = p;
                        mixChannelName = ch.Name;
                    }

                    if (String.Equals(p.Name, Resources.Propanol, StringComparison.CurrentCultureIgnoreCase))
                    {
                        prPeak = p;
                    }
                }
            }

            if (etPeak == null || prPeak == null)
            {
                log.Error(Resources.ErrorNoComponents);
                return;
            }

            // An ethanol peak with no points counts as "not detected": both stored results are
            // zeroed and no database row is written.
            if (etPeak.Points == null)
            {
                log.Warn(Resources.WarnNoEthanol);
                data.Package.Chromatogram.Doubles.Value0 = 0;
                etPeak.Calculation.Concentration.Value = 0;
                return;
            }

            var bioliquidType = GetValue(data, "BioliquidType", "1");
            string bioliquidTypeStr = "";
            double bioliquidTypeKoef = 0.0;
            switch (bioliquidType)
            {
                case "1":
                    bioliquidTypeKoef = 0.95;
                    bioliquidTypeStr = Resources.BioliquidTypeBlood;
                    break;
                case "2":
                    bioliquidTypeKoef = 1.05;
                    bioliquidTypeStr = Resources.BioliquidTypeUrina;
                    break;
                case "3":
                    bioliquidTypeKoef = 1;
                    bioliquidTypeStr = Resources.BioliquidTypeSaliva;
                    break;
            }

            double etMixConcentration = 0;          

            var withoutIstd = GetValue(data, "WithoutISTD", 0);
            // The companion chromatogram is looked for beside the current one. "file:" is stripped
            // so the provider string can be used as a file path.
            var reportFolder = Path.GetDirectoryName(data.Package.Chromatogram.Provider.Replace("file:", ""));
            if (reportFolder == null) return;
            string[] chroms = Directory.GetFiles(reportFolder, "*.chrx");
            // WithoutISTD is formatted to four digits, e.g. 12 becomes "0012.chrx", and the first
            // file whose full path contains that text is taken.
            string chromNumber = string.Concat(withoutIstd.ToString("D4"), ".chrx");
            ChromatogramPackage mixChromatogram = null;
            string mixProvider = chroms.FirstOrDefault(f => f.Contains(chromNumber));
            if (mixProvider == null)
            {
                log.Warn(Resources.ErrorNoChromWithoutISTD);
                return;
            }

            mixChromatogram = ChromatogramPackageSerializer.Deserialize(mixProvider, ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties | ChromatogramPackageDepth.Samples | ChromatogramPackageDepth.Peaks);
            if (mixChromatogram != null)
            {
                foreach (Peak p in mixChromatogram.Chromatogram.Channels.Where(c => c.IsIntegrable).SelectMany(channel => channel.Peaks))
                {
                    if (String.Equals(p.Name, Resources.Ethanol, StringComparison.CurrentCultureIgnoreCase))
                    {
                        etPeakMix = p;
                    }

                    if (String.Equals(p.Name, Resources.Propanol, StringComparison.CurrentCultureIgnoreCase))
                    {
                        prPeakMix = p;
                    }
                }

                // A missing propanol peak in the companion chromatogram gives area 0, which
                // switches to the simple ratio formula below.
                var prMixArea = prPeakMix != null ? prPeakMix.Calculation.Area : 0;

                // If the companion chromatogram has no ethanol peak, the concentration stays 0 and
                // is still written to the chromatogram and the database.
                if (etPeakMix != null)
                {
                    var calibrationFactor = GetCalibrationFactor(data);
                    log.Info($"{Resources.SensitivityCoefficient} = {calibrationFactor:F3}");

                    try
                    {
                        // Example with coefficient 0.95 and factor 2: with areas propanol 400,
                        // ethanol 200 and companion propanol 500, ethanol 100, the result is
                        // 0.95*2/|2-5| = 0.633. Without companion propanol it is 0.95*2*200/400 =
                        // 0.95. Any exception leaves the value at 0.
                        etMixConcentration = prMixArea > 0
                            ? bioliquidTypeKoef * calibrationFactor /
                              Math.Abs(prPeak.Calculation.Area/etPeak.Calculation.Area - prMixArea/etPeakMix.Calculation.Area)
                            : bioliquidTypeKoef*calibrationFactor*etPeak.Calculation.Area/prPeak.Calculation.Area;
                    }
                    catch
                    {
                        // ignored
                    }
                    etPeak.Calculation.Concentration.Value = etMixConcentration;
                }
            }
            else
            {
                log.Warn(Resources.ErrorNoChromWithoutISTD);
                return;
            }

            var clinic = GetValue(settings, "Clinic", string.Empty);
            var clinicDest = GetValue(data, "ClinicDest", string.Empty);
            var doctor = GetValue(settings, "Doctor", string.Empty);
            var doctorDest = GetValue(data, "DoctorDest", string.Empty);
            var laborant = GetValue(data, "Laborant", string.Empty);
            var patient = GetValue(data, "Patient", string.Empty);
            var patientbirth = GetValue(data, "PatientBirth", string.Empty);

            // Nine fields joined by '|' in this order: type code, channel, clinic, clinic
            // destination, doctor, doctor destination, lab worker, patient, birth date.
            data.Package.Chromatogram.Strings.Value0 = $"{bioliquidType}|{mixChannelName}|{clinic}|{clinicDest}|{doctor}|{doctorDest}|{laborant}|{patient}|{patientbirth}";
            data.Package.Chromatogram.Doubles.Value0 = etMixConcentration;
            string path = GetValue(settings, "DataBase", _dbPath);
            // A missing database file is recreated from the embedded copy; if that fails the error
            // is logged and the insert is still attempted.
            if (!File.Exists(path) && !SaveDataBase(path))
            {
                log.Error(Resources.ErrorSaveDataBase);
            }

            var sampleDate = data.Package.Chromatogram.Sample.SamplingDate;
            var analyzeData = data.Package.Chromatogram.AnalyseDate;

            var connectionString = $"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={path};";

            // OLE DB binds '?' placeholders by position, not by name, so the AddWithValue calls
            // below must follow the column list exactly.
            string sqlCommand = "INSERT INTO Patients (Patient, PatientBirth, BioliquidType, Doctor, Laborant, DoctorDest, ClinicDest, SamplingDate, AnalysisDate, Concentration) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

            OleDbConnection conn = new OleDbConnection(connectionString);
            conn.Open();

            OleDbCommand command = new OleDbCommand(sqlCommand, conn);
            command.Parameters.AddWithValue("@Patient", patient ?? string.Empty);
            command.Parameters.AddWithValue("@PatientBirth", patientbirth ?? string.Empty);
            // The localized type name is stored here rather than the "1"/"2"/"3" code.
            command.Parameters.AddWithValue("@BioliquidType", bioliquidTypeStr ?? string.Empty);
            command.Parameters.AddWithValue("@Doctor", doctor ?? string.Empty);
            command.Parameters.AddWithValue("@Laborant", laborant ?? string.Empty);
            command.Parameters.AddWithValue("@DoctorDest", doctorDest ?? string.Empty);
            command.Parameters.AddWithValue("@ClinicDest", clinicDest ?? string.Empty);
            // Dates are stored as text in the current culture's format, and the concentration as
            // text with three decimals.
            command.Parameters.AddWithValue("@SamplingDate", sampleDate.ToString());
            command.Parameters.AddWithValue("@AnalysisDate", analyzeData.ToString());
            command.Parameters.AddWithValue("@Concentration", etMixConcentration.ToString("F3"));
            command.ExecuteNonQuery();
            conn.Close();
        }

        /// <summary>
        /// Sums the listed concentrations of permanent ethanol peaks (factor) and the
        /// propanol/ethanol area ratios (factor2) over every integrable channel of every
        /// chromatogram. It returns their product divided by the number of chromatograms. Example:
        /// two single-channel chromatograms with concentration 1 each and ratios 2 and 3 give 2*5/2
        /// = 5.
        /// </summary>
        private static double GetCalibrationFactor(PluginData data)
        {
            double factor = 0.0;
            double factor2 = 0.0;
            int i = data.Package.Chromatograms.Count;

            // An empty chromatogram list returns 0 instead of dividing by zero.
            if (i < 1)
                return 0.0;

            foreach (Chromatogram chromatogram in data.Package.Chromatograms)
            {
                foreach (Channel channel in chromatogram.Channels.Where(c => c.IsIntegrable))
                {
                    // Channel defaults: with no ethanol peak the divisor is 1, and with no
                    // propanol peak the ratio added is 0.
                    double ethanolArea = 1;
                    double propanArea = 0;

                    foreach (Peak peak in channel.Peaks.Where(p => p.IsPermanent))
                    {
                        // Unlike Run, names are matched here with exact, case-sensitive equality.
                        if (peak.Name == Resources.Ethanol)
                        {
                            factor += peak.Concentration.Value;
                            ethanolArea = peak.Calculation.Area;
                        }
                        if (peak.Name == Resources.Propanol)
                        {
                            propanArea = peak.Calculation.Area;
                        }
                    }
                    factor2 += propanArea / ethanolArea;
                }
            }
            return factor*factor2 / i;
        }
    }
}
