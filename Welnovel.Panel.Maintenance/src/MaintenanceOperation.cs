/*
 * Abstract base for one maintenance task. It carries localized Description and Instruction with
 * change notification, a fixed per-subtype Id exposed read-only as OperationId, and abstract
 * IsSignaled and Reset. The XmlInclude list lets XmlSerializer write and read the concrete
 * subtypes held in a device's Operations list.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Maintenance
{
    [Serializable]
    [XmlInclude(typeof (StartOperation))]
    [XmlInclude(typeof (ParameterOperation))]
    [XmlInclude(typeof(MaintenanceOperation))]
    [XmlInclude(typeof(TimeMaintenanceOperation))]
    [XmlInclude(typeof(EventMaintenanceOperation))]
    [XmlInclude(typeof(SignalMaintenanceOperation))]
    [XmlInclude(typeof(MsdMaintenanceOperation))]
    [DebuggerDisplay("MaintenanceOperation = {Description}")]
    public abstract class MaintenanceOperation : NotifyPropertyChanged
    {
        private String _description;
        private string _instruction;
        protected abstract string Id { get; }

        /// <summary>
        /// Computed from other state, so it is not written to the file.
        /// </summary>
        [XmlIgnore]
        public abstract bool IsSignaled{get;}

        public virtual string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description");}
        }

        public virtual string Instruction
        {
            get { return _instruction; }
            set { SetProperty(ref _instruction, value, "Instruction"); }
        }

        /// <summary>
        /// Id is a constant per subclass, so this identifies the kind of operation, not the
        /// instance.
        /// </summary>
        public string OperationId
        {
            get { return Id; }
        }
        public abstract void Reset();
    }
}
