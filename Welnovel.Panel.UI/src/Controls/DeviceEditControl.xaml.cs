/*
 * Device parameter editor code-behind with a bindable ParameterType. It offers an external filter
 * event that callers raise through InvokeOnExternalFilter, passing the Param as the sender.
 */
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.Common;


namespace Welnovel.Panel.UI.Controls
{
    public partial class DeviceEditControl
    {
        public static DependencyProperty ParamTypeProperty =
            DependencyProperty.Register("ParamType", typeof (ParameterType), typeof (DeviceEditControl));

        public ParameterType ParamType
        {
            get { return (ParameterType) GetValue(ParamTypeProperty); }
            set { SetValue(ParamTypeProperty, value); }
        }

        public event FilterEventHandler OnExternalFilter;

        /// <summary>
        /// Copies the delegate before testing it so a concurrent unsubscribe cannot leave a null
        /// call. With no subscribers, nothing happens and the FilterEventArgs stay as given.
        /// </summary>
        public void InvokeOnExternalFilter(Param param, FilterEventArgs e)
        {
            var ev = OnExternalFilter;
            if (ev != null) ev(param, e);
        }
        public DeviceEditControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
