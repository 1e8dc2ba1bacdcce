/*
 * Hosts the initialization view as a plugin control: it hands itself to the host as the control,
 * builds its title from a resource name and the plugin name, and carries Settings, Master and
 * SamplerWork as dependency properties so the XAML can bind to whatever values the host assigns.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Panel.Periphery.Common;
using LiquidAutosampler.Properties;

namespace LiquidAutosampler.Controls
{
    /// <summary>
    /// Interaction logic for Initialization.xaml
    /// </summary>
    public partial class Initialization : IPluginControl, ISettingsPluginControl
    {
        /// <summary>
        /// Read once when the type is first used, so the title keeps that resource string for the
        /// rest of the process.
        /// </summary>
        private static readonly string ControlName = Properties.Resources.InitializationWindow;

        public Initialization()
        {
            InitializeComponent();
        }

        public IEnumerable<IPluginCommand> Commands
        {
            // No commands are offered, and callers get null here rather than an empty sequence.
            get { return null; }
        }

        public FrameworkElement Control
        {
            get { return this; }
        }

        public string Title
        {
            // Joins the two names as "name [plugin]", so the names A and B give "A [B]".
            get { return string.Format("{0} [{1}]", ControlName, SamplerPlugin.PluginName); }
        }

        public Brush TitleForeground
        {
            get
            {
                return Brushes.Black;
            }
        }

        public bool IsActive { get; set; }

        /// <summary>
        /// Registered with a null default, so Settings reads null until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register("Settings", typeof(Settings), typeof(Initialization), new PropertyMetadata(default(Settings)));

        public Settings Settings
        {
            get { return (Settings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        public static readonly DependencyProperty MasterProperty =
            DependencyProperty.Register("Master", typeof(IPeripheryPluginMaster), typeof(Initialization), new PropertyMetadata(default(IPeripheryPluginMaster)));

        public IPeripheryPluginMaster Master
        {
            get { return (IPeripheryPluginMaster)GetValue(MasterProperty); }
            set { SetValue(MasterProperty, value); }
        }

        public static readonly DependencyProperty SamplerWorkProperty =
            DependencyProperty.Register("SamplerWork", typeof(SamplerWork), typeof(Initialization), new PropertyMetadata(default(SamplerWork)));

        public SamplerWork SamplerWork
        {
            get { return (SamplerWork)GetValue(SamplerWorkProperty); }
            set { SetValue(SamplerWorkProperty, value); }
        }
    }
}
