/*
 * Edits a Param whose Assigned value is a sequence of numbers, mirroring it as a ProgParams
 * collection of doubles. Changes flow both ways: a ChangeTracker on the collection writes edits
 * back to Param.Assigned, and a PropertyChanged hook on the Param copies outside changes into the
 * collection. The write-back unhooks that PropertyChanged handler so it does not echo into itself.
 * Sections of one value per name in ProgInfo.Names can be added or removed at the end.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.UI.Converters;
using Welnovel.Panel.UI.ExtControls.Common.UserControls;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Interaction logic for ProgParamsEditor.xaml
    /// </summary>
    public partial class ProgParamsEditor
    {
        public static readonly DependencyProperty ParamProperty =
            DependencyProperty.Register("Param", typeof (Param), typeof (ProgParamsEditor),
                                        new FrameworkPropertyMetadata(null, ParamChanged));

        /// <summary>
        /// Tracker for the current ProgParams; ProgParamsChanged replaces it and moves the
        /// ParamsChanged hook along with it.
        /// </summary>
        private Chromatogram.Model.Helpers.ChangeTracker _paramsTracker;

        public ProgParamsEditor()
        {
            InitializeComponent();
            // A path-less binding makes Param follow the control's DataContext.
            SetBinding(ParamProperty, new Binding());
        }

        public Param Param
        {
            get { return (Param) GetValue(ParamProperty); }
            set { SetValue(ParamProperty, value); }
        }

        private static void ParamChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ProgParamsEditor;
            if (control == null) return;
            var oldParam = e.OldValue as Param;
            var param = e.NewValue as Param;

            // The old Param is unhooked first so that a replaced Param no longer pushes changes
            // into this control.
            if (oldParam != null)
            {
                oldParam.PropertyChanged -= control.ParamPropertyChanged;
            }

            // Clearing ProgParams also drops the old tracker through ProgParamsChanged, even when
            // the new Param is null or lacks ProgInfo.
            control.ProgParams = null;
            if (param == null) return;

            param.PropertyChanged += control.ParamPropertyChanged;

            var paramInfo = param.Info as ProgInfo;
            if (paramInfo == null) return;
            // Assigned must be enumerable; each element is passed as an object together with the
            // ProgInfo.
            control.ProgParams = new ProgParams(((IEnumerable) control.Param.Assigned)
                                                    .Cast<object>().ToArray(), paramInfo);
        }

        private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Assigned") return;
            // BeginInvoke queues the update on the control's dispatcher and returns at once, so
            // the Param's change notification does not wait for it.
            Dispatcher.BeginInvoke((Action) (() =>
                {
                    var values = ((IEnumerable) Param.Assigned).Cast<object>().ToArray();
                    if (ProgParams == null)
                    {
                        ProgParams = new ProgParams(values, Param.Info as ProgInfo);
                    }
                    else
                    {
                        // Updates in place, growing or trimming to match the length of the new
                        // array.
                        for (var i = 0; i < values.Length; i++)
                        {
                            // With 4 existing entries and 6 new values, entries 0 to 3 are updated
                            // and 2 are added. With 2 values, 2 are updated and the while loop
                            // removes the last 2.
                            if (ProgParams.Count <= i)
                            {
                                ProgParams.Add(new ProgParam {Value = Convert.ToDouble(values[i])});
                            }
                            else
                            {
                                ProgParams[i].Value = Convert.ToDouble(values[i]);
                            }
                        }
                        while (ProgParams.Count > values.Length)
                        {
                            ProgParams.RemoveAt(ProgParams.Count - 1);
                        }
                    }
                }));
        }

        public static readonly DependencyProperty ProgParamsProperty =
            DependencyProperty.Register("ProgParams", typeof (ProgParams), typeof (ProgParamsEditor),
                                        new FrameworkPropertyMetadata(null, ProgParamsChanged));

        public ProgParams ProgParams
        {
            get { return (ProgParams) GetValue(ProgParamsProperty); }
            set { SetValue(ProgParamsProperty, value); }
        }

        private static void ProgParamsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ProgParamsEditor;
            if (control == null) return;
            if(control._paramsTracker != null) 
            {
                control._paramsTracker.Changed -= control.ParamsChanged;
                control._paramsTracker = null;
            }

            var progParams = e.NewValue as ProgParams;
            if (progParams == null) return;

            // Changed is hooked to ParamsChanged, which writes the collection back to
            // Param.Assigned.
            control._paramsTracker = new Chromatogram.Model.Helpers.ChangeTracker(progParams, null, 50);
            control._paramsTracker.Changed += control.ParamsChanged;
        }

        private void ParamsChanged(object sender, EventArgs e)
        {
            if (Param == null) return;
            try
            {
                // Unhooking during the write stops the Assigned notification from queuing the same
                // values back into ProgParams. The finally block re-hooks the handler even if the
                // write throws.
                Param.PropertyChanged -= ParamPropertyChanged;
                StoreParams();
            }
            finally
            {
                Param.PropertyChanged += ParamPropertyChanged;
            }
        }

        private void StoreParams()
        {
            if (Param == null) return;
            if (ProgParams == null) return;
            // Assigned is replaced with a new double array rather than updated in place.
            Param.Assigned = ProgParams.Select(p => p.Value).ToArray();
        }

        private void ControlUnloaded(object sender, RoutedEventArgs e)
        {
            // Stores the latest edits when the control leaves the tree.
            StoreParams();
        }

        private void OnAddParam(object sender, EventArgs e)
        {
            OnAddSection(sender, e);
        }

        private void OnDeleteParam(object sender, EventArgs e)
        {
            OnDeleteSection(sender, e);
        }

        private void OnAddSection(object sender, EventArgs e)
        {
            // One section holds one value per name in ProgInfo, so with 3 names and 6 values,
            // adding a section makes 9.
            var ghostParamsCount = ProgParams.Info.Names.Count;
            AddParams(ghostParamsCount);
        }

        private void OnDeleteSection(object sender, EventArgs e)
        {
            // Deletion happens only when there are more values than names; with 6 values and 3
            // names, the last 3 are removed.
            if (ProgParams.Count <= ProgParams.Info.Names.Count) return;
            var ghostParamsCount = ProgParams.Info.Names.Count;
            DeleteParams(ghostParamsCount);
        }

        private void AddParams(int count)
        {
            // The tracker handler is unhooked during the loop so the tracker cannot trigger a
            // write for each added item. The finally block re-hooks it and writes once.
            _paramsTracker.Changed -= ParamsChanged;
            try
            {
                for (var i = 0; i < count; i++)
                {
                    ProgParams.Add(new ProgParam {Value = 0.0});
                }
            }
            finally
            {
                _paramsTracker.Changed += ParamsChanged;
                ParamsChanged(this, null);
            }
        }

        private void DeleteParams(int count)
        {
            _paramsTracker.Changed -= ParamsChanged;
            try
            {
                var max = ProgParams.Count;
                // max is captured before removing, so Math.Min caps removals at the starting count
                // and the loop never removes from an empty collection.
                for(var index = 0; index < Math.Min(count, max); index++)
                {
                    ProgParams.RemoveAt(ProgParams.Count-1);
                }
            }
            finally
            {
                _paramsTracker.Changed += ParamsChanged;
                ParamsChanged(this, null);
            }
        }
    }
}
