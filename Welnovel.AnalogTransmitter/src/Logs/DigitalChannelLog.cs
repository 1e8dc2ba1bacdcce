/*
 * Writes one log line per call for a DigitalDeviceChannel, showing its number, its signal value
 * and the digital input and output as ON or OFF. It writes through an ILogWriter from LogManager
 * that is cached per channel. Log takes the lock on the dictionary, and CheckTime replaces a
 * writer once it is more than a day old. GetWriter creates missing writers and queues a sweep of
 * the channel folder on a worker thread. When the process exits, disposable writers are disposed
 * and the cache is cleared.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using Welnovel.AnalogTransmitter.Properties;
using Welnovel.Converter.Logger;
using Welnovel.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.AnalogTransmitter.Logs
{
    internal static class DigitalChannelLog
    {
        private static readonly ConcurrentDictionary<DigitalDeviceChannel, WriterContainer> Streams = new ConcurrentDictionary<DigitalDeviceChannel, WriterContainer>();

        private const string Format = "Channel: {0,-10}Value: {1,-10}DI: {2,-10}DO: {3,-10}";

        private class WriterContainer
        {
            public WriterContainer(ILogWriter writer, DateTime creationTime)
            {
                Writer = writer;
                CreationTime = creationTime;
            }

            public ILogWriter Writer { get; private set; }
            public DateTime CreationTime { get; private set; }
        }

        static DigitalChannelLog()
        {
            AppDomain.CurrentDomain.ProcessExit += ChannelLogDestructor;
        }

        private static void ChannelLogDestructor(object sender, EventArgs eventArgs)
        {
            lock (Streams)
                CloseStreams(Streams);
        }

        private static void CloseStreams(ConcurrentDictionary<DigitalDeviceChannel, WriterContainer> streams)
        {
            foreach (var stream in streams.Where(s => s.Value != null))
            {
                try
                {
                    // Writers that are not disposable are left undisposed but are still removed by
                    // Clear.
                    var disposable = stream.Value.Writer as IDisposable;
                    if (disposable == null)
                        continue;

                    disposable.Dispose();
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch { }

            }
            streams.Clear();
        }

        public static void Log(this DigitalDeviceChannel channel)
        {
            // CheckTime takes the same lock again, which is allowed because a C# lock can be
            // re-entered by the thread that holds it.
            lock (Streams)
            {
                // GetWriter and FolderPath read the device's fields, so a channel without a device
                // is not logged.
                if (channel.Device == null)
                    return;
                var writer = CheckTime(channel);
                if(writer == null)
                    return;
                writer.Writer.Info(Format, channel.Number, channel.SignalValue.ToString(CultureInfo.InvariantCulture), channel.DigInput.ToOnOff(), channel.DigOut.ToOnOff());
            }
        }

        private static string ToOnOff(this bool value)
        {
            if (!value)
            {
                return "OFF";
            }

            return "ON";
        }

        private static WriterContainer CheckTime(DigitalDeviceChannel channel)
        {
            lock (Streams)
            {
                var writer = GetWriter(channel);
                
                // TotalDays above 1 means more than 24 hours since the writer was made. After it
                // is disposed and removed, the second GetWriter call builds a fresh writer with a
                // new creation time.
                if (writer != null && (DateTime.Now - writer.CreationTime).TotalDays > 1)
                {
                    // ReSharper disable once SuspiciousTypeConversion.Global
                    ((IDisposable) writer.Writer).Dispose();
                    Streams.TryRemove(channel, out writer);
                }

                return GetWriter(channel);
            }
        }

        private static WriterContainer GetWriter(this DigitalDeviceChannel channel)
        {
            try
            {
                WriterContainer stream;
                if (Streams.TryGetValue(channel, out stream))
                    return stream;

                var folder = channel.FolderPath();
                // CreationTime is stamped here, and CheckTime measures the writer's age against
                // it.
                stream = new WriterContainer(LogManager.GetLogWriter(folder, channel.Device.E12.IpAddressAsString), DateTime.Now);
                PanelThreadHelper.QueueUserWorkItem(() => LogManager.Sweep(folder, true, 7));
                Streams[channel] = stream;
                return stream;
            }
            catch (Exception ex)
            {
                EventsLogger.Error("ChannelLog", ex, "{a3512f3c-dd72-41f9-bd81-0008d0150411}");
                // A failed creation caches nothing, so the next Log call tries again.
                return null;
            }
        }

        private static string FolderPath(this DigitalDeviceChannel channel)
        {
            try
            {
                // Folder names use the localized Log and Channel resource strings, so they follow
                // the resource culture in effect.
                var folder = Path.Combine(EventsLogger.GetLogFolder(),
                                          channel.Device.Type + Resources.Log + channel.Device.E12.Ip, Resources.Channel + channel.Number);

                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);
                return folder;
            }
            catch (Exception ex)
            {
                EventsLogger.Error("ChannelLog", ex, "{89430f9b-231c-4365-8a2e-14beec1a027a}");
                return null;
            }
        }
    }
}
