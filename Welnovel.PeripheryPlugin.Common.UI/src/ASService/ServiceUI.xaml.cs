using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.Periphery.ASService.UI
{
    /// <summary>
    /// Service tab of the autosamplers: service mode, sensor checks, engine and valve tests and the
    /// calibration positions of an <see cref="ASServiceModel"/>. The model talks to the device of
    /// the tab's data context (its PeripheralDevice), or to <see cref="OldCommunication"/> when the
    /// old-generation plugin gives one.
    /// </summary>
    public partial class ServiceUI : UserControl, ITabControl, IDisposable
    {
        /// <summary>
        /// Once OldCommunication is set, later data context changes no longer replace the model, so
        /// the old-generation connection keeps priority.
        /// </summary>
        private readonly DagType _dagType;
        private ASOldCommunication _oldCommunication;
        private ASServiceModel _model;

        public ServiceUI(DagType dagType)
        {
            _dagType = dagType;
            InitializeComponent();
            DataContextChanged += (sender, e) =>
            {
                if (_oldCommunication == null)
                    CreateModel(e.NewValue);
            };
        }

        public ASOldCommunication OldCommunication
        {
            get { return _oldCommunication; }
            set
            {
                _oldCommunication = value;
                CreateModel(value);
            }
        }

        private void CreateModel(object context)
        {
            // The previous model is disposed before it is replaced, so only one model is live at a
            // time.
            _model?.Dispose();
            // A null context leaves no model. The click handlers then do nothing because they call
            // it with ?.
            _model = context == null ? null : new ASServiceModel(context, _dagType);
            Root.DataContext = _model;
            // Each parameter grid is shown only when the model has that parameter set.
            GrdXYZ.Visibility = _model?.XYZParameters != null ? Visibility.Visible : Visibility.Collapsed;
            GrdZ24.Visibility = _model?.Z24Parameters != null ? Visibility.Visible : Visibility.Collapsed;
        }

        public string TabName => "Сервис";

        public VisibilityType VisibilityType => VisibilityType.OnlyInAdminMode;

        public IEnumerable<IPluginCommand> Commands => null;

        public bool IsChecked => false;

        Visibility ITabControl.Visibility => Visibility;

        private void EngineTestClick(object sender, RoutedEventArgs e)
        {
            // The button's Tag must name an EngineTest member exactly, or Enum.Parse throws.
            _model?.TestEngine((EngineTest)Enum.Parse(typeof(EngineTest), (string)((FrameworkElement)sender).Tag));
        }

        private void ClapanTestClick(object sender, RoutedEventArgs e)
        {
            // The Tag must name a ClapanTest member exactly, or Enum.Parse throws.
            _model?.TestClapan((ClapanTest)Enum.Parse(typeof(ClapanTest), (string)((FrameworkElement)sender).Tag));
        }

        private void GetPositionsClick(object sender, RoutedEventArgs e)
        {
            _model?.GetPositions(null);
        }

        private void ResetPositionsClick(object sender, RoutedEventArgs e)
        {
            _model?.ResetPositions();
        }

        private void MoveCalibrationPosClick(object sender, RoutedEventArgs e)
        {
            // If both grids have a selection, the XYZ one wins.
            if (GrdXYZ.SelectedItem is ServiceXYZParameter xyz)
                _model?.MoveCalibrationPos(xyz.Type);
            else if (GrdZ24.SelectedItem is ServiceZ24Parameter z24)
                _model?.MoveCalibrationPos(z24.Type);
        }

        public void Dispose()
        {
            _model?.Dispose();
            _model = null;
        }
    }
}
