/*
 * Provides a WPF editor for a pump program whose steps each hold a time, two ExtSwitch states and
 * a MarkOut value, stored in a Param's Assigned value as groups of four doubles.
 * WelnovelPumpProgram loads itself from the Param in its constructor. From then on it rewrites the
 * Param on every collection change and on every step property change. The control only exposes
 * Program and the add and delete handlers, so Program must be set before either handler runs.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    /// <summary>
    ///     Interaction logic for WelnovelPumpExtSwitchControl.xaml
    /// </summary>
    public partial class WelnovelPumpExtSwitchControl : UserControl
    {
        public static readonly DependencyProperty ProgramProperty = DependencyProperty.Register(
            "Program", typeof(WelnovelPumpProgram), typeof(WelnovelPumpExtSwitchControl), new PropertyMetadata(default(WelnovelPumpProgram)));

        public WelnovelPumpProgram Program
        {
            get { return (WelnovelPumpProgram) GetValue(ProgramProperty); }
            set { SetValue(ProgramProperty, value); }
        }

        public WelnovelPumpExtSwitchControl()
        {
            InitializeComponent();
        }
        private void OnAddParam(object sender, EventArgs e)
        {
            // Appending triggers the collection handler, which writes the new step to the Param
            // and subscribes to its changes.
            Program.Add(new WelnovelPumpProgramStep());
        }

        private void OnDeleteParam(object sender, EventArgs e)
        {
            // At least one step is kept; deletion always removes the last step.
            if (Program.Count <= 1)
                return;
            Program.RemoveAt(Program.Count - 1);
        }
    }

    public class WelnovelPumpProgramStep : NotifyPropertyChanged
    {
        private double _time;
        private ExtSwitch _extSwitch1;
        private ExtSwitch _extSwitch2;
        private MarkOut _markOut;

        public double Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }

        public ExtSwitch ExtSwitch1
        {
            get { return _extSwitch1; }
            set { SetProperty(ref _extSwitch1, value); }
        }

        public ExtSwitch ExtSwitch2
        {
            get { return _extSwitch2; }
            set { SetProperty(ref _extSwitch2, value); }
        }

        public MarkOut MarkOut
        {
            get { return _markOut; }
            set { SetProperty(ref _markOut, value); }
        }
    }

    public class WelnovelPumpProgram : ObservableCollection<WelnovelPumpProgramStep>
    {
        private readonly Param _param;
        /// <summary>
        /// Group size used when reading; ToParam writes four values per step explicitly, so the two
        /// must stay in agreement.
        /// </summary>
        private const int ParamsCount = 4;

        public WelnovelPumpProgram(Param param)
        {
            _param = param;
            // Loading happens before the CollectionChanged subscription, so reading the Param does
            // not immediately write it back.
            this.FromParam(param);
            CollectionChanged += SelfColelctionChanged;
        }

        private void SelfColelctionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Writes first, then attaches handlers to added steps and detaches them from removed
            // ones, so only steps still in the list sync their edits.
            ToParam(_param);
            if (e.NewItems != null)
            {
                e.NewItems.OfType<WelnovelPumpProgramStep>().ProcessAll(i => i.PropertyChanged += ItemChanged);
            }
            if (e.OldItems != null)
            {
                e.OldItems.OfType<WelnovelPumpProgramStep>().ProcessAll(i => i.PropertyChanged -= ItemChanged);
            }
        }

        private void FromParam(Param param)
        {
            if (param == null)
                return;
            this.Clear();
            var enumerable = param.Assigned as System.Collections.IEnumerable;
            if (enumerable != null)
            {
                var valuesObject = enumerable.OfType<object>().ToArray();
                // Incomplete trailing groups are ignored; 9 values give 2 steps and the ninth
                // value is dropped.
                var count = valuesObject.Length/ParamsCount;
                for (var index = 0; index < count; index++)
                {
                    var objects = new object[ParamsCount];
                    Array.Copy(valuesObject, index * ParamsCount, objects, 0, ParamsCount);
                    var programStep = new WelnovelPumpProgramStep
                    {
                        Time = Convert.ToDouble(objects[0]),
                        ExtSwitch1 = (ExtSwitch) Convert.ToInt32(objects[1]),
                        ExtSwitch2 = (ExtSwitch) Convert.ToInt32(objects[2]),
                        MarkOut = (MarkOut) Convert.ToInt32(objects[3])
                    };
                    Add(programStep);
                }
            }
            // Loaded steps get their change handler here because they were added before the
            // collection handler existed.
            foreach (var item in this)
                item.PropertyChanged += ItemChanged;
        }

        public void ToParam(Param param)
        {
            if (param == null)
                return;
            // Enum values are written as their numeric values, matching the integer conversion
            // used when reading.
            var values = new System.Collections.Generic.List<double>();
            foreach (var step in Items)
            {
                values.Add(step.Time);
                values.Add((double) step.ExtSwitch1);
                values.Add((double) step.ExtSwitch2);
                values.Add((double) step.MarkOut);
            }
            param.Assigned = values;
        }

        private void ItemChanged(object sender, PropertyChangedEventArgs e)
        {
            ToParam(_param);
        }
    }
}
