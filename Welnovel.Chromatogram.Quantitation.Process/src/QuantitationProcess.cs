/*
 * Registers the calibration and quantitation step as a process plugin and runs it on a
 * chromatogram package. Run first recalculates the calibration function. It then runs the
 * per-chromatogram calculation for the package's analysis chromatograms in parallel, and finally
 * computes the package-level analysis results. Cancellation is checked between stages and also
 * passed into each stage as a callback.
 */
using System.Threading.Tasks;

using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

using ILog = Welnovel.Chromatogram.Model.ILog;
using Resources = Welnovel.Chromatogram.Quantitation.Process.Properties.Resources;

namespace Welnovel.Chromatogram.Quantitation.Process
{
    /// <summary>Плагин расчета градуировки</summary>
    [PluginExport(Id)]
    public class QuantitationProcess : IProcessPlugin, IPluginInfo, IPluginMetadata
    {
        /// <summary>Идентификатор плагина</summary>
        public const string Id = "Rennodex.Chromatogram.Quantitation.Process";

        string IPluginMetadata.Id
        {
            get { return Id; }
        }

        int IPluginInfo.Order
        {
            get { return 200; }
        }

        PluginUse IPluginInfo.Use
        {
            get { return PluginUse.Process; }
        }

        string IPluginInfo.Name
        {
            get { return Resources.Plugin_Name; }
        }

        string IPluginInfo.Icon
        {
            get { return Resources.Plugin_Icon; }
        }

        string IPluginInfo.Group
        {
            get { return Resources.Plugin_Group; }
        }

        string IPluginInfo.Description
        {
            get { return Resources.Plugin_Description; }
        }

        /// <summary>
        /// The stages must run in this order: the calibration is rebuilt before any chromatogram is
        /// calculated, and Run2 starts only after Parallel.ForEach returns, which happens once
        /// every Run1 call has finished.
        /// </summary>
        void IProcessPlugin.Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            ChromatogramPackage package = data.Package;

            parallel.CancellationToken.ThrowIfCancellationRequested();

            // Пересчет градуировочной функции
            Calibration.Run(package, package.Chromatogram.ProcessCalibration, parallel.CancellationToken.ThrowIfCancellationRequested);

            // Расчет хроматограмм
            CultureWrapper<Model.Chromatogram> calculationWrapper = new CultureWrapper<Model.Chromatogram>(chromatogram =>
                {
                    // Each item checks the token before starting its calculation, so chromatograms
                    // not yet processed are abandoned once cancellation is requested.
                    parallel.CancellationToken.ThrowIfCancellationRequested();
                    Calculation.Run1(chromatogram, package.Chromatogram.ProcessQuantitation, package.Chromatogram.ProcessCalibration.Type, log, parallel.CancellationToken.ThrowIfCancellationRequested);
                });
            Parallel.ForEach(package.GetChromatograms(ChromatogramPurpose.Analysis, true), parallel, chromatogram => calculationWrapper.Invoke(chromatogram));
            
            // Расчет результатов анализа
            parallel.CancellationToken.ThrowIfCancellationRequested();
            Calculation.Run2(package, package.Chromatogram.ProcessQuantitation, package.Chromatogram.ProcessCalibration.Type, log, parallel.CancellationToken.ThrowIfCancellationRequested);
        }
    }
}
