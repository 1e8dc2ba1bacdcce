/*
 * A WPF tab that drives calibration and service actions on a liquid autosampler. It picks up the
 * device from its data context, and every handler returns early while no device is set. Clicks on
 * named elements write a stage code or a motion direction into the device's calibration model. The
 * model's stage, direction and step number are then sent to the device as a three-byte calibration
 * command. Two buttons switch between work and service mode and between the two tap positions,
 * using their own displayed text to decide which command to send.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.Panel.Periphery.Common.Ui.Helpers;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Periphery.LAS2.Properties;



namespace Welnovel.Periphery.LAS2.UI.Controls
{
    /// <summary>
    /// Calibration.xaml 的交互逻辑
    /// </summary>
    public partial class Calibration : UserControl, ITabControl
    {


        /// <summary>
        /// The resource text is read once, when the type is first used, and TabName joins it with
        /// the plugin name: "Cal" and "LAS" would give "Cal [LAS]".
        /// </summary>
        private static readonly string ControlName = Welnovel.Periphery.LAS2.Properties.Resources.Calibration;
        public string TabName
        {
            get
            {
                return string.Format("{0} [{1}]", ControlName, Plugin.PluginName);
            }
        }

        /// <summary>
        /// Explicit interface member that returns the control's own WPF Visibility.
        /// </summary>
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

        /// <summary>
        /// Returns null rather than an empty sequence, so this tab adds no plugin commands.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IPluginCommand> Commands
        {
            get { return null; }
        }



        /// <summary>
        /// Plain stored flag; nothing in this class reads or writes it.
        /// </summary>
        public bool IsChecked { get; set; }




        public Calibration()
        {
            InitializeComponent();

            // Device is refreshed on every data-context change, so the tab follows whichever
            // device it is bound to.
            this.DataContextChanged += LasCalibration_DataContextChanged;


        }

        /// <summary>
        /// Null until the data context yields an LASDevice, so every handler below checks it before
        /// use.
        /// </summary>
        public LASDevice Device
        {
            get;
            private set;
        }


        private void LasCalibration_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The "PeripheralDevice" value is read from the data context; the "as" cast leaves
            // Device null if that value is not an LASDevice.
            Device = GroupEditDataGrid.GetValue(this.DataContext, "PeripheralDevice") as LASDevice;

        }

        /// <summary>
        /// Only records the chosen target in the model and sends nothing. The stage reaches the
        /// device with the next send from CalibrationHandler, for example a direction button or
        /// Start.
        /// </summary>
        private void PositionHandler(object sender, MouseButtonEventArgs e)
        {
            var senderAsButton = sender as FrameworkElement;
            if (senderAsButton==null)
            {
                return;
            }
            var device = Device;
            if (device==null)
            {
                return;
            }

            var calibration = device.LasModel.Calibration;
            // Targets map to stages 3 to 8 (Vial1 3, Vial61 4, SolventA 5, SolventC 6, WashingPort
            // 7, Tap 8), while Save and Cancel use stages 1 and 2. An unknown name returns and
            // leaves the model unchanged.
            switch (senderAsButton.Name)
            {
                case "Vial1":
                    {
                        calibration.CalibrationStage = 3;
                        calibration.PositionMessage = Welnovel.Periphery.LAS2.Properties.Resources.Calibration_Vial1Position;
                    }
                    break;
                case "Vial61":
                    {
                        calibration.CalibrationStage = 4;
                        calibration.PositionMessage = Welnovel.Periphery.LAS2.Properties.Resources.Calibration_Vial61Position;
                    }
                    break;
                case "SolventA":
                    {
                        calibration.CalibrationStage = 5;
                        calibration.PositionMessage = Welnovel.Periphery.LAS2.Properties.Resources.Calibration_SolventAPosition;
                    }
                    break;
                case "SolventC":
                    {
                        calibration.CalibrationStage = 6;
                        calibration.PositionMessage = Welnovel.Periphery.LAS2.Properties.Resources.Calibration_SolventCPosition;
                    }
                    break;
                case "WashingPort":
                    {
                        calibration.CalibrationStage = 7;
                        calibration.PositionMessage = Welnovel.Periphery.LAS2.Properties.Resources.Calibration_WashingPortPosition;
                    }
                    break;
                case "Tap":
                    {
                        calibration.CalibrationStage = 8;
                        calibration.PositionMessage = Welnovel.Periphery.LAS2.Properties.Resources.Calibration_TapPosition;
                    }
                    break;
                default:
                    return;

            }
        }

        /// <summary>
        /// Each case changes the model, sends it, then changes the model again, so the value sent
        /// is the one set just before the send.
        /// </summary>
        private void CalibrationHandler(object sender, RoutedEventArgs e)
        {
            var senderAsButton = sender as FrameworkElement;
            if (senderAsButton == null)
            {
                return;
            }
            var device = Device;
            if (device == null)
            {
                return;
            }
            var calibration = device.LasModel.Calibration;
            switch (senderAsButton.Name)
            {
                // Start sends whatever stage the last position click selected and only then marks
                // calibration as started.
                case "Start":
                    {
                        PrepareCalibrationDataAndSend();
                        calibration.CalibrationStarted = true;
                    }
                    break;
                case "Save":
                    {
                        // Save sends stage 1 and Cancel sends stage 2. Both clear the started flag
                        // only after the send.
                        calibration.CalibrationStage = 1;
                        PrepareCalibrationDataAndSend();
                        calibration.CalibrationStarted = false;
                    }
                    break;
                case "Cancel":
                    {
                        calibration.CalibrationStage = 2;
                        PrepareCalibrationDataAndSend();
                        calibration.CalibrationStarted = false;
                    }
                    break;
                case "Left":
                    {
                        // Direction codes are Left 1, Right 2, Down 3, Up 4. The direction is
                        // reset to 0 after the send so that later Start, Save or Cancel messages
                        // carry no motion. For example, with stage 3 and step number 5, Left sends
                        // {3, 1, 5}.
                        calibration.MotionDirection = 1;
                        PrepareCalibrationDataAndSend();
                        calibration.MotionDirection = 0;
                        break;
                    }
                case "Down":
                    {
                        calibration.MotionDirection = 3;
                        PrepareCalibrationDataAndSend();
                        calibration.MotionDirection = 0;
                        break;
                    }
                case "Right":
                    {
                        calibration.MotionDirection = 2;
                        PrepareCalibrationDataAndSend();
                        calibration.MotionDirection = 0;
                        break;
                    }
                case "Up":
                    {
                        calibration.MotionDirection = 4;
                        PrepareCalibrationDataAndSend();
                        calibration.MotionDirection = 0;
                        break;
                    }


                default:
                    return;

            }

        }

        /// <summary>
        /// The payload order is stage, direction, step number, one byte each.
        /// </summary>
        private void PrepareCalibrationDataAndSend()
        {
            var device = Device;
            if (device==null)
            {
                return;
            }
            var calibration = device.LasModel.Calibration;

            device.CommandToManager(CommandId.Calibration, new byte[]
            {
                calibration.CalibrationStage,
                calibration.MotionDirection,
                calibration.StepNumber
            });


        }

        /// <summary>
        /// The decision is based on the mode text shown in the model. Any other text, including
        /// null, switches to work mode; the work-mode text switches to service mode. Each switch
        /// also updates the device flag and sends the matching mode command.
        /// </summary>
        private void ModeChangeButton_Click(object sender, RoutedEventArgs e)
        {
            var device = Device;
            if (device == null)
            {
                return;
            }

            var model = device.LasModel.Calibration;
            if (model.AutosamplerMode != Welnovel.Periphery.LAS2.Properties.Resources.AutoSampler_WorkMode)
            {
                model.AutosamplerMode = Welnovel.Periphery.LAS2.Properties.Resources.AutoSampler_WorkMode;
                device.WorkMode = false;
                device.CommandToManager(CommandId.WorkMode, null);
            }
            else
            {
                model.AutosamplerMode = Welnovel.Periphery.LAS2.Properties.Resources.AutoSampler_ServiceMode;
                device.WorkMode = true;
                device.CommandToManager(CommandId.ServiceMode, null);
            }

        }

        private void Position_Click(object sender, RoutedEventArgs e)
        {
            var device = Device;
            if (device == null)
            {
                return;
            }

            // The button label names the tap position that a click will select. A click sends that
            // position's command and then relabels the button to the other position. The cast
            // requires Content to be a string or null; any other type throws. Any label other than
            // the A text sends the B command.
            if ((string)Position.Content == Welnovel.Periphery.LAS2.Properties.Resources.Service_TapPosition_A)
            {
                device.CommandToManager(CommandId.TapAPosition, null);
                Position.Content = Welnovel.Periphery.LAS2.Properties.Resources.Service_TapPosition_B;
            }
            else
            {
                device.CommandToManager(CommandId.TapBPosition, null);

                Position.Content = Welnovel.Periphery.LAS2.Properties.Resources.Service_TapPosition_A;
            }
        }

    }
}
