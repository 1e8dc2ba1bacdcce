/*
 * An export plugin that writes a chromatogram to a CDF file. Run first decides whether conversion
 * is needed, then builds a ToCdfSettings from the process extras to get the target folder and file
 * name. It uses the plain chromatogram converter, or the mass-spectrometry converter when MSD data
 * is attached. Folder creation, conversion and copying the creation time happen inside an
 * impersonation scope, and any exception is logged, not rethrown.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.A4MSD.Data;
using Welnovel.Chromatogram.CdfConverter.Process.Chromatogram;
using Welnovel.Chromatogram.CdfConverter.Process.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.CdfConverter.Process.MSD;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Welnovel.Chromatogram.CdfConverter.Process
{
    /// <summary>
    /// Конвертирует данные хроматограммы в cdf.
    /// </summary>
    public class ToCdfProcess : IProcessPlugin
    {
        public const string Id = "Rennodex.Chromatogram.CdfConverter.ToCdfProcess";

        /// <summary>
        /// Позиция процесса в последовательности вызова плагинов.
        /// </summary>
        const int Order = 1000 * -1;
        
        #region IPluginMetadata members

        string IPluginMetadata.Id
        {
            get { return Id; }
        }

        #endregion

        #region IPluginInfo members

        int IPluginInfo.Order
        {
            get { return Order; }
        }

        PluginUse IPluginInfo.Use
        {
            // Marks this plugin as an export step.
            get { return PluginUse.Export; }
        }

        #region IPluginInfo members

        string IPluginInfo.Name
        {
            get { return Resources.Process_Name; }
        }

        public string Icon
        {
            get { return Properties.Resources.Plugin_Icon; }
        }

        string IPluginInfo.Group
        {
            get { return Resources.Process_Group; }
        }

        string IPluginInfo.Description
        {
            // The description reuses the process name resource.
            get { return Resources.Process_Name; }
        }

        #endregion

        #endregion


        void IProcessPlugin.Run(PluginData data, Extras processExtras, ILog log, ParallelOptions parallel)
        {
            try
            {
                // The as cast leaves msd null when MSD data is missing or of another type, which
                // selects the chromatogram converter below.
                var msd = data.MSDData as IMSData;
                var chromatogram = data.Package.Chromatogram;

                // если это регистрация и файла не существует - конвертация не нужна
                var recordMsdfName = ToCdfSettings.GetRecordMsdFileName(chromatogram);
                var inRecord = ToCdfSettings.IsChromatogramInRecord(chromatogram);
                // File.Exists("") is false, so an in-record chromatogram with no recorded MSD file
                // name also returns here.
                if (inRecord)
                    if (!File.Exists(recordMsdfName ?? "")) return;

                var chromatogramFileName = ToCdfSettings.GetChromatogramFileName(chromatogram);
                var processSettings = new ToCdfSettings(processExtras, data.Package.Chromatogram);
                var cdfFileName = processSettings.GetFullPath(chromatogram);
                // Built as a delegate so the conversion runs later, inside the impersonation
                // scope.
                Action convertAction;
                if (msd == null)
                {
                    convertAction = () => ChromatorgamToCdfConverter.Convert(data.Package.Chromatogram, cdfFileName);
                }
                else
                {
                    convertAction = () => MsdToCdfConverter.ConvertToCDF(msd, chromatogram.AnalyseDate, cdfFileName);
                }

                var folder = processSettings.GetFolder(chromatogram);
                using (SecureUser.TryImpersonate())
                {
                    // A null or empty folder skips directory creation.
                    if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                        Directory.CreateDirectory(folder);
                    convertAction();
                    // Applies only to MSD conversions outside record mode, and must run after
                    // convertAction has created the file.
                    if (!inRecord && msd != null)
                        File.SetCreationTime(cdfFileName, File.GetCreationTime(chromatogramFileName));	// делает время создания файла cdf такимже как  файла hst
                }
            }
            catch(Exception ex)
            {
                // The error is logged with the exception text and swallowed, so the caller does
                // not see the failure.
                log.Error("Ошибка конвертирования" + ex);
            }
        }

    }
}
