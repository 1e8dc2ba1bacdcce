/*
 * Runs a stored set of combine calculations against the current chromatogram package. Run loads
 * the XML file named by the CombineSettingsName setting from SettingsDir. It fills each
 * calculation's chromatogram-selection parameter with the package's analysis chromatogram numbers
 * and sets ReportOpen to false. It then saves the result as Stream.xml in the same folder and
 * hands that path, the project folder and a copy of the current chromatogram to the host's
 * FillFromCache action. Init builds the settings object that supplies the file name.
 */
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using System;
using System.Linq;

namespace CombineStream
{

    [PluginExport("Rennodex.Chromatogram.CombineStream.Id")]
    public class CombineStream : BaseProcess
    {
        #region Static members
        /// <summary>
        /// Both the input settings files and the Stream.xml written by Run live in this folder.
        /// </summary>
        public static string SettingsDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Welnovel\Analytic31\SpecialCalcs");
        #endregion

        public const string id = "Rennodex.Chromatogram.CombineStream.Process";
        public const string SettingsName = "CombineSettingsName";

        #region Constructors
        public CombineStream()
          : base(Properties.Resources.ProcessName)
        {
            Use = PluginUse.ProcessAndReportGenerator;
            Icon = Properties.Resources.Plugin_Icon;
            Group = Properties.Resources.ProcessGroup;
            Id = id;
        }
        #endregion

        #region Runner
        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            // Same key and default as CombineStreamSettings.CombineSettingsName, so the name set
            // there picks the file read below.
            var settingsName = GetValue<string>(settings, SettingsName, Properties.Resources.SettingsName);
            // Goes two directory levels above the provider path, so C:\Proj\Data\run.dat gives
            // C:\Proj.
            var project = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(Welnovel.Analytic31.CommonClasses.Utils.UnPrefix(data.Package.Chromatogram.Provider)) ?? "");
            var file = System.IO.Path.Combine(SettingsDir, settingsName + ".xml");
            try
            {
                // A missing file, bad XML, or a null Calculations or Parameters list ends in the
                // catch below, so nothing is written or sent.
                var combineSettingsStore = Serializer.DeserializeFromXml<CombineSettingsStore>(file);
                var calculations = combineSettingsStore.Calculations;

                // Only Analysis chromatograms count: numbers 1, 3 and 4 give "1,3,4", and none
                // gives an empty string.
                var chromatogramNumbers = data.Package.AllChromatograms.Where(c => c.Purpose == ChromatogramPurpose.Analysis).Select(c => c.Number);
                var chromatogramNumbersString = string.Join(",", chromatogramNumbers);

                foreach (var calculationSettings in calculations)
                {
                    foreach (var parameter in calculationSettings.Parameters)
                    {
                        // Action and Name must both match; all other parameters keep their stored
                        // values.
                        if (parameter.Action == ActionId.SelectChromatograms && parameter.Name == "CommonCalibrationChromatograms")
                        {
                            parameter.Value = chromatogramNumbersString;
                        }
                        if(parameter.Name == "ReportOpen")
                        {
                            parameter.Value = false;
                        }
                    }
                }
                // Because the name is fixed, each run overwrites the previous Stream.xml, while
                // the input file stays as it was.
                var value = System.IO.Path.Combine(SettingsDir, "Stream" + ".xml");
                combineSettingsStore.Calculations = calculations;
                Serializer.SerializeToXml(combineSettingsStore, value);

                // The new package carries only a DeepClone copy of the current chromatogram, none
                // of the package's other chromatograms.
                var package = new ChromatogramPackage()
                {
                    Chromatogram = Serializer.DeepClone<Chromatogram>(data.Package.Chromatogram)
                };

                var settingsString = new CombineSettingsString() { SettingsPath = value, Project = project, Package = package };
                PluginHelper.DoAction(PluginHelper.ActionType.FillFromCache, settingsString);
            }
            catch (Exception e)
            {
                // Only the message is logged and nothing is rethrown, so Run returns normally.
                log.Error(e.Message);
            }
        }

        public override void Init(PluginData data, Extras settings)
        {
            // The new settings object is not kept here.
            new CombineStreamSettings(Id, data, settings);
        }
        #endregion
    }
}
