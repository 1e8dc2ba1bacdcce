/*
 * Plugin and editor for a parameter that holds IP addresses. The same class is the plugin: its
 * GetEditor creates a separate instance bound to the parameter with an IpParamsSet. It is also the
 * view that StoreParam later reads the edited set back from. The summary shows only the first
 * address.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    /// <summary>
    /// Interaction logic for IpConfigControl.xaml
    /// </summary>
    public partial class IpConfigControl : UserControl, IExtEdit, IPluginMetadata
    {
        private const string ID = "C_IPAddr";

        /// <summary>
        /// Holds the editable address rows that the XAML binds to; it stays null until GetEditor
        /// fills it.
        /// </summary>
        public static readonly DependencyProperty IpParamsProperty =
            DependencyProperty.Register("IpParams", typeof(IpParamsSet), typeof(IpConfigControl),
                                        new PropertyMetadata(null));

		public IpParamsSet IpParams
		{
			get { return (IpParamsSet)GetValue(IpParamsProperty); }
			set { SetValue(IpParamsProperty, value); }
		}

        public IpConfigControl()
        {
            InitializeComponent();
        }

        #region IExtEdit Members

        string IPluginMetadata.Id
        {
            get { return ID; }
        }

        object IExtEdit.GetEditor(Param contextParam, string version)
        {
            var editor = new IpConfigControl() { DataContext = contextParam, IpParams = new IpParamsSet(contextParam) };
            return editor;
        }

        void IExtEdit.StoreParam(object editor, Param param)
        {
            var view = editor as IpConfigControl;
            // An editor without a row set leaves the parameter untouched.
            if (view == null || view.IpParams == null) return;
            view.IpParams.ToParam(param);
        }
        public string GetVisualValue(Param param)
        {
            var value = new IpParamsSet(param).FirstOrDefault();
            if (value != null)
            {
                // Ip holds the unsigned 32-bit value taken from IPAddress.Address, so passing it
                // back rebuilds the same dotted address. An empty or non-list value returns null.
                return new System.Net.IPAddress(value.Ip).ToString();
            }
            return null;
        }

        #endregion
    }
}
