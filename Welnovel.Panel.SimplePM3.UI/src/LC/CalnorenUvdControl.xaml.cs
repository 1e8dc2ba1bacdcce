/*
 * Provides the editor for a device's UV detector program parameter: GetEditor builds a new control
 * whose step collection is read from the given param and from the same device's dual-wave switch
 * param, looked up by id. The Add and Delete handlers change that collection, and StoreParam
 * writes it back into a param. GetVisualValue builds a one-line summary from the first step, with
 * the format chosen by whether the dual-wave switch is set. Checking dual-wave mode also zeroes
 * the device's Frequency param.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;
using Welnovel.Panel.UI.ExtControls.Common.UserControls;
using Welnovel.Panel.SimplePM3.UI.Properties;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    /// <summary>
    ///     Логика взаимодействия для CalnorenUvdControl.xaml
    /// </summary>
    public partial class CalnorenUvdControl : IExtEdit, IExtEditGraphicSupport
    {
        /// <summary>
        /// Holds the step collection for this control instance; OnAdd, OnDelete and StoreParam all
        /// work on it.
        /// </summary>
        public static readonly DependencyProperty UvdParamsProperty = DependencyProperty.Register("UvdParams", typeof(UvdParams), typeof(CalnorenUvdControl), new PropertyMetadata(null));

        /// <summary>
        /// Holds the dual-wave switch param; it is null when the device has no such param.
        /// </summary>
        public static readonly DependencyProperty TwoWaveParamProperty = DependencyProperty.Register("TwoWaveParam", typeof(Param), typeof(CalnorenUvdControl), new PropertyMetadata(null));

        /// <summary>
        /// Value reported by the Id property.
        /// </summary>
        private const string ID = "CALNORENUvc_Device.Program";

        private const string DoubleWaveModeParamId = "DoubleWaveMode";

        public CalnorenUvdControl()
        {
            InitializeComponent();
        }

        public UvdParams UvdParams
        {
            get { return (UvdParams)GetValue(UvdParamsProperty); }
            set { SetValue(UvdParamsProperty, value); }
        }

        public Param TwoWaveParam
        {
            get { return (Param)GetValue(TwoWaveParamProperty); }
            set { SetValue(TwoWaveParamProperty, value); }
        }

        public GraphBase GetGraphicControl()
        {
            // No graph view is supplied, so callers always get null.
            return null;
        }

        public string Id
        {
            get { return ID; }
        }

        /// <summary>
        /// Each call creates a fresh control, so its steps and switch belong to that control alone;
        /// contextParam and its Owner must not be null.
        /// </summary>
        public object GetEditor(Param contextParam, string version)
        {
            // The dual-wave switch is a separate param of the same device and number; it is looked
            // up by id and may be null.
            Param param = contextParam.Owner.Params[contextParam.Id.DeviceId, contextParam.Id.DeviceNumber, DoubleWaveModeParamId];
            return new CalnorenUvdControl()
            {
                DataContext = contextParam,
                UvdParams = new UvdParams(contextParam, param),
                TwoWaveParam = param
            };
        }

        public void StoreParam(object editor, Param param)
        {
            // Editors that are not this control are ignored without writing anything.
            var uvc = editor as CalnorenUvdControl;
            if (uvc == null)
            {
                return;
            }
            // Writes into the param passed in, which need not be the control's DataContext.
            uvc.UvdParams.ToParam(param);
        }

        public string GetVisualValue(Param param)
        {
            Param twoWaveModeParam = param.Owner.Params[param.Id.DeviceId, param.Id.DeviceNumber, DoubleWaveModeParamId];
            // Mode is off when the switch param is missing; otherwise its Assigned value is read
            // as a bool.
            var isTwoWaveMode = twoWaveModeParam != null && ParamValueHelper.GetValue<bool>(twoWaveModeParam, p => p.Assigned);
            // The collection is built with the TwoWaveParam of this instance, not with the
            // twoWaveModeParam looked up above.
            var values = new UvdParams(param, TwoWaveParam);
            // With an empty collection the result is null; single-wave shows only A of step 0,
            // dual-wave shows its Time, A and B.
            if (values.Any())
            {
                if (!isTwoWaveMode)
                {
                    return string.Format(Properties.Resources.CalnorenUvdControl_GetVisualValueS, values[0].A);
                }
                return string.Format(Properties.Resources.CalnorenUvdControl_GetVisualValue, values[0].Time, values[0].A, values[0].B);
            }
            return null;
        }

        private void OnAdd(object sender, System.EventArgs e)
        {
            // Appends a step with default values at the end.
            UvdParams.Add(new UvdParam());
        }

        private void OnDelete(object sender, System.EventArgs e)
        {
            // At least one step is always kept.
            if (UvdParams.Count < 2)
            {
                return;
            }
            // Only the last step is removed, so 3 steps become 2.
            UvdParams.RemoveAt(UvdParams.Count - 1);
        }

        private void TwoWaveChecked(object sender, RoutedEventArgs e)
        {
            var param = DataContext as Param;
            if (param is null)
            {
                return;
            }
            var frequency = param.Owner.Params[param.Id.DeviceId, param.Id.DeviceNumber, "Frequency"];
            if (frequency is null)
            {
                return;
            }
            // Turning dual-wave mode on forces the device's Frequency param to 0 when it exists.
            frequency.Assigned = 0;
        }
    }
}
