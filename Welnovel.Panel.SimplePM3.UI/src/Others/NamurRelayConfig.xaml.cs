/*
 * Follows the same pattern for relay configuration held as RelayFlags. NamurRelayConfig opens an
 * editor bound to the parameter and lists the set flag names for display. NamurRelay2ConfigControl
 * reuses it under the relay 2 id. RelayFlagsConverter maps one flag to a checked state and back.
 * The value is read as a 16-bit number before it is cast to RelayFlags.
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
    /// Interaction logic for NamurRelayConfig.xaml
    /// </summary>
    public partial class NamurRelayConfig : UserControl, IExtEdit, IPluginMetadata
    {
        public NamurRelayConfig()
        {
            InitializeComponent();
        }

        public virtual string Id
        {
            get { return "Namur_Relay1Config"; }
        }

        public virtual object GetEditor(Param contextParam, string version)
        {
            return new NamurRelayConfig { DataContext = contextParam };
        }

        public void StoreParam(object editor, Param param)
        {
        }

        /// <summary>
        /// Lists, in enum order, every RelayFlags member whose bits are all present, joined by ",
        /// ". A null Assigned converts to 0, and values above 65535 throw OverflowException.
        /// </summary>
        public string GetVisualValue(Param param)
        {
            var flags = (RelayFlags)Convert.ToUInt16(param.Assigned);
            var result = new List<RelayFlags>();
            foreach (var flag in Enum.GetValues(typeof(RelayFlags)).OfType<RelayFlags>())
            {
                if (flags.HasFlag(flag))
                {
                    result.Add(flag);
                }
            }
            return string.Join(", ", result);
        }
    }

    public class NamurRelay2ConfigControl : NamurRelayConfig
    {
        public override string Id
        {
            get { return "Namur_Relay2Config"; }
        }
    }

    internal class RelayFlagsConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var curFlag = (RelayFlags)System.Convert.ToUInt16(value);
            var fe = parameter as FrameworkElement;
            if (fe == null)
                return false;
            // The flag under test comes from the parameter element's DataContext. Any other
            // DataContext type tests flag 0, which is always reported as set.
            var flag = (RelayFlags)(fe.DataContext is RelayFlags ? (RelayFlags)fe.DataContext : 0);
            return (curFlag & flag) == flag;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isChecked = value is bool && (bool)value;
            var fe = parameter as FrameworkElement;
            if (fe == null)
                return false;
            // Tag supplies the base value. Checked ORs the DataContext flag in; unchecked XORs it,
            // which clears it only when the base already has it.
            var valueFlag = (RelayFlags)System.Convert.ToUInt16(fe.Tag);
            var dcFlag = (RelayFlags)(fe.DataContext is RelayFlags ? (RelayFlags)fe.DataContext : 0);

            return isChecked ? valueFlag | dcFlag : valueFlag ^ dcFlag;
        }

        #endregion
    }
}
