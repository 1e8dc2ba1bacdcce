/*
 * Reports a lost instrument connection once GlobalFlagsManager has shown IsConnected false for
 * more than Time minutes. It does not poll the connection. The constructor and each IsConnected
 * change notification restart a stopwatch, and GetIsError only compares the elapsed time.
 */
using System.ComponentModel;
using System.Diagnostics;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Diagnostics.Helpers;

namespace Welnovel.Panel.Diagnostics
{
    public class InstrumentConnectionParam : DiagnosticParam
    {
        private readonly Stopwatch _stopWatch = new Stopwatch();

        public InstrumentConnectionParam()
        {
            // Subscribing here means every instance, including ones created by deserialization or
            // DiagnosticParamManager, keeps listening until Dispose.
            GlobalFlagsManager.Instance.PropertyChanged += GlobalFlagsChanged;
            CheckState();
        }

        private void GlobalFlagsChanged( object sender, PropertyChangedEventArgs e )
        {
            if (e.PropertyName != "IsConnected")
                return;

            CheckState();
        }

        /// <summary>
        /// A disconnection restarts timing from zero and a reconnection stops it at zero, so
        /// separate short drops never add up.
        /// </summary>
        private void CheckState()
        {
            if (!GlobalFlagsManager.Instance.IsConnected)
            {
                _stopWatch.Reset();
                _stopWatch.Start();
            }
            else
            {
                _stopWatch.Reset();
                _stopWatch.Stop();
            }
        }

        public const string TimePropertyName = "Time";
        /// <summary>
        /// Minutes of continuous disconnection allowed; e.g. with 1, a link that has been down for
        /// 70 seconds reports an error.
        /// </summary>
        private double _time = 1;

        public double Time
        {
            get { return _time; }
            set
            {
                SetProperty( ref _time, value, TimePropertyName );
            }
        }

        public override string Name
        {
            get { return "Нет связи с прибором"; }
        }

        public override string Id
        {
            get { return "InstrumentConnectionParam"; }
        }

        public override void Dispose()
        {
            GlobalFlagsManager.Instance.PropertyChanged -= GlobalFlagsChanged;
        }

        public override bool GetIsError( IInstrument instrument, IScheduler scheduler )
        {
            // Outside the Panel app this check always reports an error.
            if (GlobalFlagsManager.Instance.AppType != AppType.Panel)
                return true;

            var isConnected = GlobalFlagsManager.Instance.IsConnected;

            return !isConnected
                    && _stopWatch.Elapsed.TotalMinutes > Time;
        }
    }
}
