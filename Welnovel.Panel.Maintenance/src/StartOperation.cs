/*
 * Counts analysis starts on StartChannel. A negative channel matches every channel in
 * MaintenanceDevice.InformAnalysisStarted.
 */
using System;

namespace Welnovel.Panel.Maintenance
{
    [Serializable]
    public class StartOperation : ParameterOperation
    {
        private int _startChannel;

        public int StartChannel
        {
            get { return _startChannel; }
            set { SetProperty(ref _startChannel, value, "StartChannel"); }
        }
    }
}
