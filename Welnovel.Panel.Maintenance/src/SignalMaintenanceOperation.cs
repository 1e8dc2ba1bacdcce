/*
 * Implements an operation tied to a live detector parameter; it is always signaled. ParamId, built
 * as "DeviceName-DeviceNumber" (for example "Det-2"), is stored in the file and lets
 * MaintenanceDevice find the operation again. Param and ResetAction are runtime-only and not
 * serialized. Reset only runs ResetAction when one is set.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.Maintenance
{
    [Serializable]
    public sealed class SignalMaintenanceOperation : MaintenanceOperation
    {
        private Panel.Common.Param _param;
        private string _paramId;
        public override bool IsSignaled
        {
            get { return true; }
        }

        public override void Reset()
        {
            if (ResetAction != null)
            {
                ResetAction();
            }
        }

         protected override string Id
        {
            get { return "{572a8a98-3104-488c-acbb-f1917918b179}"; }
        }

        [XmlIgnore]
        public Action ResetAction{private get; set;}

        [XmlIgnore]
        [Browsable(false)]
        internal Panel.Common.Param Param
        {
            get { return _param; }
            set { SetProperty(ref _param, value, "Param"); }
        }

        public static string ParamToParamId(Panel.Common.Param param)
        {
            // Assumes param, its Info.Device and its Id are all non-null.
            return String.Format("{0}-{1}", param.Info.Device.Name,param.Id.DeviceNumber);
        }

        public string ParamId
        {
            get { return _paramId; }
            set { SetProperty(ref _paramId, value, "ParamId"); }
        }
    }
}
