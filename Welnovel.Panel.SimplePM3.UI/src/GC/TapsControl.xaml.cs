/*
 * Edits a tap configuration that a Param stores as a flat list of ints. TapParams splits that list
 * into groups of 6 values, or 8 when the version is new enough, and wraps each value in a typed
 * entry: bool, valve type, plain int or bit flags. StoreParam writes back the Value of each
 * enabled entry in order, through TapParamsHelper. Picking a valve type in the grid also sets the
 * group's switch flag and another number in the same group. BitPatcher does the bit arithmetic
 * behind BoolBitTapParam.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.SimplePM3.UI.Properties;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    /// <summary>
    /// Interaction logic for TapsControl.xaml
    /// </summary>
    public partial class TapsControl : IExtEdit
    {
        private const string ID = "PM_TapsConfig";
        /// <summary>
        /// Version from which the 8-value group layout is used; it is compared as the number
        /// VersionHelper.GetVersion returns.
        /// </summary>
        const string NewVersion = "03.21.17.721";

        public static readonly DependencyProperty TapParamsProperty =
            DependencyProperty.Register("TapParams", typeof(TapParams), typeof(TapsControl),
                new PropertyMetadata(null));

        public TapParams TapParams
        {
            get { return (TapParams)GetValue(TapParamsProperty); }
            set { SetValue(TapParamsProperty, value); }
        }

        public TapsControl()
        {
            InitializeComponent();
        }

        string IPluginMetadata.Id
        {
            get { return ID; }
        }

        object IExtEdit.GetEditor(Param contextParam, string version)
        {
            // A version containing "PM31" in any case counts as newest (int.MaxValue) and always
            // gets the 8-value layout; any other is converted by VersionHelper and compared with
            // NewVersion.
            var versionNumber = version.IndexOf("PM31", StringComparison.InvariantCultureIgnoreCase) >= 0 ? int.MaxValue : VersionHelper.GetVersion(version);
            var ctl = new TapsControl();
            ctl.DataContext = contextParam;
            ctl.TapParams = new TapParams(contextParam, versionNumber >= VersionHelper.GetVersion(NewVersion));
            return ctl;
        }

        void IExtEdit.StoreParam(object editor, Param param)
        {
            var ctl = editor as TapsControl;
            if (ctl == null)
                return;
            var taps = ctl.TapParams;
            // Disabled entries, which are the three display-only bit flags of each group, are left
            // out, so a list of ints is written back with as many values as were read.
            if (taps != null)
                taps.Where(p => p.IsEnabled).ToList().ToParam(param);
        }

        public string GetVisualValue(Param param)
        {
            // No text summary is given for this parameter.
            return null;
        }

        /// <summary>
        /// Reacts only while the drop-down is open, so changes made by binding or loading are
        /// ignored. Within a group the switch flag sits one entry before the valve type and
        /// covadxParam two after it: in group 1 the valve type is item 1, the switch item 0 and
        /// covadxParam item 3. Every group adds its entries in the same order, so these offsets
        /// hold for later groups. Out-of-range indices, or a switch entry that is not a
        /// BoolTapParam, end the handler with no change.
        /// </summary>
        private void ValveTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var cbType = sender as ComboBox;
                if (cbType == null || !cbType.IsDropDownOpen)
                    return;
                var valveTypeParam = cbType.DataContext as ValveTypeTapParam;
                if (valveTypeParam == null)
                    return;
                int indexValveType = TapParams.IndexOf(valveTypeParam);
                int indexSwitch = indexValveType - 1;
                int indexCovadx = indexValveType + 2;
                if (indexSwitch < 0)
                    return;
                if (indexCovadx >= TapParams.Count)
                    return;
                var switchParam = TapParams[indexSwitch] as BoolTapParam;
                if (switchParam == null)
                    return;
                var covadxParam = TapParams[indexCovadx];
                if (covadxParam == null)
                    return;
                // None and Rotary zero the number and clear the switch; Piston sets the number to
                // 3000 and checks the switch. Any other value throws, the catch swallows it, and
                // both entries stay as they were.
                switch (valveTypeParam.ValveType)
                {
                    case ValveType.None:
                    case ValveType.Rotary:
                        covadxParam.Value = 0;
                        switchParam.IsChecked = false;
                        break;
                    case ValveType.Piston:
                        covadxParam.Value = 3000;
                        switchParam.IsChecked = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Wraps one value of the flat list: Name is its label, Index its 1-based group number and
    /// Value the stored int. Only entries whose IsEnabled is true are written back.
    /// </summary>
    public class TapParam : NotifyPropertyChanged
    {
        public TapParam(string name, int index, int value)
        {
            _name = name;
            _index = index;
            _value = value;
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private int _index;

        public int Index
        {
            get { return _index; }
            set { SetProperty(ref _index, value); }
        }

        private int _value;

        public int Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        /// <summary>
        /// Public and writable, and passed to SetProperty as the name for IsEnabled changes, so
        /// changing it changes the name given.
        /// </summary>
        public string IsEnabledPropertyName = "IsEnabled";
        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value, IsEnabledPropertyName); }
        }
    }

    /// <summary>
    /// Shows an int as a check box. Without inversion it is checked when Value &gt; 0; inverted, it
    /// is checked when Value &lt; 1, that is 0 or negative. Setting writes exactly 1 or 0, so a
    /// Value of 5 becomes 1 or 0, and IsChecked is raised by hand because it has no field of its
    /// own.
    /// </summary>
    public class BoolTapParam : TapParam
    {
        private readonly bool _isInverse;

        public BoolTapParam(string name, int index, int value, bool isInverse)
            : base(name, index, value)
        {
            _isInverse = isInverse;
        }

        public bool IsChecked
        {
            get { return _isInverse ? Value < 1 : Value > 0; }
            set
            {
                Value = _isInverse ? (value ? 0 : 1) : (value ? 1 : 0);
                RaisePropertyChanged("IsChecked");
            }
        }
    }

    /// <summary>
    /// These helpers take a bit mask, not a bit number: TurnBitOn(0b0101, 0b0010) gives 0b0111, and
    /// TurnBitOff(0b0101, 0b0100) gives 0b0001. The result is cast to byte, so mask bits above 7
    /// have no effect.
    /// </summary>
    public static class BitPatcher
    {
        public static byte ChangeBit(byte value, int bit, bool on)
        {
            if (on)
                return TurnBitOn(value, bit);
            return TurnBitOff(value, bit);
        }

        public static byte TurnBitOn(byte value, int bitToTurnOn)
        {
            return (byte)(value | bitToTurnOn);
        }

        public static byte TurnBitOff(byte value, int bitToTurnOff)
        {
            return (byte)(value & ~bitToTurnOff);
        }
    }

    /// <summary>
    /// Shows one bit of Value as a check box. _bit is a bit number, with 0 the lowest, and with
    /// _isReverse the box is checked when the bit is 0. Example: Value 5 (binary 101), bit 0,
    /// reversed: the bit is 1, so IsChecked is false, and setting it true clears the bit, giving 4.
    /// </summary>
    public class BoolBitTapParam : TapParam
    {
        private readonly int _bit;
        private readonly bool _isReverse;

        public BoolBitTapParam(string name, int index, int value, int bit, bool isReverse)
            : base(name, index, value)
        {
            _bit = bit;
            _isReverse = isReverse;
        }

        public bool IsChecked
        {
            get { return ((Value >> _bit) & 1) == (_isReverse ? 0 : 1); }
            set
            {
                // Value is cast to byte first, so setting the flag drops any bits above 7.
                Value = BitPatcher.ChangeBit((byte)Value, 1 << _bit, _isReverse ? !value : value);
                RaisePropertyChanged("IsChecked");
            }
        }
    }

    /// <summary>
    /// Reads Value as a ValveType and writes the enum's int back; ints with no named member still
    /// cast through.
    /// </summary>
    public class ValveTypeTapParam : TapParam
    {
        public ValveTypeTapParam(string name, int index, int value)
            : base(name, index, value)
        {
        }

        public ValveType ValveType
        {
            get { return (ValveType)Value; }
            set
            {
                Value = (int)value;
                RaisePropertyChanged("ValveType");
            }
        }
    }

    /// <summary>
    /// Builds entries from the ints in Param.Assigned; non-int elements are skipped and do not
    /// advance the position. Position p gives offset p % group size and group p / size + 1: with 8
    /// values per group, the tenth int (p = 9) is offset 1 of group 2, a ValveTypeTapParam. With 6
    /// values per group, offsets 6 and 7 never occur.
    /// </summary>
    public class TapParams : ObservableCollection<TapParam>
    {
        public TapParams(Param param, bool isNewVersion)
        {
            if (param == null)
                return;
            var source = param.Assigned as IEnumerable;
            if (source == null)
                return;
            int paramIndex = 0;
            // 6 values per group in the older layout, 8 in the newer one.
            int oneGroupCount = isNewVersion ? 8 : 6;
            foreach (int value in source.OfType<int>())
            {
                int index = paramIndex % oneGroupCount;
                int groupIndex = paramIndex / oneGroupCount + 1;
                switch (index)
                {
                    case 0:
                        Add(new BoolTapParam(_paramNames[index], groupIndex, value, false));
                        break;
                    case 1:
                        Add(new ValveTypeTapParam(_paramNames[index], groupIndex, value));
                        break;
                    case 2:
                        Add(new BoolTapParam(_paramNames[index], groupIndex, value, false));
                        break;
                    case 3:
                        Add(new TapParam(_paramNames[index], groupIndex, value));
                        break;
                    case 4:
                        Add(new TapParam(_paramNames[index], groupIndex, value));
                        break;
                    case 5:
                        Add(new TapParam(_paramNames[index], groupIndex, value));
                        break;
                    case 6:
                        Add(new TapParam(_paramNames[index], groupIndex, value));
                        break;
                    // The eighth value becomes four bit entries for bits 0 to 3, each holding its
                    // own copy of the same int and taking names 7 to 10. Only the reversed bit 0
                    // entry stays enabled, so only its Value is written back; the other three are
                    // for display only.
                    case 7:
                        Add(new BoolBitTapParam(_paramNames[index], groupIndex, value, 0, true));
                        Add(new BoolBitTapParam(_paramNames[index + 1], groupIndex, value, 1, false) { IsEnabled = false });
                        Add(new BoolBitTapParam(_paramNames[index + 2], groupIndex, value, 2, false) { IsEnabled = false });
                        Add(new BoolBitTapParam(_paramNames[index + 3], groupIndex, value, 3, false) { IsEnabled = false });
                        break;
                }
                paramIndex++;
            }
        }

        /// <summary>
        /// Labels by group offset; indices 7 to 10 name the four bit entries, so there are 11
        /// labels. Field initializers run before the constructor body, so the array is filled when
        /// the loop reads it.
        /// </summary>
        private readonly string[] _paramNames =
            {
                Resources.TapsControl_ManualConfig, Resources.TapsControl_ValveType, Resources.TapsControl_Revers,
                Resources.TapsControl_MaxTime, Resources.TapsControl_DovorotTime, Resources.TapsControl_Treshold,
                Resources.TapsControl_MinimumDetectionTreshol, Resources.TapParams__AutoDetect,
                Resources.TapParams__ValvePresenceOnPlusContact, Resources.TapParams__ValvePresenceOnMinusContact,
                Resources.TapParams_ConnectorTapDetection
            };
    }

    internal static class TapParamsHelper
    {
        /// <summary>
        /// A null param is left alone; otherwise Assigned is replaced by a new List&lt;int&gt; of
        /// the enabled entries' Values in order.
        /// </summary>
        public static void ToParam(this IEnumerable<TapParam> tapParams, Param param)
        {
            if (param == null)
                return;
            var assigned = tapParams.Where(p => p.IsEnabled).Select(i => i.Value).ToList();
            param.Assigned = assigned;
        }
    }
}
