/*
 * Discovers network devices in the background and adds them to a shared collection. FindDevices
 * queues a work item that runs a Finder broadcast. Each reply is turned into a DeviceBase by
 * CreateDevice and added unless a device with the same MAC and IP is already present. The returned
 * ManualResetEvent is signalled at the end, so callers wait on it to know the search window has
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.AnalogTransmitter.Helpers
{
    public static class DeviceFinder
    {
        public static ManualResetEvent FindDevices(this IList<DeviceBase> deviceCollection)
        {
            var handle = new ManualResetEvent(false);

            PanelThreadHelper.QueueUserWorkItem(delegate
                    {
                       
                        try
                        {
                            var finder = new Finder();
                            // Replies are handled through PanelThreadHelper.Invoke and under a
                            // lock on the collection, so additions from several replies do not
                            // overlap.
                            finder.DeviceFinded += (sender, device) => PanelThreadHelper.Invoke(
                                delegate
                                    {
                                        lock (deviceCollection)
                                        {
                                            // Repeated replies from a device already in the list
                                            // are dropped by matching both MAC and IP.
                                            if (deviceCollection.Any(ad => ad.Mac == device.MacAddress && ad.Connection.Ip.Equals(device.Ip)))
                                            {
                                                return;
                                            }
                                            DeviceBase dev = CreateDevice(device);
                                            if (dev != null)
                                            {
                                                deviceCollection.Add(dev);
                                            }
                                        }
                                    });
                            // Blocks this work item for the broadcasts plus 2000 ms while replies
                            // arrive.
                            finder.Find(2000);
                        }
                        catch (Exception e)
                        {
                            EventsLogger.Error("FINDER", e, "{E3E3BCDB-7ACF-4B88-B4D4-F2518611FEC9}");
                        }

                        // Placed after the catch, so the event is signalled whether the search
                        // completed or threw.
                        handle.Set();
                    });

            return handle;
        }

        public static DeviceBase CreateDevice(Moxa device)
        {
            DeviceBase dev;
            // Known digital types get 6 or 8 channels, the analog type gets 4, and the hybrid type
            // gets 4 and 4. One type has its own device class. Two types are wrapped in
            // UnknownDevice but keep their Type, while Unknown and unlisted values get a plain
            // UnknownDevice.
            switch (device.Type)
            {
                case    MoxaType.Unknown:
                    dev = new UnknownDevice();
                    break;
                case    MoxaType.E1214:
                    dev = DigitalDevice.Create(device.Type, 6);
                    break;
                case    MoxaType.E1212:
                    dev = DigitalDevice.Create(device.Type, 8);
                    break;
                case    MoxaType.E1241:
                    dev = AnalogDevice.Create(4);
                    break;
                case    MoxaType.E1242:
                    dev = HybridDevice.Create(device.Type, 4, 4);
                    break;
                case    MoxaType.E1213:
                    dev = DigitalDevice.Create(device.Type, 8);
                    break;
                case    MoxaType.NPort5150:
                    dev = new NPort5150();
                    break;
                case    MoxaType.NPortP5150A:
                    dev = new UnknownDevice { Type = device.Type };
                    break;
                case    MoxaType.NE4110S:
                    dev = new UnknownDevice { Type = device.Type };
                    break;
                default:
                    dev = new UnknownDevice();
                    break;
            }
            // Every branch assigns dev, so the address, name and MAC are copied here for all
            // types; the IP is stored as its dotted string.
            dev.Ip = device.Ip.ToString();
            dev.Name = device.Name;
            dev.Mac = device.MacAddress;
            return dev;
        }
    }
}
