/*
 * Converts between three default-device values (plugin id, direct connection, device number) and
 * one entry of the scheduler manager's connected devices. Convert takes the Scheduler from the
 * DataContext of the FrameworkElement passed as parameter, goes up to its SchedulerManager and
 * returns the first matching device pair. ConvertBack reads the same three values from a chosen
 * pair and writes them into the scheduler's Settings through a queued work item, so the binding
 * itself writes nothing.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.Communication;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.UI.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class DefaultDeviceConverter : MultiConverterBase<DefaultDeviceConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var element = parameter as FrameworkElement;
                if (element == null)
                    return null;

                var scheduler = element.DataContext as Model.Scheduler;
                if (scheduler == null)
                    return null;

                // A multi-binding passes UnsetValue while a source is not yet resolved; returning
                // null then avoids casting it.
                if (values.Any(v => ReferenceEquals(v, DependencyProperty.UnsetValue)))
                    return null;

                string defaultPluginId = values[0] as string;
                var defaultDirectConnection = values[1] as ConnectionParameters;
                // A null or non-int value makes this cast throw, and the catch turns that into
                // null.
                int defaultDeviceNumber = (int)values[2];
                // A device matches on plugin id plus either a passive plugin or its channel: an
                // instrument channel must have the same DeviceNumber, and any other channel is
                // cast to DirectPeripheralChannel and compared by Parameters. A null channel, or
                // one of another type, ends in the catch; no match gives the default pair with a
                // null Key.
                return scheduler.GetParent<SchedulerManager>().ConnectedDevices.
                    FirstOrDefault(d => d.Value.Id == defaultPluginId && ((d.Value is IPassivePeripheralPlugin) ||
                     (d.Key.Communication.Channel != null && (d.Key.Communication.Channel) is InstrumentPeripheralChannel
                       ? (((InstrumentPeripheralChannel)d.Key.Communication.Channel).DataParam.Id.DeviceNumber == defaultDeviceNumber)
                       : (((DirectPeripheralChannel)d.Key.Communication.Channel).Parameters.Equals(defaultDirectConnection)))));
            }
            catch
            {
                return null;
            }
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var element = parameter as FrameworkElement;
            if (element == null)
                return null;

            var scheduler = element.DataContext as Model.Scheduler;
            if (scheduler == null)
                return null;

            // A null or non-pair value becomes the default pair, whose null Key means no device
            // was chosen, so an empty array is returned and no setting is written.
            var device = (value as KeyValuePair<IPeripheralDevice, IPeripheralPlugin>?).GetValueOrDefault();
            if (device.Key == null)
                return new object[0];

            string defaultPluginId = device.Value.Id;
            ConnectionParameters defaultDirectConnection = null;
            var directChannel = device.Key.Communication.Channel as DirectPeripheralChannel;
            var instrumentChannel = device.Key.Communication.Channel as InstrumentPeripheralChannel;
            if (directChannel != null)
            {
                var clientTcp = directChannel.Client as ClientTcp;
                var clientCom = directChannel.Client as ClientCom;
                if (clientTcp != null)
                {
                    defaultDirectConnection = new ConnectionParameters
                    {
                        Address = BitConverter.ToUInt32(clientTcp.Ip.GetAddressBytes(), 0),
                        Port = clientTcp.Port,
                        ConnectionType = ConnectionType.NetworkTcp
                    };
                }
                if (clientCom != null)
                {
                    // The "COM" prefix is removed before parsing, e.g. "COM3" gives 3.
                    defaultDirectConnection = new ConnectionParameters
                    {
                        ComPort = System.Convert.ToInt32(clientCom.Port.Replace("COM", "")),
                        ConnectionType = ConnectionType.SerialPort
                    };
                }
            }
            // A channel that is not an instrument channel leaves the device number at 0.
            int number = 0;
            if (instrumentChannel != null)
            {
                number = instrumentChannel.DataParam.Id.DeviceNumber;
            }
            // Не обязательное событие устанавливаем в отдельном потоке 
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                System.Threading.Thread.Sleep(100);
                scheduler.Settings.DefaultPluginId = defaultPluginId;
                scheduler.Settings.DefaultDirectConnection = defaultDirectConnection;
                scheduler.Settings.DefaultPeripheralNumber = number;
            });
            // Every source gets Binding.DoNothing; the settings change only when the queued work
            // item runs, after its 100 ms pause.
            return new object[] {
                Binding.DoNothing,
                Binding.DoNothing,
                Binding.DoNothing
            };
        }
    }
}
