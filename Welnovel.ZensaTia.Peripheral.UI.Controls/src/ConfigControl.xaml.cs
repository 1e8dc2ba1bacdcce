/*
 * Supplies the admin-only configuration tab. The code-behind only loads its XAML and reports the
 * resource-based tab name and visibility; it has no device access of its own.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Peripheral.Common.UI;

namespace ZensaTia.Peripheral.UI.Controls
{
    /// <summary>
    /// ConfigControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ConfigControl : UserControl, ITabControl
    {
        public ConfigControl()
        {
            this.InitializeComponent();
        }

        public string TabName
        {
            get { return Properties.Resources.ConfigControl_TabName_Configuration; }
        }

        public VisibilityType VisibilityType
        {
            get { return VisibilityType.OnlyInAdminMode; }
        }

        public IEnumerable<IPluginCommand> Commands { get; private set; }

        public bool IsChecked { get; set; }
    }
}
