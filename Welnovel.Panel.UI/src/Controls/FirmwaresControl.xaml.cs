/*
 * Shows the firmware grid and runs firmware upload commands for the active profile's instrument.
 * It also serves as the message, file-name and edit services that an upload asks for.
 * CommandFirmwareCanExecute enables the command only while nothing else in the profile is busy.
 * CommandFirmwareExecuted starts the upload on a work item, either through the metadata of the
 * device's Version parameter or through the instrument, with this control passed as
 * IFirmwareService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Profile;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    ///     Логика взаимодействия для FirmwaresControl.xaml
    /// </summary>
    public partial class FirmwaresControl : IFirmwareService, IPopupMessageService, IFileNameService, IEditService
    {
        public FirmwaresControl()
        {
            InitializeComponent();
        }

        private void CommandFirmwareCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The starting value is false, so every early return leaves the command disabled. It
            // is enabled only with a grid, an active profile, an idle scheduler, no busy task
            // manager, an instrument that supports upload, the allow checkbox checked, and no
            // upload already running.
            e.CanExecute = false;
            if (GrdFirmwares == null)
            {
                return;
            }
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
            {
                return;
            }
            if (profile.SchedulerManager.IsBusy)
            {
                return;
            }
            if (profile.TaskManagers.Any(tm => tm.IsBusy))
            {
                return;
            }
            var firmwareInstrument = profile.Instrument as IFirmwareUploadSupport;
            if (firmwareInstrument == null)
            {
                return;
            }
            e.CanExecute = (GrdFirmwares != null) && ChbAllowFirmware.IsChecked.GetValueOrDefault() &&
                           (!firmwareInstrument.IsUploading);
        }

        private void CommandFirmwareExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (ProfileManager.Instance.ActiveProfile == null)
            {
                return;
            }

            var instrument = ProfileManager.Instance.ActiveProfile.Instrument as IFirmwareUploadSupport;
            if (instrument == null)
            {
                return;
            }

            var rootElement = e.OriginalSource as FrameworkElement;
            if (rootElement == null)
            {
                return;
            }

            // The target device is the data context of the element that raised the command, such
            // as a control in a grid row bound to a ChromatographDevice.
            var device = rootElement.DataContext as ChromatographDevice;
            if (device == null)
            {
                return;
            }

            var firmwareParam = device.Params.FirstOrDefault(p => p.Id.ParamId == "Version");
            if (firmwareParam != null)
            {
                // A device whose Version parameter carries IFirmwareSupportPeripheralDevice
                // metadata uploads through that metadata, and the instrument path is skipped.
                var dev = firmwareParam.Metadata as IFirmwareSupportPeripheralDevice;
                if (dev != null)
                {
                    PanelThreadHelper.QueueUserWorkItem(() =>
                    {
                        dev.Upload(firmwareParam);
                    });
                    return;
                }
            }

            // Runs on a queued work item; any exception from the instrument upload is caught
            // inside the work item.
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                try
                {
                    instrument.Upload(device.ProtocolName, device.Index, this);
                }
                catch
                {
                }
            });
        }

        #region Implement

        /// <summary>
        /// Each service property returns this control itself.
        /// </summary>
        public IPopupMessageService MessageService
        {
            get { return this; }
        }

        public IFileNameService FileService
        {
            get { return this; }
        }

        public IEditService EditService
        {
            get { return this; }
        }

        #region IPopupMessageService

        public void ShowMessage(string message, string[] messageParams, uint color)
        {
            try
            {
                // message is a format string filled from messageParams. If formatting throws, for
                // example "{2}" with only two parameters, the error is logged and the raw message
                // is shown. Both paths pass the fixed colour 0xFFFF0000u.
                PopupMessageService.ShowMessage(string.Format(message, messageParams), 0xFFFF0000u);
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{F636F2CC-0596-4DCC-B534-C133DA474AF4}");
                PopupMessageService.ShowMessage(message, 0xFFFF0000u);
            }
        }

        #endregion

        #region IFileNameService

        public string GetFileName(string subdir, string title)
        {
            // The open dialog starts in a "Firmware" folder under the logger's log folder.
            return FileNameService.GetOpenFileName(System.IO.Path.Combine(EventsLogger.GetLogFolder(), "Firmware"),
                title);
        }

        #endregion

        #region IEditService

        /// <summary>
        /// Blocks the calling thread until the editor raises Exited, then returns the editor's
        /// Confirm. The editor is built and shown through Dispatcher.Invoke, so it is created on
        /// the control's dispatcher thread.
        /// </summary>
        public bool Edit(string editorTitle, IEnumerable<IEditableItem> items)
        {
            EditorControl control = null;
            var mevent = new ManualResetEvent(false);
            mevent.Reset();
            Dispatcher.Invoke(
                (Action) delegate
                {
                    control = new EditorControl { Title = editorTitle, EditableItems = items };
                    control.Exited +=
                        delegate
                        {
                            mevent.Set();
                        };
                    ContentHostingService.Show(control, null);
                });
            mevent.WaitOne();
            // control is assigned inside Invoke, which returns before WaitOne, so it is set by
            // this point.
            return control.Confirm;
        }

        #endregion

        #endregion
    }
}
