/*
 * Edits a valve program as a list of steps and keeps the parameter's Assigned value in sync as a
 * flat numeric list. Each step holds a motor position and four on/off valve states.
 * WelnovelPumpValvesProgram loads the steps from the parameter, then rewrites the whole parameter
 * whenever a step is added, removed or edited, so these changes need no separate save step.
 * ValvesControl hosts the list, and its add and delete handlers change only the collection,
 * relying on that write-back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.UserControls;
using System.Collections.ObjectModel;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    /// <summary>
    /// Interaction logic for WelnovelPumpValvesControl.xaml
    /// </summary>
    public partial class ValvesControl : UserControl, IExtEdit, IPluginMetadata
    {
        private const string ID = "WelnovelPump_ValvesProgram";

        public static readonly DependencyProperty ProgramProperty =
            DependencyProperty.Register("Program", typeof(WelnovelPumpValvesProgram), typeof(ValvesControl),
                new PropertyMetadata(null));

        internal WelnovelPumpValvesProgram Program
        {
            get { return (WelnovelPumpValvesProgram)GetValue(ProgramProperty); }
            set { SetValue(ProgramProperty, value); }
        }

        public ValvesControl()
        {
            InitializeComponent();
        }

        #region Implementation of IExtEdit

        public string Id
        {
            get { return ID; }
        }

        /// <summary>
        /// Returns null, so no editor opens, when there is no parameter or when the owner has no
        /// "DeviceId" parameter for the same device id and number.
        /// </summary>
        public object GetEditor(Param contextParam, string version)
        {
            if (contextParam == null) return null;
            var cp = contextParam.Owner.Params[contextParam.Id.DeviceId, contextParam.Id.DeviceNumber, "DeviceId"];
            if (cp == null) return null;
            return new ValvesControl { DataContext = contextParam, Program = new WelnovelPumpValvesProgram(contextParam) };
        }

        public void StoreParam(object editor, Param param)
        {
            var control = editor as WelnovelPumpExtSwitchControl;
            if (control == null) return;
            control.Program.ToParam(param);
        }

        public string GetVisualValue(Param param)
        {
            return "...";
        }
        #endregion

        /// <summary>
        /// The new step starts at motor position 0 with all valves off. The collection's change
        /// handler writes it to the parameter at once.
        /// </summary>
        private void OnAddParam(object sender, EventArgs e)
        {
            Program.Add(new WelnovelPumpValvesProgramStep());
        }

        /// <summary>
        /// Removes the last step but always leaves at least one.
        /// </summary>
        private void OnDeleteParam(object sender, EventArgs e)
        {
            if (Program.Count <= 1) return;
            Program.RemoveAt(Program.Count - 1);
        }
    }

    class WelnovelPumpValvesProgramStep : NotifyPropertyChanged
    {
        public static string MotorPositionPropertyName = "MotorPosition";
        public static string ValveAPropertyName = "ValveA";
        public static string ValveBPropertyName = "ValveB";
        public static string ValveCPropertyName = "ValveC";
        public static string ValveDPropertyName = "ValveD";

        private int _motorPosition;
        public int MotorPosition
        {
            get { return _motorPosition; }
            set { SetProperty(ref _motorPosition, value, MotorPositionPropertyName); }
        }

        private bool _valveA;
        public bool ValveA
        {
            get { return _valveA; }
            set { SetProperty(ref _valveA, value, ValveAPropertyName); }
        }

        private bool _valveB;
        public bool ValveB
        {
            get { return _valveB; }
            set { SetProperty(ref _valveB, value, ValveBPropertyName); }
        }
        private bool _valveC;
        public bool ValveC
        {
            get { return _valveC; }
            set { SetProperty(ref _valveC, value, ValveCPropertyName); }
        }

        private bool _valveD;
        public bool ValveD
        {
            get { return _valveD; }
            set { SetProperty(ref _valveD, value, ValveDPropertyName); }
        }
    }

    /// <summary>
    /// Each step occupies ParamsCount consecutive values in Assigned: the motor position, then
    /// valves A to D as 1 or 0.
    /// </summary>
    class WelnovelPumpValvesProgram : ObservableCollection<WelnovelPumpValvesProgramStep>
    {
        private const int ParamsCount = 5;
        private readonly Param _param;

        public WelnovelPumpValvesProgram(Param param)
        {
            // The parameter is kept so that later collection and item changes can write back to
            // it.
            _param = param;
            // Loading runs before CollectionChanged is hooked, so the Adds made while loading do
            // not write the parameter back. FromParam hooks the item change events itself.
            FromParam(param);
            CollectionChanged += SelfColelctionChanged;
        }

        private void SelfColelctionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every add or remove rewrites the full value. New steps are then watched for edits,
            // and removed ones are released.
            ToParam(_param);
            if (e.NewItems != null)
                e.NewItems.OfType<WelnovelPumpValvesProgramStep>().ProcessAll(i => i.PropertyChanged += ItemChanged);
            if (e.OldItems != null)
                e.OldItems.OfType<WelnovelPumpValvesProgramStep>().ProcessAll(i => i.PropertyChanged -= ItemChanged);
        }

        private void FromParam(Param param)
        {
            if (param == null) return;
            Clear();
            // A null or non-enumerable Assigned leaves the program empty.
            var assigned = param.Assigned as System.Collections.IEnumerable;
            if (assigned != null)
            {
                var valuesArray = assigned.OfType<object>().ToArray();
                // Trailing values that do not fill a whole step are dropped: 12 values give 2
                // steps, and the last 2 values are ignored.
                var count = valuesArray.Length / ParamsCount;
                for (int i = 0; i < count; i++)
                {
                    var values = new object[ParamsCount];
                    Array.Copy(valuesArray, i * ParamsCount, values, 0, ParamsCount);
                    // Convert.ToInt32 rounds double values to the nearest integer, and a valve
                    // counts as open for any result above zero. So 1, 2 or 0.6 read as open, while
                    // 0 or 0.4 read as closed.
                    var sc = new WelnovelPumpValvesProgramStep()
                    {
                        MotorPosition = Convert.ToInt32(values[0]),
                        ValveA = Convert.ToInt32(values[1]) > 0,
                        ValveB = Convert.ToInt32(values[2]) > 0,
                        ValveC = Convert.ToInt32(values[3]) > 0,
                        ValveD = Convert.ToInt32(values[4]) > 0
                    };
                    Add(sc);
                }
            }
            foreach (var item in Items)
            {
                item.PropertyChanged += ItemChanged;
            }
        }

        public void ToParam(Param param)
        {
            if (param == null) return;

            // Values are written as doubles in the same five-per-step layout that FromParam reads,
            // so a write followed by a load returns the same steps. A fresh list replaces Assigned
            // instead of the old value being edited.
            var list = new System.Collections.Generic.List<double>();
            foreach (var sc in Items)
            {
                list.Add(sc.MotorPosition);
                list.Add(sc.ValveA ? 1 : 0);
                list.Add(sc.ValveB ? 1 : 0);
                list.Add(sc.ValveC ? 1 : 0);
                list.Add(sc.ValveD ? 1 : 0);
            }
            param.Assigned = list;
        }

        /// <summary>
        /// Any property change on any step rewrites the whole program.
        /// </summary>
        private void ItemChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ToParam(_param);
        }
    }
}
