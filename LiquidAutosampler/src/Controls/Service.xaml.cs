/*
 * Service page that sends a run-test command to the autosampler and lets the user pick which motor
 * to test. The command carries four Settings.Service bytes: service mode, motor, valve and light.
 * Master and Settings come in as dependency properties, and both must be set before a test is
 * sent. RunTest runs from the toolbar command and also on every change in the global flags. Each
 * such change first sets the service mode from the flags' GodMode. The motor check boxes act as a
 * single choice: checking one stores its motor code and clears the others.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Ui;
using Welnovel.Panel.Plugin.Common;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace LiquidAutosampler.Controls
{
    public partial class Service : IPluginControl, ISettingsPluginControl
    {
        private readonly SamplerPlugin _sampler;
        /// <summary>
        /// Resource text used as the first part of Title.
        /// </summary>
        private static readonly string ControlName = Properties.Resources.Test_Service;
        public SamplerWork SamplerWork
        {
            get { return (SamplerWork)GetValue(SamplerWorkProperty); }
            set { SetValue(SamplerWorkProperty, value); }
        }
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings", typeof(Settings), typeof(Service), new PropertyMetadata(null));
        public static readonly DependencyProperty MasterProperty = DependencyProperty.Register("Master", typeof(IPeripheryPluginMaster), typeof(Service), new PropertyMetadata(null));
        public static readonly DependencyProperty SamplerWorkProperty = DependencyProperty.Register("SamplerWork", typeof(SamplerWork), typeof(Service), new PropertyMetadata(null));
        /// <summary>
        /// Holds the five motor check boxes for ResetCheckBoxes. It is filled after
        /// InitializeComponent, once the named boxes exist.
        /// </summary>
        private List<CheckBox> checkBoxList;
        public Service(SamplerPlugin samplerPlugin)
        {
            InitializeComponent();
            _sampler = samplerPlugin;
            RunTestCommand =
                new PluginCommand(Properties.Resources.Test_StartTest, RunTestExecuted, RunTestCanExecute,
                    Properties.Resources.Test_StartTest)
                {
                    Icon = TryFindResource("PanelStartIcon") as System.Windows.Media.Brush,
                    DisabledIcon = TryFindResource("PanelStartIcon") as System.Windows.Media.Brush
                };
            // Reacts to any property change on the global flags, not only GodMode. GodMode gives
            // mode 1, otherwise mode 2, and the test command is then sent again. Any exception,
            // such as a null Master, is caught and ignored here.
            GlobalFlagsManager.Instance.PropertyChanged += (sender, args) =>
            {
                try
                {
                    // Before Settings is bound there is nothing to encode, so the change is
                    // skipped.
                    if (Settings == null) return;

                    Settings.Service.ServiceMode = GlobalFlagsManager.Instance.GodMode ? (byte)1 : (byte)2;
                    RunTest();
                }
                catch (Exception)
                {
                }
            };
            checkBoxList = new List<CheckBox> { xCheckBox, yCheckBox, extCheckBox, intCheckBox, sampleCheckBox };
        }
        private void RunTestExecuted(object obj)
        {
            RunTest();
        }
        /// <summary>
        /// The command is always enabled. A click with Master or Settings still null throws from
        /// RunTest.
        /// </summary>
        private bool RunTestCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// The byte order in the payload is service mode, motor, valve, light, in that order.
        /// </summary>
        private void RunTest()
        {
            Master.DataToPeriphery(_sampler,
                CommandHelper.CommandEncoder(CommandId.RunTest, new[]
                {
                    Settings.Service.ServiceMode, Settings.Service.MotorTest,
                    Settings.Service.ValveTest, Settings.Service.LightTest
                }));
        }
        /// <summary>
        /// Exposes the run-test command as the only entry.
        /// </summary>
        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                yield return RunTestCommand;
            }
        }

        public FrameworkElement Control
        {
            get { return this; }
        }
        public string Title
        {
            // Yields "<test/service resource text> [<plugin name>]".
            get { return $"{ControlName} [{SamplerPlugin.PluginName}]"; }
        }
        public System.Windows.Media.Brush TitleForeground
        {
            get { return System.Windows.Media.Brushes.Red; }
        }
        public bool IsActive { get; set; }
        public PluginCommand RunTestCommand { get; private set; }
        public Settings Settings
        {
            get { return (Settings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }
        public IPeripheryPluginMaster Master
        {
            get { return (IPeripheryPluginMaster)GetValue(MasterProperty); }
            set { SetValue(MasterProperty, value); }
        }
        /// <summary>
        /// Motor codes are 1 to 5 for the x, y, ext, int and sample boxes. A sender that is not one
        /// of these leaves MotorTest unchanged.
        /// </summary>
        private void Current_Motor(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;

            if (checkBox == null) return;

            if (checkBox.Equals(xCheckBox))
            {
                Settings.Service.MotorTest = 1;
                ResetCheckBoxes(xCheckBox);
            }
            else if (checkBox.Equals(yCheckBox))
            {
                Settings.Service.MotorTest = 2;
                ResetCheckBoxes(yCheckBox);
            }
            else if (checkBox.Equals(extCheckBox))
            {
                Settings.Service.MotorTest = 3;
                ResetCheckBoxes(extCheckBox);
            }
            else if (checkBox.Equals(intCheckBox))
            {
                Settings.Service.MotorTest = 4;
                ResetCheckBoxes(intCheckBox);
            }
            else if (checkBox.Equals(sampleCheckBox))
            {
                Settings.Service.MotorTest = 5;
                ResetCheckBoxes(sampleCheckBox);
            }
        }
        /// <summary>
        /// Unchecks every box except the given one, so at most one motor box stays checked.
        /// </summary>
        private void ResetCheckBoxes(CheckBox currentCheckBox)
        {
            foreach (var checkBox in checkBoxList)
            {
                if (!checkBox.Equals(currentCheckBox))
                {
                    checkBox.IsChecked = false;
                }
            }
        }
    }
}
