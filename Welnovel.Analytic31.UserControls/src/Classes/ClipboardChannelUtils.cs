/*
 * Moves chromatogram channels between the clipboard and a chromatogram, using two formats: an
 * in-process data object under a named clipboard format, and a plain-text form that other programs
 * can also read. Copying puts the whole channel list in the named format and only the first
 * channel in text form, retrying if the clipboard is busy and falling back to text alone. Pasting
 * prefers the named format and falls back to parsing the text form. Either way, each channel goes
 * through AddClipboardChannel, which flags it as a temporary clipboard channel and gives it a name
 * not already used in the target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

#pragma warning disable 1591
namespace Welnovel.Analytic31.UserControls.Classes
{
    [Localizable(false)]
    public static class ClipboardChannelUtils
    {
        /// <summary>
        /// Marker written as the first line of the text form; IsTextChannel uses it to recognise
        /// pasted text as a channel.
        /// </summary>
        private const string CopyChannelExId = "Mulder's channel";
        public const string ClipboardChannelName = "Welnovel.Analytic30.Chromatogram.Channel";

        /// <summary>
        /// Check if clipboard contains a channel in internal or text format.
        /// </summary>
        /// <returns>True if a channel can be pasted.</returns>
        public static bool CanPasteChannels()
        {
            // Clipboard access can throw if another process holds the clipboard; any failure is
            // logged and reported as "cannot paste".
            try
            {
                if (Clipboard.ContainsData(ClipboardChannelName))
                {
                    return true;
                }

                return IsTextChannel(GuiUtils.ClipboardSafeGetText());
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }

            return false;
        }

        /// <summary>
        /// Copy channels to clipboard in internal and text format.
        /// </summary>
        public static void CopyChannels(IEnumerable<Chromatogram.Model.Channel> items)
        {
            try
            {
                // The items are copied into a list so that the clipboard keeps a fixed list rather
                // than a lazy sequence, and the first channel is noted for the text form.
                List<Chromatogram.Model.Channel> copyObject = new List<Chromatogram.Model.Channel>();
                Chromatogram.Model.Channel first = null;
                foreach (Chromatogram.Model.Channel channel in items)
                {
                    if (first == null)
                    {
                        first = channel;
                    }

                    copyObject.Add(channel);
                }

                // An empty selection returns here without touching the clipboard, so its old
                // contents stay.
                if (first == null)
                {
                    return;
                }

                SafeSetClipboard(first, copyObject);
                return;

            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        private static void SafeSetClipboard(Chromatogram.Model.Channel first, object copyObject)
        {
            // The clipboard is tried three times with a 123 ms pause after each failure. If all
            // three fail, text alone is tried. Both errors are logged only when that fallback
            // fails too.
            const int additionTryCount = 3;

            Exception lastException = null;
            string textChannel = null;
            for (int additionTry = 0; additionTry < additionTryCount; additionTry++)
            {
                try
                {
                    DataObject rawData = new DataObject();
                    // Each attempt builds a fresh data object holding both formats, so a paste can
                    // pick whichever it understands.
                    Clipboard.Clear();
                    rawData.SetData(ClipboardChannelName, copyObject);
                    // The text is built once and reused on later retries. It holds only the first
                    // channel even when several are copied.
                    if (textChannel == null)
                    {
                        textChannel = ChannelToText(first);
                    }

                    rawData.SetText(textChannel);
                    // The second argument asks the clipboard to keep the data after this
                    // application exits.
                    Clipboard.SetDataObject(rawData, true);
                    // Clearing the stored error on success stops the text-only fallback below from
                    // running.
                    lastException = null;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    Thread.Sleep(123);
                    continue;
                }

                break;
            }

            if (lastException != null)
            {
                // SafeSetText returns the exception it met, or null on success.
                Exception text = VerySafeClipboardUtils.SafeSetText(ChannelToText(first));
                if (text != null)
                {
                    StaticLog.Log(lastException, false);
                    StaticLog.Log(text, false);
                }
            }
        }

        /// <summary>
        /// Paste channels from clipboard into the chromatogram.
        /// </summary>
        /// <param name="chromatogram">Chromatogram to which channels are added.</param>
        /// <returns>True if paste was successful.</returns>
        public static bool PasteChannels(Chromatogram.Model.Chromatogram chromatogram)
        {
            try
            {
                if (chromatogram == null)
                {
                    return false;
                }

                // The as-cast yields null both when the named format is absent and when its data
                // is not a channel sequence; either case falls through to the text form.
                IEnumerable<Chromatogram.Model.Channel> items = Clipboard.GetData(ClipboardChannelName) as IEnumerable<Chromatogram.Model.Channel>;
                if (items == null)
                {
                    return TryPasteTextChannel(chromatogram);
                }

                foreach (Chromatogram.Model.Channel item in items)
                {
                    // A channel still attached to a chromatogram is tagged with "copy=" and its
                    // source's unprefixed provider, recording where it came from.
                    Chromatogram.Model.Chromatogram owner = item.FindOwner<Chromatogram.Model.Chromatogram>();
                    if (owner != null)
                    {
                        item.AdditionInfo = "copy=" + Utils.UnPrefix(owner.Provider);
                    }

                    AddClipboardChannel(chromatogram, item);
                }

                // Returns true if the clipboard held at least one channel.
                return items.Any();
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }

            return false;
        }

        private static void AddClipboardChannel(Chromatogram.Model.Chromatogram chromatogram, Chromatogram.Model.Channel channel)
        {
            try
            {
                // The pasted channel is marked non-permanent and as a clipboard channel before it
                // gets its name and is added.
                channel.IsPermanent = false;
                channel.SetIsClipboard(true);

                string newName = channel.Name;
                int additionInd = 1;
                var channels = chromatogram.Channels;
                // Suffixes are always built from the original name, so "A" becomes "A(1)", then
                // "A(2)" if "A(1)" is also taken, never "A(1)(1)".
                while (channels.Any(new Func<Chromatogram.Model.Channel, bool>((a) => { return a.Name == newName; })))
                {
                    newName = string.Format("{0}({1})", channel.Name, additionInd++);
                }

                channel.Name = newName;

                // The add happens under a lock on the collection, with SyncChange set true only
                // while Add runs.
                lock (channels)
                {
                    channels.SyncChange = true;
                    channels.Add(channel);
                    channels.SyncChange = false;
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        private static bool TryPasteTextChannel(Chromatogram.Model.Chromatogram chromatogram)
        {
            if (chromatogram == null)
            {
                return false;
            }

            string text = GuiUtils.ClipboardSafeGetText();
            if (!IsTextChannel(text))
            {
                return false;
            }

            Chromatogram.Model.Channel channel = TextToChannel(text, DoubleValidationConverter.FromString);
            if (channel == null)
            {
                return false;
            }

            AddClipboardChannel(chromatogram, channel);
            return true;
        }

        /// <summary>
        /// Text layout: marker, name, frequency, start time, a dashed separator, then one sample
        /// per line. Numbers use the installed UI culture, so the decimal separator follows the
        /// machine's settings.
        /// </summary>
        private static string ChannelToText(Chromatogram.Model.Channel channel)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(CopyChannelExId);
            builder.AppendLine(channel.Name);
            builder.AppendLine(channel.Samples.Frequency.ToString(CultureInfo.InstalledUICulture));
            builder.AppendLine(channel.Samples.StartTime.ToString(CultureInfo.InstalledUICulture));
            builder.AppendLine("----------------");
            IList<double> data = channel.Samples.Data;
            for (int index = 0; index < data.Count; index++)
            {
                builder.AppendLine(data[index].ToString(CultureInfo.InstalledUICulture));
            }

            return builder.ToString();
        }

        private static bool IsTextChannel(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            // Text must be longer than 30 characters and start with the marker.
            return text.Length > 30 && text.StartsWith(CopyChannelExId);
        }

        private static Chromatogram.Model.Channel TextToChannel(string text, Func<string, double> converter)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return null;
                }

                // The text is split on CRLF line breaks only. The trailing break leaves a final
                // empty piece, so a channel with no samples still yields six pieces and passes the
                // check below.
                string[] values = text.Split (new[] {"\r\n"}, StringSplitOptions.None);
                if (values.Count() < 6)
                {
                    return null;
                }

                // State steps through the header: 0 skips the marker, 1 reads the name, 2 the
                // frequency, 3 the start time, and 4 skips the separator. From state 5 on, each
                // non-empty line is read as a sample.
                int internalState = 0;
                Chromatogram.Model.Channel channel = new Chromatogram.Model.Channel();
                List<double> data = new List<double>();
                foreach (string value in values)
                {
                    switch (internalState)
                    {
                        case 0:
                            {
                                internalState = 1;
                                continue;
                            }

                        case 1:
                            {
                                channel.Name = value;
                                internalState = 2;
                                continue;
                            }

                        case 2:
                            {
                                channel.Samples.Frequency = GetValue(value, converter);
                                internalState = 3;
                                continue;
                            }

                        case 3:
                            {
                                channel.Samples.StartTime = GetValue(value, converter);
                                internalState = 4;
                                continue;
                            }

                        case 4:
                            {
                                internalState = 5;
                                continue;
                            }

                        case 5:
                            {
                                if (!string.IsNullOrEmpty(value))
                                {
                                    data.Add(GetValue(value, converter));
                                }

                                continue;
                            }
                    }
                }

                // The parsed channel is flagged the same way a pasted channel is. Any exception
                // during parsing returns null, so the paste reports failure.
                channel.Samples.Data = data;
                channel.IsIntegrable = true;
                channel.IsPermanent = false;
                channel.SetIsClipboard(true);
                return channel;
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static double GetValue(string value, Func<string, double> converter)
        {
            try
            {
                // Without a converter, double.Parse uses the current culture. A value that fails
                // to parse becomes 0 instead of stopping the parse, so one bad line gives a zero
                // sample.
                return converter == null ? double.Parse(value) : converter(value);
            }
            catch (Exception)
            {
            }

            return 0d;
        }
    }
}
