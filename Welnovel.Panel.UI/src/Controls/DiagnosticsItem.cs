/*
 * Holds one diagnostics row: a name, a number and a QueueItemPhase. Each setter passes the new
 * value and the property's name to the base class's SetProperty. MsdDiagnosticsControl keeps these
 * rows in its Items collection.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.UI.Common;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    public class DiagnosticsItem : NotifyPropertyChanged
    {
        private string _name;

        private int _number;

        /// <summary>
        /// When the user interrupts, MsdDiagnosticsControl sets this to Canceled, but only on the
        /// last row and only if it is still Starting.
        /// </summary>
        private QueueItemPhase _phase;

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                base.SetProperty<string>(ref this._name, value, "Name", new string[0]);
            }
        }

        public int Number
        {
            get
            {
                return this._number;
            }
            set
            {
                base.SetProperty<int>(ref this._number, value, "Number", new string[0]);
            }
        }

        public QueueItemPhase Phase
        {
            get
            {
                return this._phase;
            }
            set
            {
                base.SetProperty<QueueItemPhase>(ref this._phase, value, "Phase", new string[0]);
            }
        }
    }
}
