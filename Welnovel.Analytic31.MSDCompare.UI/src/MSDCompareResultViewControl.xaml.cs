/*
 * Supplies one report control that shows a chromatogram result in a graph and, for the marker
 * range on the active channel, builds a mass spectrum on a background worker and shows it in a
 * spectrum panel. Refresh renders the chromatogram, centres the marker and then attaches the
 * marker and property handlers. Those handlers feed RenderSpectrAsync, which turns the marker
 * values into an ordered range and starts the worker. The worker result, including the new Manual
 * value, is posted back to the UI thread before the panel is updated.
 */
namespace Welnovel.Analytic31.MSDCompare.UI
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Welnovel.A4MSD.Data;
    using Welnovel.Analytic31.Calculation;
    using Welnovel.Analytic31.Calculation.Classes;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Analytic31.CommonClasses.UI;
    using Welnovel.Analytic31.MSD;
    using Welnovel.Analytic31.MSDCompare.UI.Properties;
    using Welnovel.Analytic31.WorkThreads;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;

    public class MSDCompareReport : BaseReportTemplate
    {
        public override string IdCalculation
        {
            get { return "Welnovel.Analytic31.MSDCompare"; }
        }

        /// <summary>
        /// The control is cached in a static field, so the first call fixes its Extension and later
        /// calls return that same control whatever calculation they pass.
        /// </summary>
        public override IReportControl GetReportControl(ICalculation calculation)
        {
            if (_reportControl == null)
                _reportControl = new DefaultReportControl
                {
                    Control = new MSDCompareResultViewControl { Extension = calculation as MSDCompareExtension }
                };
            return _reportControl;
        }
        private static IReportControl _reportControl;
    }

    public partial class MSDCompareResultViewControl : UserControl, IControl
    {
        private readonly BackgroundWorkerEx _backgroundWorkerEx;

        public MSDCompareResultViewControl()
        {
            InitializeComponent();
            graph.ManualRender = true;
            _backgroundWorkerEx = new BackgroundWorkerEx
            {
                IsBackground = true,
                ThreadStarted = CommonClasses.Language.SetupThreadCulture,
                DoWork = BackgroundSpectr
            };
        }

        public MSDCompareExtension Extension { get; set; }

        private ManualSearch Manual { get; set; }

        public void Refresh()
        {
            // Removing the handlers before adding them again keeps each one attached only once
            // across repeated Refresh calls, and keeps the render and marker reset from reaching
            // them.
            graph.PropertyChanged -= GraphPropertyChanged;
            graph.OnMarker -= graph_OnMarker;
            var calc = Extension;
            if (calc == null)
                return;
            var chromatogram = calc.Result as Chromatogram;
            graph.Render(chromatogram);
            // The marker starts at the middle of the visible range; MinX 0 and MaxX 10 give 5. The
            // adapter below reads and writes this captured local.
            var marker = (graph.MaxX + graph.MinX) / 2;
            graph.Marker = NumberAdaptersFactory.Create(() => marker, a => marker = a);
            graph.OnMarker += graph_OnMarker;
            graph.PropertyChanged += GraphPropertyChanged;
            spectr.SetSpectrum(null);
        }

        private void graph_OnMarker(object sender, MarkerEventArgs args)
        {
            RenderSpectrAsync(new MarkerEventArgsEx(args.NumberAdapters, graph.ActiveChannel, graph.VisibleChannels));
        }

        private void RenderSpectrAsync()
        {
            RenderSpectrAsync(new MarkerEventArgsEx(graph.Marker, graph.ActiveChannel, graph.VisibleChannels));
        }

        /// <summary>
        /// The first adapter gives the start and the last gives the end, so one adapter gives a
        /// zero-width range. The bounds are ordered, so 7.5 then 3.2 becomes 3.2..7.5. Each build
        /// is requested as a signal spectrum without a profile.
        /// </summary>
        private void RenderSpectrAsync(MarkerEventArgsEx args)
        {
            var adapters = args.NumberAdapters;
            if (adapters == null) 
                return;
            var active = graph.ActiveChannel;
            if (active == null)
            {
                spectr.SetSpectrum(null);
                return;
            }
            var data = active.Tag as IMSData;
            var list = adapters.ToList();
            if (data == null || !list.Any())
            {
                spectr.SetSpectrum(null);
                return;
            }
            var start = list.First().Value;
            var adder = list.LastOrDefault();
            var end = adder == null ? start : adder.Value;
            var min = Math.Min(start, end);
            var max = Math.Max(start, end);
            AsyncCreateSpectr(new MSDSpectrParam(data, min, max, true, false));
        }

        /// <summary>
        /// The end value is appended only when Utils.IsSame finds it differs from the start, so
        /// start 3.2 and end 7.5 show both values as 3.20 - 7.50.
        /// </summary>
        private void AsyncCreateSpectr(MSDSpectrParam param)
        {
            var point = string.Format(CultureInfo.InvariantCulture,
                Properties.Resources.MSDCompareResultViewControl_AsyncCreateSpectr_Создание_спектра__0_F2_, param.Start);
            if (!Utils.IsSame(param.Start, param.End))
            {
                point += string.Format(CultureInfo.InvariantCulture, " - {0:F2}", param.End);
            }
            point += Properties.Resources.MSDCompareResultViewControl_AsyncCreateSpectr__мин_;
            spectr.SetProgressText(point);
            _backgroundWorkerEx.RunWorkerAsync(param);
        }

        private void BackgroundSpectr(object obj, Func<bool> cancel)
        {
            var param = obj as MSDSpectrParam;
            // Manual is read before the work starts; the worker publishes its own copy, not this
            // field.
            var manual = Manual;
            if (param == null)
                return;
            var list = MsdWork.GetSpectrPoints(param.Start, param.End, param.MsdData, cancel);
            // A cancelled run returns here, before any UI update is posted.
            if (cancel())
                return;
            if (param.IsSignal)
            {
                // A signal request starts a new ManualSearch and drops any noise gathered earlier.
                manual = new ManualSearch(list);
            }
            else
            {
                if (!list.IsEmpty && manual != null)
                    manual.AddNoiseSpectr(list);
            }
            var renderSpectr = manual == null ? null : manual.GetFinalSpectr();
            // Control updates and the Manual assignment must run on the UI thread.
            GuiUtils.BeginInvoke(() =>
            {
                Manual = manual;
                spectr.SetSpectrum(renderSpectr);
                spectr.SetProgressText(null);
            });
        }

        private void GraphPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An active channel change rebuilds the spectrum for the current marker.
            if (e.PropertyName == "ActiveChannel")
            {
                RenderSpectrAsync();
            }
        }
    }
}
