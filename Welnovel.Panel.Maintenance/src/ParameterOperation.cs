/*
 * Counting operation whose units label is a localized resource string read once per instance, and
 * whose fixed Id is also inherited unchanged by StartOperation.
 */
using System;
using Welnovel.Panel.Maintenance.Properties;

namespace Welnovel.Panel.Maintenance
{
    [Serializable]
    public class ParameterOperation : EventMaintenanceOperation
    {
        private readonly string _units = Resources.ParameterOperation__units;

        public override string Units
        {
            get { return _units; }
        }
        protected override string Id
        {
            get { return "{15abe5e6-6bcd-4ed7-8f16-c143d1cf17b1}"; }
        }
    }
}
