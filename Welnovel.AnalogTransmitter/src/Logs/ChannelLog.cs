/*
 * Writes per-channel text logs for OutputChannel: one file of timestamped signal readings and a
 * separate alarms file. Each file is kept open in a dictionary keyed by channel and is created on
 * first write with a header line. SignalLog and AlarmLog hold the lock on their own dictionary
 * while fetching the stream and writing, and the rotation loop and the process-exit handler take
 * the same locks before closing streams. The static constructor starts a loop that checks once a
 * second whether the date has changed; if it has, it closes and clears every stream, so the next
 * write opens a new file named after the current time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.AnalogTransmitter.Logs
{
    internal static class ChannelLog
    {
        private static readonly Dictionary<OutputChannel, Stream> Streams = new Dictionary<OutputChannel, Stream>();
        private static readonly Dictionary<OutputChannel, Stream> AlarmStreams = new Dictionary<OutputChannel, Stream>();

        private const string DateFormat = "yyyy-MM-dd HH-mm-ss";
        /// <summary>
        /// Fixed-width, left-aligned columns: 20 characters for the time, 30 for the concentration,
        /// 20 for the output signal and 5 for the unit. AlarmFormat uses 20 and 20.
        /// </summary>
        private const string Format = "{0,-20}{1,-30}{2,-20}{3,-5}";
        private const string AlarmFormat = "{0,-20}{1,-20}";

        private static bool _isActual = true;
        private static DateTime _lastCreationDate = DateTime.Now;

        static ChannelLog()
        {
            AppDomain.CurrentDomain.ProcessExit += ChannelLogDestructor;

            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                while (_isActual)
                {
                    Thread.Sleep(1000);
                    // Only the date parts are compared: a last creation at 23:59 and a check at
                    // 00:00 the next day triggers rotation, while later checks that same day do
                    // not.
                    if (DateTime.Now.Date > _lastCreationDate.Date)
                    {
                        _lastCreationDate = DateTime.Now;
                        lock (Streams)
                        {
                            try
                            {
                                CloseStreams(Streams);
                            // ReSharper disable once EmptyGeneralCatchClause
                            }
                            catch { }
                        }

                        lock (AlarmStreams)
                        {
                            try
                            {
                                CloseStreams(AlarmStreams);
                            // ReSharper disable once EmptyGeneralCatchClause
                            }
                            catch { }
                        }
                    }
                }
            });
        }

        private static void ChannelLogDestructor(object sender, EventArgs eventArgs)
        {
            // Clearing the flag ends the rotation loop within about a second.
            _isActual = false;

            lock (Streams)
                CloseStreams(Streams);

            lock (AlarmStreams)
                CloseStreams(AlarmStreams);
        }

        private static void CloseStreams(Dictionary<OutputChannel, Stream> streams)
        {
            foreach (var stream in streams)
            {
                try
                {
                    if(stream.Value == null)
                        continue;

                    stream.Value.Flush();
                    stream.Value.Close();
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch { }
                
            }
            // Entries whose close failed are removed too, so the next write for any channel opens
            // a new file.
            streams.Clear();
        }

        public static void SignalLog(this OutputChannel channel)
        {
            lock (Streams)
            {
                var stream = channel.GetStream();
                if (stream == null)
                    return;

                string unit = TypeDescriptor.GetConverter(channel.ChannelRange).ConvertToString(channel.ChannelRange);

                // The writer is flushed but not disposed, because disposing a StreamWriter would
                // also close the cached stream it wraps.
                var sw = new StreamWriter(stream);
                sw.WriteLine(Format, DateTime.Now.ToString(DateFormat), channel.SignalValue.ToString(CultureInfo.InvariantCulture), channel.OutputValue.ToString(CultureInfo.InvariantCulture), unit);
                sw.Flush();
            }
        }

        public static void AlarmLog(this OutputChannel channel, string alarm)
        {
            lock (AlarmStreams)
            {
                var stream = channel.GetAlarmStream();
                if (stream == null)
                    return;
                
                var sw = new StreamWriter(stream);
                sw.WriteLine(AlarmFormat, DateTime.Now.ToString(DateFormat), alarm);
                sw.Flush();
            }
        }

        private static Stream GetAlarmStream(this OutputChannel channel)
        {
            try
            {
                Stream stream;
                if (AlarmStreams.TryGetValue(channel, out stream))
                    return stream;

                // FileMode.Create truncates any existing file of the same name, and FileShare.Read
                // lets other processes read the log while it stays open.
                stream = new FileStream(channel.AlarmFilePath(), FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                var sw = new StreamWriter(stream);
                sw.WriteLine(AlarmFormat, "Date", "Crash");
                sw.Flush();
                AlarmStreams[channel] = stream;
                return stream;
            }
            catch (Exception ex)
            {
                EventsLogger.Error("ChannelLog", ex, "{DDCA4E5F-F37F-4C72-B8F2-4F9D7A9122F7}");
                // Nothing is cached on failure, so the next call tries to open the file again.
                return null;
            }
        }

        private static Stream GetStream(this OutputChannel channel)
        {
            try
            {
                Stream stream;
                if (Streams.TryGetValue(channel, out stream))
                    return stream;

                stream = new FileStream(channel.FilePath(), FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                var sw = new StreamWriter(stream);
                sw.WriteLine(Format, "Date", "Concentration", "OutputSignal", "Unit");
                sw.Flush();
                Streams[channel] = stream;
                return stream;
            }
            catch (Exception ex)
            {
                EventsLogger.Error("ChannelLog", ex, "{DDCA4E5F-F37F-4C72-B8F2-4F9D7A9122F7}");
                return null;
            }
        }

        private static string FolderPath(this OutputChannel channel)
        {
            try
            {
                // The folder is the log folder, then a folder named from the device IP, then one
                // folder per channel number; it is created if missing.
                var folder = Path.Combine(EventsLogger.GetLogFolder(), "E1241Log" + channel.AnalogDevice.Connection.Ip, "Channel" + channel.Number);

                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);
                return folder;
            }
            catch (Exception ex)
            {
                EventsLogger.Error("ChannelLog", ex, "{E1A599AF-2E5B-4AC4-9A3F-C9C74A448803}");
                // When this returns null, Path.Combine in FilePath or AlarmFilePath throws, and
                // they catch it and return null. FileStream then throws on the null path, and
                // GetStream or GetAlarmStream returns null, so the write is skipped.
                return null;
            }
        }

        private static string FilePath(this OutputChannel channel)
        {
            try
            {
                var folder = channel.FolderPath();
                // File names carry the time down to the second, so a file created after rotation
                // gets a different name from the previous one.
                return Path.Combine(folder, DateTime.Now.ToString(DateFormat) + ".log");
            }
            catch (Exception ex)
            {
                EventsLogger.Error("ChannelLog", ex, "{8D99D237-4F4D-40EC-9168-11C870EAB5AB}");
                return null;
            }
        }

        private static string AlarmFilePath(this OutputChannel channel)
        {
            try
            {
                var folder = Path.Combine(channel.FolderPath(), "Alarms");

                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                return Path.Combine(folder, DateTime.Now.ToString(DateFormat) + ".log");
            }
            catch (Exception ex)
            {
                EventsLogger.Error("ChannelLog", ex, "{9DF674FC-800E-4FE7-AE68-0BA136DF432C}");
                return null;
            }
        }
    }
}
