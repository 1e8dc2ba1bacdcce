/*
 * Edits and summarizes an LED configuration value held as LedFlags, read as a 16-bit number.
 * NamurLedConfigControl opens an editor bound to the parameter and turns the parameter's value
 * into a comma-separated list of set flag names. Its subclasses reuse it under the ids for LEDs 2
 * and 3. LedFlagsConverter links one flag, taken from an element's DataContext, to a checked
 * state, and links that state back to a combined flag value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;


namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.Others
{
    /// <summary>
    /// Interaction logic for NamurLedConfigControl.xaml
    /// </summary>
    public partial class NamurLedConfigControl : UserControl, IExtEdit, IPluginMetadata
    {
        public NamurLedConfigControl()
        {
            InitializeComponent();
        }

        #region Implementation of IExtEdit

        public virtual string Id
        {
            get { return "Namur_Led1Config"; }
        }

        public virtual object GetEditor(Param contextParam, string version)
        {
            return new NamurLedConfigControl {DataContext = contextParam};
        }

        public void StoreParam(object editor, Param param)
        {
        }

        /// <summary>
        /// Includes every enum member whose bits are all set in the value, in enum order. A value
        /// covering two members yields their two names joined by ", ". Values outside 0 to 65535
        /// make Convert.ToUInt16 throw OverflowException.
        /// </summary>
        public string GetVisualValue(Param param)
        {
            var flags = (LedFlags) Convert.ToUInt16(param.Assigned);
            var result = new List<LedFlags>();
            foreach (var flag in Enum.GetValues(typeof(LedFlags)).OfType<LedFlags>())
            {
                if (flags.HasFlag(flag))
                {
                    result.Add(flag);
                }
            }
            return string.Join(", ", result);
        }
        #endregion
    }
    public class NamurLed2ConfigControl : NamurLedConfigControl
    {
        public override string Id
        {
            get { return "Namur_Led2Config"; }
        }
    }
    public class NamurLed3ConfigControl : NamurLedConfigControl
    {
        public override string Id
        {
            get { return "Namur_Led3Config"; }
        }
    }
    internal class LedFlagsConverter:IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var curFlag = (LedFlags) System.Convert.ToUInt16(value);
            var fe = parameter as FrameworkElement;
            if (fe == null)
                return false;
            // A DataContext that is not LedFlags gives flag 0, and because (x & 0) == 0, the
            // result is then true.
            var flag = (LedFlags)(fe.DataContext is LedFlags ? (LedFlags)fe.DataContext : 0);
            return (curFlag & flag)==flag;

        }

        /// <summary>
        /// The numeric value in the element's Tag is the base. Checking ORs the DataContext flag
        /// into it, and unchecking XORs the flag, which clears it when the base holds it. With no
        /// element, false is returned instead of flags.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isChecked = value is bool && (bool)value;
            var fe = parameter as FrameworkElement;
            if (fe == null)
                return false;
            var valueFlag= (LedFlags)System.Convert.ToUInt16(fe.Tag);
            var dcFlag = (LedFlags)(fe.DataContext is LedFlags ? (LedFlags)fe.DataContext : 0);

            return isChecked ? valueFlag | dcFlag : valueFlag ^ dcFlag;
        }

        #endregion
    }
}
