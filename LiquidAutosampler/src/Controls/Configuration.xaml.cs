/*
 * Supplies the configuration tab to the plugin host. It gives a title built from a resource label
 * and the plugin name, black title text and no toolbar commands. It also exposes Settings, Master
 * and SamplerWork as dependency properties that the host can set and bind.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Welnovel.Panel.Periphery.Common;

namespace LiquidAutosampler.Controls
{
    /// <summary>
    /// Configuration tab: the sampler configuration of the settings (syringe, needle depths, speeds,
    /// volumes, delays), checked against its limits as it is typed.
    /// </summary>
    public partial class Configuration : IPluginControl, ISettingsPluginControl
    {
        /// <summary>
        /// Read from the resource file once, when the type is first used, so a later change of UI
        /// culture does not change it.
        /// </summary>
        private static readonly string ControlName = Properties.Resources.ConfigurationEditorName;

        public Configuration()
        {
            InitializeComponent();
        }

        public IEnumerable<IPluginCommand> Commands
        {
            // Returns null rather than an empty sequence, so callers must allow for null.
            get { return null; }
        }

        public FrameworkElement Control
        {
            get { return this; }
        }

        public string Title
        {
            // Example: a label "Config" and plugin name "Sampler" give "Config [Sampler]".
            get { return string.Format("{0} [{1}]", ControlName, SamplerPlugin.PluginName); }
        }

        public Brush TitleForeground
        {
            get { return Brushes.Black; }
        }

        public bool IsActive { get; set; }

        /// <summary>
        /// Each of these dependency properties defaults to null until the host assigns it.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register("Settings", typeof(Settings), typeof(Configuration), new PropertyMetadata(default(Settings)));

        public Settings Settings
        {
            get { return (Settings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        public static readonly DependencyProperty MasterProperty =
            DependencyProperty.Register("Master", typeof(IPeripheryPluginMaster), typeof(Configuration), new PropertyMetadata(default(IPeripheryPluginMaster)));

        public IPeripheryPluginMaster Master
        {
            get { return (IPeripheryPluginMaster)GetValue(MasterProperty); }
            set { SetValue(MasterProperty, value); }
        }

        public static readonly DependencyProperty SamplerWorkProperty =
            DependencyProperty.Register("SamplerWork", typeof(SamplerWork), typeof(Configuration), new PropertyMetadata(default(SamplerWork)));

        public SamplerWork SamplerWork
        {
            get { return (SamplerWork)GetValue(SamplerWorkProperty); }
            set { SetValue(SamplerWorkProperty, value); }
        }
    }
}
