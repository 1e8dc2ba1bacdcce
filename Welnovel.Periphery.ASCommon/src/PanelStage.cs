/*
 * PanelStage carries the data for one stage shown on the panel. Each instance gets a new braced
 * GUID as its Id, and StageId, settings, vial number, start channel and a send queue are stored
 * alongside it. Only Status raises a change notification. AnalysisState pairs a vial with a start
 * channel.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Periphery.ASCommon
{
    public class PanelStage : BasePropertyChanged, IPanelStage
    {
        private string _name;
        private string _status;

        public PanelStage(string stageId)
        {
            SendQueue = new List<object>();
            // The "B" format wraps the GUID in braces, such as
            // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
            Id = System.Guid.NewGuid().ToString("B");
            StageId = stageId;
        }

        public string Id { get; private set; }
        public string Name { get { return _name; } set { _name = value; } }
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                // Name changes raise no notification; only Status does.
                OnPropertyChanged("Status");
            }
        }

        public bool IsSamplePreparation { get; set; }
        public bool IsReset { get; set; }

        public bool NeedCheckReady { get; set; }

        public int StartChannel { get; set; }

        public List<object> SendQueue { get; private set; }
        public int VialNumber { get; set; }
        public object Settings { get; set; }

        public string StageId { get; set; }
    }

    public class AnalysisState
    {
        public int Vial { get; set; }
        public int StartChannel { get; set; }
    }
}
