/*
 * Plugin entry point that first integrates every integrable channel in parallel and then runs
 * identification across those channels. Unless the integration template is Disabled, it then
 * re-integrates channels along the time scales that identification returned. Run gathers settings
 * from the chromatogram and the supplied extras, hands them to RunCustom, and afterwards calls
 * Integration.CheckPeaksOnFpd on the same channels. RunCustom checks the cancellation token before
 * each channel and between stages, and passes the same check on as a callback. FindPeaks runs only
 * the integration step, with expert settings built from an empty Extras.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.A4MSD.Data;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Recognition.Process
{
    /// <summary> Идентификация пиков </summary>
    [PluginExport(Id)]
    public class RecognitionProcess : IProcessPlugin
    {
        public const string Id = "Rennodex.Chromatogram.Recognition.Process";

        string IPluginMetadata.Id { get { return Id; } }

        int IPluginInfo.Order { get { return 100; } }

        PluginUse IPluginInfo.Use { get { return PluginUse.GC; } }

        string IPluginInfo.Name { get { return Properties.Resources.Plugin_Name; } }

        string IPluginInfo.Icon { get { return Properties.Resources.Plugin_Icon; } }

        string IPluginInfo.Group { get { return Properties.Resources.Plugin_Group; } }

        string IPluginInfo.Description { get { return Properties.Resources.Plugin_Description; } }

        /// <summary> Запуск процесса </summary>
        /// <param name="data"> Данные </param>
        /// <param name="settings"> Настройки запуска </param>
        /// <param name="log"> Лог </param>
        /// <param name="parallel"> Параметры взаимодействия с пулом задач и отмены задачи </param>
        void IProcessPlugin.Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            var chromatogram = data.Package.Chromatogram;
            // Integration settings are read from the extras under the full name of the
            // ProcessIntegration type. The chromatogram's own ProcessIntegration is the second
            // argument.
            var processSettings = settings.Value(typeof (ProcessIntegration).ToString(), chromatogram.ProcessIntegration);
            // RunCustom indexes timeScales by position in this array, so the order of the array
            // matters.
            var channels = chromatogram.Channels.Where(channel => channel.IsIntegrable).ToArray();

            var expertSettings = new ExpertRecognitionSettings(settings);

            // MSDData reaches RunCustom as null when it is not an IMSData.
            RunCustom(chromatogram, channels, processSettings, chromatogram.ProcessIdentification,
                settings, data.MSDData as IMSData, data.ProjectSettings, log, parallel);

            Integration.CheckPeaksOnFpd(channels, log);
        }

        public static void RunCustom(Model.Chromatogram chromatogram, Channel[] channels,
            ProcessIntegration processSettings, ProcessIdentification processIdentification,
            Extras settings, IMSData data, object projectSettings, ILog log, ParallelOptions parallel)
        {
            // Unknown-peak removal is barred when Norm.IsZero() is false or Basic is nonempty.
            // This is set before identification receives processIdentification.
            processIdentification.TabooRemoveUnknowns = !chromatogram.ProcessQuantitation.Norm.IsZero() || !string.IsNullOrEmpty(chromatogram.ProcessQuantitation.Basic);
            
            var expertSettings = new ExpertRecognitionSettings(settings);

            //Интегрирование
            var integrationWrapper = new CultureWrapper<Channel>(channel =>
            {
                // Checked before each channel, so channels still queued stop once cancellation is
                // requested.
                parallel.CancellationToken.ThrowIfCancellationRequested();

                Integration.Run(channel, processSettings, expertSettings, log,
                    parallel.CancellationToken.ThrowIfCancellationRequested);
            });

            // Parallel.ForEach returns only after every channel is integrated, and identification
            // needs all of them finished.
            Parallel.ForEach(channels, parallel, channel => integrationWrapper.Invoke(channel));

            // Catches a cancellation that arrives as the last channel finishes, before
            // identification starts.
            parallel.CancellationToken.ThrowIfCancellationRequested();

            //Идентификация
            var timeScales = Identification.Run(channels, data, projectSettings, processIdentification, log,
                parallel.CancellationToken.ThrowIfCancellationRequested);

            // With the Disabled template, the identification results stand and no second
            // integration pass runs.
            if (processSettings.Template == IntegrationTemplate.Disabled)
                return;
            
            //Дотрегирование идентифицированных каналов по новым временным шкалам
            var integrationWrapper2 = new CultureWrapper<Tuple<Channel, LinearChange>>(tuple =>
            {
                parallel.CancellationToken.ThrowIfCancellationRequested();

                Integration.Run2(tuple.Item1, processSettings.Template, tuple.Item2, expertSettings, log,
                    parallel.CancellationToken.ThrowIfCancellationRequested);
            });

            // Each channel is paired with its time scale by index before filtering, so the pairing
            // survives. Channels whose peak points were edited, or that use custom peak finding,
            // keep their current peaks.
            Parallel.ForEach(channels.Select((channel, i) => Tuple.Create(channel, timeScales[i])).Where(tuple => !tuple.Item1.IsPeakPointsEdited && !tuple.Item1.IsCustomPeakFind),
                parallel, tuple => integrationWrapper2.Invoke(tuple));
        }

        /// <summary> Нанесение пиков </summary>
        /// <param name="channel"> Канал </param>
        /// <param name="settings"> Настройки </param>
        /// <param name="log"> Лог </param>
        /// <param name="cancel"> Отмена </param>
        public static void FindPeaks(Channel channel, ProcessIntegration settings, ILog log, Action cancel = null)
        {
            // A no-op callback lets callers omit cancellation while Integration.Run still receives
            // a non-null delegate.
            if (cancel == null)
                cancel = () => { };

            // No expert values from the caller apply here, because the settings are built from an
            // empty Extras.
            var expertSettings = new ExpertRecognitionSettings(new Extras());
            Integration.Run(channel, settings, expertSettings, log, cancel);
        }
    }
}
