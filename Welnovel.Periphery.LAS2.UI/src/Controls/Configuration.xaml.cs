/*
 * A WPF tab for the autosampler's configuration. It only names itself from a resource string plus
 * the plugin name and builds its XAML. It reports itself as always visible and has no plugin
 * commands.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.Panel.Periphery.Common.Ui.Helpers;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Periphery.LAS2.Properties;


namespace Welnovel.Periphery.LAS2.UI.Controls
{
    /// <summary>
    /// Configuration.xaml 的交互逻辑
    /// </summary>
    public partial class Configuration : UserControl,ITabControl
    {

        /// <summary>
        /// The tab title is this resource text followed by the plugin name in brackets.
        /// </summary>
        private static readonly string ControlName = Welnovel.Periphery.LAS2.Properties.Resources.ConfigurationEditorName ;
        public string TabName
        {
            get
            {
                return string.Format("{0} [{1}]", ControlName, Plugin.PluginName);
            }
        }

        Visibility ITabControl.Visibility
        {
            get
            {
                return this.Visibility;
            }
        }

        public VisibilityType VisibilityType
        {
            get { return VisibilityType.Always; }
        }

        public System.Collections.Generic.IEnumerable<IPluginCommand> Commands
        {
            // Returns null rather than an empty sequence, so this tab offers no commands.
            get { return null; }
        }

        /// <summary>
        /// Plain stored flag; this class never reads it.
        /// </summary>
        public bool IsChecked { get; set; }
        public Configuration()
        {
            InitializeComponent();
        
        
        }



    }



}
