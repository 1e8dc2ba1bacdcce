/*
 * Turns clicks on the calibration tab into calibration command frames for the sampler. The
 * position and move handlers write a stage or a direction into the shared Settings.Calibration
 * object, and both pass it to Send. Send encodes the stage, direction and step number and hands
 * them to the host through Master. A click does nothing while Settings, its Calibration or Master
 * is unset.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using LiquidAutosampler.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;
using CommandHelper = Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers.CommandHelper;

namespace LiquidAutosampler.Controls
{
    /// <summary>
    /// Calibration tab: choose the position to teach, move the carriage to it step by step, then save
    /// or cancel; every action goes to the sampler as a calibration command (stage, direction, steps).
    /// </summary>
    public partial class Calibration : IPluginControl, ISettingsPluginControl
    {
        private static readonly string ControlName = Properties.Resources.Calibration;
        private readonly SamplerPlugin _sampler;

        public Calibration(SamplerPlugin samplerPlugin)
        {
            InitializeComponent();
            _sampler = samplerPlugin;
        }

        /// <summary>
        /// The button name picks the stage. A button named N is parsed as the member
        /// "NCalibrationPosition". If no such member exists, "Save" completes calibration and every
        /// other name cancels it.
        /// </summary>
        private void PositionHandler(object sender, RoutedEventArgs e)
        {
            var calibration = Settings?.Calibration;
            if (calibration == null) return;
            CalibrationStages stage;
            if (!Enum.TryParse(((FrameworkElement)sender).Name + "CalibrationPosition", out stage))
            {
                stage = ((FrameworkElement)sender).Name == "Save" ? CalibrationStages.CompleteCalibration : CalibrationStages.CancelCalibration;
            }
            // The stage stays stored in Settings.Calibration after sending, so later move frames
            // carry the same stage.
            calibration.CalibrationStage = (byte)stage;
            Send(calibration);
        }

        private void MoveHandler(object sender, RoutedEventArgs e)
        {
            var calibration = Settings?.Calibration;
            if (calibration == null) return;
            var name = ((FrameworkElement)sender).Name;
            // Left and Right move along X, and Down moves along Y. Any other button name, not only
            // "Up", moves Y up.
            calibration.MotionDirection = (byte)(name == "Left" ? Directions.XLeft : name == "Right" ? Directions.XRight : name == "Down" ? Directions.YDown : Directions.YUp);
            Send(calibration);
            // Reset after sending, so the next position frame carries no motion. The step number
            // is left as it was set.
            calibration.MotionDirection = (byte)Directions.NoDirection;
        }

        /// <summary>The calibration frame bytes: stage, direction, step count.</summary>
        private void Send(LASCalibration calibration)
        {
            // With no host assigned, the click is dropped without any message.
            if (Master == null) return;
            // Locking on the host object serializes this send with any other code that locks the
            // same Master instance.
            lock (Master)
            {
                Master.DataToPeriphery(_sampler, CommandHelper.CommandEncoder(CommandId.Calibration,
                    new[] { calibration.CalibrationStage, calibration.MotionDirection, calibration.StepNumber }));
            }
        }

        public IEnumerable<IPluginCommand> Commands
        {
            // Null rather than an empty sequence, so this tab adds no toolbar commands and callers
            // must allow for null.
            get { return null; }
        }

        public FrameworkElement Control
        {
            get { return this; }
        }

        public string Title
        {
            get { return string.Format("{0} [{1}]", ControlName, SamplerPlugin.PluginName); }
        }

        public Brush TitleForeground
        {
            get { return Brushes.Red; }
        }

        public bool IsActive { get; set; }

        /// <summary>
        /// Settings, Master and SamplerWork each default to null until the host assigns them, which
        /// is why the handlers check Settings and Master before use.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register("Settings", typeof(Settings), typeof(Calibration), new PropertyMetadata(default(Settings)));

        public Settings Settings
        {
            get { return (Settings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        public static readonly DependencyProperty MasterProperty =
            DependencyProperty.Register("Master", typeof(IPeripheryPluginMaster), typeof(Calibration), new PropertyMetadata(default(IPeripheryPluginMaster)));

        public IPeripheryPluginMaster Master
        {
            get { return (IPeripheryPluginMaster)GetValue(MasterProperty); }
            set { SetValue(MasterProperty, value); }
        }

        public static readonly DependencyProperty SamplerWorkProperty =
            DependencyProperty.Register("SamplerWork", typeof(SamplerWork), typeof(Calibration), new PropertyMetadata(default(SamplerWork)));

        public SamplerWork SamplerWork
        {
            get { return (SamplerWork)GetValue(SamplerWorkProperty); }
            set { SetValue(SamplerWorkProperty, value); }
        }
    }
}
