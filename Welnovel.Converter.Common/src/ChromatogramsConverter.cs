/*
 * Moves a fixed list of chromatograms into a target project, either by blocking the caller or on a
 * BackgroundWorker that can be cancelled, and exposes progress for binding. ConvertAsync hooks the
 * project's per-chromatogram events, which drive Progress, Header and the forwarded
 * ChromatogramConverted event. The worker calls the project's ReceiveChromatograms with a callback
 * that reports cancellation. On completion the error is stored, ConvertionFinished is raised, the
 * handlers are detached and IsConvertionFinished is set, in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Common.Properties;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Common
{
    public class ChromatogramsConverter : INotifyPropertyChanged
    {
        private readonly IList<ChromatogramBase> _chromatograms;
        private readonly ProjectBase _targetProject;
        private BackgroundWorker _worker;
        private string _header;
        private double _progress;
        /// <summary>
        /// Position of the chromatogram now starting, counted from 1, so the first one already
        /// shows a nonzero share; being a double, it keeps the division in
        /// OnChromatogramBeginConvert from being integer division.
        /// </summary>
        private double _convertedCount = 1;

        /// <summary>
        /// Starts unsignaled and is reset by ConvertAsync, so a thread waiting on it blocks until
        /// completion handling has finished or there was no target project.
        /// </summary>
        public ManualResetEvent IsConvertionFinished = new ManualResetEvent(false);

        /// <summary>
        /// Exception raised by the last asynchronous run, or null when it completed without error.
        /// </summary>
        public Exception ConvertionError { get; private set; }

        public ChromatogramsConverter(IList<ChromatogramBase> chromatogramsToConvert, ProjectBase targetProject)
        {
            _chromatograms = chromatogramsToConvert;
            _targetProject = targetProject;
        }

        protected void ConvertionWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // Runs on the worker thread; the project polls IsThreadCanceled to learn that Cancel
            // was requested.
            _targetProject.ReceiveChromatograms(_chromatograms, IsThreadCanceled);
        }

        private bool IsThreadCanceled()
        {
            return _worker.CancellationPending;
        }

        /// <summary>
        /// Blocks the caller and passes no cancellation callback; the project events are not hooked
        /// on this path, so Progress, Header and ChromatogramConverted are not updated by it.
        /// </summary>
        public void Convert()
        {
            _targetProject.ReceiveChromatograms(_chromatograms, null);
        }

        public void ConvertAsync(bool showProgress)
        {
            IsConvertionFinished.Reset();

            // With no target there is nothing to run, so the wait handle is released at once and
            // ConvertionFinished is not raised.
            if (_targetProject == null)
            {
                IsConvertionFinished.Set();
                return;
            }

            // These subscriptions last for one run and are removed in ConvertionWorkCompleted, so
            // a later ConvertAsync call after completion does not add a second handler.
            _targetProject.OnChromatogramConverted += OnChromatogramConverted;
            _targetProject.OnChromatogramBeginConvert += OnChromatogramBeginConvert;

            _worker = new BackgroundWorker();
            _worker.DoWork += ConvertionWork;
            _worker.WorkerSupportsCancellation = true;
            _worker.RunWorkerCompleted += ConvertionWorkCompleted;

            _worker.RunWorkerAsync();
        }

        private void OnChromatogramConverted(object sender, EventArgs e)
        {
            InvokeChromatogramConverted(sender as ChromatogramBase, new EventArgs());
        }

        /// <summary>
        /// Only requests cancellation, which takes effect when the project next calls the callback;
        /// before ConvertAsync has created a worker it does nothing.
        /// </summary>
        public void Cancel()
        {
            if (_worker == null)
                return;
            _worker.CancelAsync();
        }

        /// <summary>
        /// Called by BackgroundWorker after DoWork returns or throws; an exception from
        /// ReceiveChromatograms arrives here as e.Error instead of propagating to the caller.
        /// </summary>
        private void ConvertionWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ConvertionError = e.Error;
            if (e.Error != null)
                EventsLogger.Error(this, e.Error);
            InvokeConvertionFinished();

            // Handlers are detached after ConvertionFinished listeners have run, and the wait
            // handle is set last, so a thread waiting on it already sees ConvertionError assigned.
            _worker.DoWork -= ConvertionWork;
            _worker.RunWorkerCompleted -= ConvertionWorkCompleted;
            _targetProject.OnChromatogramConverted -= OnChromatogramConverted;
            _targetProject.OnChromatogramBeginConvert -= OnChromatogramBeginConvert;
            IsConvertionFinished.Set();
        }

        private void OnChromatogramBeginConvert(object sender, EventArgs e)
        {
            var ch = (ChromatogramBase)sender;
            // Example with 4 chromatograms: the first begin event gives 1 / 4 * 100 = 25, then 50,
            // 75 and 100 as the counter advances.
            var procentInt = Math.Round(_convertedCount / _chromatograms.Count * 100);
            Progress = procentInt;
            Header =
                 string.Format(
                     Resources.Convert_Chromatogram_Heder,
                     ch.Number,
                     ch.Date,
                     ch.Sample);
            _convertedCount++;
        }

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                OnPropertyChanged("Header");
            }
        }

        public double Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        public event EventHandler ConvertionFinished;
        protected void InvokeConvertionFinished()
        {
            var handler = ConvertionFinished;

            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        public event EventHandler ChromatogramConverted;
        /// <summary>
        /// The chromatogram, not this converter, is passed as the event sender, so handlers recover
        /// it from the sender argument.
        /// </summary>
        public void InvokeChromatogramConverted(ChromatogramBase chromatogram, EventArgs e)
        {
            var handler = ChromatogramConverted;

            if (handler != null)
            {
                handler(chromatogram, e);
            }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Вызывает событие PropertyChanged.
        /// </summary>
        /// <param name="property"> Наименование свойства. </param>
        public void OnPropertyChanged(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
