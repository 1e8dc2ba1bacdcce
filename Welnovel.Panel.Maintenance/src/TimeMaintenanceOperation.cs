/*
 * Counting operation advanced by MaintenanceDevice.Init at most once per calendar day of use. It
 * has a localized units label and its own fixed Id.
 */
using System;
using Welnovel.Panel.Maintenance.Properties;

namespace Welnovel.Panel.Maintenance
{
    [Serializable]
    public class TimeMaintenanceOperation : EventMaintenanceOperation
    {
        private readonly string _units = Resources.TimeMaintenanceOperation__units;

        public override string Units
        {
            get { return _units; }
        }

        protected override string Id
        {
            get { return "{993b166e-5bee-4bb7-9f54-255438444e60}"; }
            
        }
    }
}
