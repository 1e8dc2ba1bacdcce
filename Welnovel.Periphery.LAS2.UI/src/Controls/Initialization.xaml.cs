/*
 * A WPF tab that shows the autosampler state. It only builds its XAML and names itself from a
 * resource string plus the plugin name. It is always visible and has no commands.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Periphery.LAS2.Properties;

namespace Welnovel.Periphery.LAS2.UI.Controls
{
    public partial class Initialization : UserControl, ITabControl
    {


        /// <summary>
        /// The tab title combines this resource text with the plugin name in brackets.
        /// </summary>
        private static readonly string ControlName = Welnovel.Periphery.LAS2.Properties.Resources.Common_State ;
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
            // Returns null rather than an empty sequence.
            get { return null; }
        }



        public bool IsChecked { get; set; }

        public Initialization()
        {
            InitializeComponent();
        }


   
    }
}
