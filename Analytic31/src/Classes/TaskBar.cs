using System;
using System.Windows.Shell;
using System.Windows.Threading;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.ViewModel;
using Resources = Welnovel.Analytic31.Properties.Resources;

namespace Welnovel.Analytic31.Classes
{
    /// <summary>
    /// Shows the Panel connection of the view on the program's taskbar button: a recording overlay
    /// while a chromatogram is recorded, "connected" while a Panel is connected, "not ready" while a
    /// connection is set up but not established, none without connections. Checked once a second.
    /// </summary>
    public class TaskBar
    {
        private readonly TaskbarItemInfo _taskbarItemInfo;
        private readonly Analytic31View _view;
        private readonly DispatcherTimer _timer;
        private string _state;

        public TaskBar(TaskbarItemInfo taskbarItemInfo, Analytic31View view)
        {
            _taskbarItemInfo = taskbarItemInfo;
            _view = view;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += (sender, args) => Update();
            _timer.Start();
            Update();
        }

        private void Update()
        {
            var state = _view.InRecord ? "Record" : _view.IsConnected ? "Connected" : _view.HaveConnections ? "NotReady" : null;
            if (state == _state)
                return;
            _state = state;
            switch (state)
            {
                case "Record":
                    _taskbarItemInfo.Overlay = GuiUtils.BitmapToImageSource(Resources.Record);
                    break;
                case "Connected":
                    _taskbarItemInfo.Overlay = GuiUtils.BitmapToImageSource(Resources.Connected);
                    break;
                case "NotReady":
                    _taskbarItemInfo.Overlay = GuiUtils.BitmapToImageSource(Resources.NotReady);
                    break;
                default:
                    _taskbarItemInfo.Overlay = null;
                    break;
            }
        }
    }
}
