/*
 * Edits a list of consumption, time and speed steps that one parameter stores as a flat array of
 * doubles in triples. GcbParams splits the array into GcbParam rows and listens to every row.
 * Whenever a row property other than Description changes, it rewrites the whole array into the
 * same Param, so the parameter keeps pace with the editor. GcbIsoBarPlugin builds the editor
 * around a fresh GcbParams, stores it back on request and renders a one-line summary. In split
 * mode, which is read from a sibling SplitMode parameter, the last row carries a marker text in
 * Description.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.SimplePM3.UI.Properties;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    // ReSharper disable once InconsistentNaming
    public sealed class GcbParams : ObservableCollection<GcbParam>
    {
        private readonly Param _param;
        private readonly Param _splitModeParam;

        public GcbParams(Param param)
        {
            _param = param;
            // Looks up the SplitMode parameter by the same device id and number; if there is none,
            // IsSplitMode reports off.
            _splitModeParam = param.Owner.Params[param.Id.DeviceId, param.Id.DeviceNumber, "SplitMode"];

            var values = ParamValueHelper.GetValues<double>(param, p => p.Assigned).ToArray();
            // Each triple is consumption, time, and the speed leading into the next row, so a row
            // takes its Speed from the previous triple's third value. For example, [10, 5, 2, 20,
            // 3, 0] gives the rows (10, time 5, speed NaN) and (20, time 3, speed 2); the trailing
            // 0 is dropped because no row follows.
            for (var i = 0; i < values.Length; i += 3)
            {
                var model = new GcbParam() { Format = param.Info.Format };
                Add(model);
                model.Consumption = values[i];
                model.Speed = i == 0 ? double.NaN : values[i - 1];
                // If the array length is not a multiple of three, the last row's Time keeps its
                // default.
                if (i + 1 < values.Length)
                    model.Time = values[i + 1];
                // Attached by hand because SelfCollectionChanged, which normally does this, is
                // hooked only after the loop; attaching after the values are set keeps loading
                // from writing back into the parameter.
                model.PropertyChanged += GcbParamProeprtyChanged;
            }
            if (IsSplitMode && this.Any())
                this.Last().Description = Resources.GcbIsoBarPlugin_GetVisualValue;
            CollectionChanged += SelfCollectionChanged;
        }

        public void ToParam(Param param)
        {
            var container = new List<double>();
            for (var i = 0; i < Count; i++)
            {
                var current = this[i];
                // The third value of each triple is the next row's Speed, and the last row writes
                // 0. The first row's Speed is never stored, which is why it is read back as NaN.
                var next = Count > i + 1 ? this[i + 1] : null;
                container.Add(current.Consumption);
                container.Add(current.Time);
                container.Add(next == null ? 0 : next.Speed);
            }
            param.Assigned = container;
        }

        private void SelfCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (var model in e.NewItems.OfType<GcbParam>())
                {
                    model.PropertyChanged += GcbParamProeprtyChanged;
                    model.Format = _param.Info.Format;
                }
            if (e.OldItems != null)
                foreach (var gcbParam in e.OldItems.OfType<GcbParam>())
                {
                    gcbParam.PropertyChanged -= GcbParamProeprtyChanged;
                }
            // Description is cleared on every row and then reassigned, so after any add, remove or
            // move the marker sits on whatever row is now last.
            foreach (var gcbParam in this.Where(i => i.Description != null))
                gcbParam.Description = null;
            if (IsSplitMode && this.Any())
                this.Last().Description = Resources.GcbIsoBarPlugin_GetVisualValue;
        }
        void GcbParamProeprtyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Skipping Description avoids a write-back each time the marker moves.
            if (e.PropertyName == "Description") return;
            ToParam(_param);
        }


        public bool IsSplitMode
        {
            get
            {
                // Read on every access rather than cached, so a change of SplitMode shows up at
                // the next collection change or summary.
                if (_splitModeParam != null)
                {
                    var value = ParamValueHelper.GetValue<int>(_splitModeParam, param => param.Assigned);
                    return value != 0;
                }
                return false;
            }
        }

        public Param Param
        {
            get { return _param; }
        }
    }

    // ReSharper disable once InconsistentNaming
    public class GcbIsoBarPlugin : IExtEdit, IPluginMetadata, IExtEditGraphicSupport
    {
        public string Id
        {
            get { return "P_GCBIsoBar"; }
        }

        public object GetEditor(Param contextParam, string version)
        {
            var pm = new GcbIsoBar
            {
                DataContext = contextParam,
                GcbParams = new GcbParams(contextParam)
            };
            return pm;
        }

        public void StoreParam(object editor, Param param)
        {
            var pm = editor as GcbIsoBar;
            if (pm == null) return;
            pm.GcbParams.ToParam(param);
        }

        public string GetVisualValue(Param param)
        {
            var value = new GcbParams(param);
            // Consumptions are formatted with the parameter's format in invariant culture and
            // joined; for example, 10 and 20 with format F1 give "10.0 / 20.0". Split mode appends
            // the marker text after a space.
            if (!value.IsSplitMode)
            {
                return string.Join(" / ", value.Select(p => p.Consumption.ToString(p.Format, System.Globalization.CultureInfo.InvariantCulture)));
            }
            else
            {
                return string.Join(" / ", value.Select(p => p.Consumption.ToString(p.Format, System.Globalization.CultureInfo.InvariantCulture))) + " " + Properties.Resources.GcbIsoBarPlugin_GetVisualValue;
            }
        }

        public GraphBase GetGraphicControl()
        {
            return new TemperatureGraph();
        }
    }
}
