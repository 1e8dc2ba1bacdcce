/*
 * Extension methods over chromatogram packages, chromatograms, channels, peaks and their Extras
 * collections. Most of them read or write one named value through the shared helpers SetExtra,
 * SetExtraSilent, SetExtraIfNoExists and GetExtraValue at the bottom of the class. Most getters
 * fall back to a default (false, NaN, an empty string, default(DateTime) or an empty array) when
 * the object, the key or the stored type is missing, and most setters return quietly on a null
 * target. Package-level methods fan out to each chromatogram in Chromatograms. ForgetLink moves
 * the provider into the SavedFileName extra and clears it, and RestoreLink later puts it back when
 * the provider is empty. Double arrays are stored in extras as byte buffers, either with a count
 * prefix written by the stream helpers or as raw 8-byte blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    public static class ModelExtension
    {
        /// <summary>
        /// NaN marks an unset PDA value or width, the same value the PDA getters below return when
        /// the extra is missing or unreadable.
        /// </summary>
        public const Double DefPDAValue = Double.NaN;
        public const Double DefPDAWidth = Double.NaN;
        public const Double DefPDASuppresionValue = Double.NaN;
        public const Double DefPDASuppresionWidth = Double.NaN;

        /// <summary>
        /// Shared zero-length arrays returned by GetPDAWaves and GetPDASuppresionWaves whenever no
        /// wave list can be read, so callers get an empty array rather than null.
        /// </summary>
        public static double[] DefPDAWaves = new Double[0];
        public static double[] DefPDASuppresionWaves = new Double[0];

        /// <summary>
        /// Adds a chromatogram to the package's Chromatograms list, matching entries by Id. It
        /// returns false for null input or when the Id equals that of the package's main
        /// Chromatogram, so the main one is not copied into the list. A chromatogram with a null Id
        /// in a package without a main chromatogram also compares equal (null == null) and is not
        /// added.
        /// </summary>
        public static Boolean AddToCollection(this ChromatogramPackage package, Chromatogram chromatogram, Boolean replace = true)
        {
            if (package == null || chromatogram == null)
                return false;

            var chromatogramId = GetId(chromatogram);
            if (GetId(package.Chromatogram) == chromatogramId)
                return false;

            var chromatograms = package.Chromatograms;
            if (replace)
            {
                // ToList takes a snapshot of the matches first, because removing from
                // chromatograms while the Where over it is still being enumerated would change the
                // sequence being read. Every entry with the same Id goes before the new one is
                // appended, so the call always ends with exactly one entry for that Id.
                foreach (var chr in chromatograms.Where(a => GetId(a) == chromatogramId).ToList())
                    chromatograms.Remove(chr);

                chromatograms.Add(chromatogram);
                return true;
            }

            // With replace false an existing Id leaves the list unchanged and yields false, so
            // true here always means a new entry was appended.
            if (chromatograms.Any(a => GetId(a) == chromatogramId))
                return false;

            chromatograms.Add(chromatogram);
            return true;
        }

        /// <summary>
        /// Returns null for a null package, while the chromatogram overload it calls returns an
        /// empty string for a null chromatogram.
        /// </summary>
        public static String GetModeConfig(this ChromatogramPackage package, Boolean config)
        {
            if (package == null)
                return null;
            return GetModeConfig(package.Chromatogram, config);
        }

        /// <summary>
        /// Sums the removed channel and peak counts from CleanChannels over every chromatogram in
        /// Chromatograms. The package's main Chromatogram is not visited.
        /// </summary>
        public static CleanChannelResult CleanChannels(this ChromatogramPackage package)
        {
            var result = new CleanChannelResult();
            if (package == null)
                return result;

            foreach (var chr in package.Chromatograms)
            {
                var item = CleanChannels(chr);
                result.CountChannels += item.CountChannels;
                result.CountPeaks += item.CountPeaks;
            }

            return result;
        }

        /// <summary>
        /// With full false only the chromatograms in the list lose their provider link, and the
        /// main Chromatogram keeps its provider.
        /// </summary>
        public static void ForgetLink(this ChromatogramPackage package, Boolean full = true)
        {
            if (package == null)
                return;

            foreach (var chr in package.Chromatograms)
                ForgetLink(chr);

            if (full)
                ForgetLink(package.Chromatogram);
        }

        /// <summary>
        /// Copies the sequence into a new Chromatograms collection in enumeration order. A null
        /// sequence throws at the foreach.
        /// </summary>
        public static Chromatograms ToChromatograms(this IEnumerable<Chromatogram> chromatograms)
        {
            var result = new Chromatograms();
            foreach (var chr in chromatograms)
                result.Add(chr);

            return result;
        }

        /// <summary>
        ///     Все пики вместе с пиками, содержащимися в компонентах (если onlyComponents==true - только пики-компоненты)
        /// </summary>
        public static IEnumerable<Peak> AllPeaks(this Chromatogram chromatogram, Boolean onlyComponents = false)
        {
            // This is an iterator, so nothing runs until the result is enumerated, and a null
            // chromatogram simply yields nothing. Only channels with IsIntegrable set are walked,
            // and onlyComponents narrows the peaks to those with IsPermanent set.
            if (chromatogram == null)
                yield break;

            foreach (var channel in chromatogram.Channels.Where(a => a.IsIntegrable))
            {
                foreach (var peak in channel.Peaks)
                {
                    if (onlyComponents)
                    {
                        if (peak.IsPermanent)
                            yield return peak;
                    }
                    else
                        yield return peak;
                }
            }
        }

        /// <summary>
        /// Uses the same traversal and filter as AllPeaks, but pairs each peak with the channel it
        /// came from in a new PeakChannel, so callers do not have to look the owner up.
        /// </summary>
        public static IEnumerable<PeakChannel> AllPeakChannel(this Chromatogram chromatogram, Boolean onlyComponents = false)
        {
            if (chromatogram == null)
                yield break;

            foreach (var channel in chromatogram.Channels.Where(a => a.IsIntegrable))
            {
                foreach (var peak in channel.Peaks)
                {
                    if (onlyComponents)
                    {
                        if (peak.IsPermanent)
                            yield return new PeakChannel(peak, channel);
                    }
                    else
                        yield return new PeakChannel(peak, channel);
                }
            }
        }

        /// <summary>
        /// Удаляет каналы, которые не являются интегрируемыми, кроме этого, удаляет самодельные пики у нетолько-что-записанных хроматограмм
        /// </summary>
        public static CleanChannelResult CleanChannels(this Chromatogram chromatogram)
        {
            var result = new CleanChannelResult();
            if (chromatogram == null)
                return result;
            try
            {
                // удаление не интегрированных каналов
                var notIntegrableChannels = chromatogram.Channels.Where(a => !a.IsIntegrable).ToArray();
                // The channels are collected into an array before removal so that Channels is not
                // modified while its Where query is being enumerated. The array length is the
                // channel count reported back.
                foreach (var channel in notIntegrableChannels)
                    chromatogram.Channels.Remove(channel);
                result.CountChannels += notIntegrableChannels.Length;

                // For any purpose but Calibration, the sample arrays are dropped and only peaks
                // without IsPermanent are removed and counted. For Calibration the whole Peaks
                // collection is set to null instead, and CountPeaks stays unchanged.
                if (chromatogram.Purpose != ChromatogramPurpose.Calibration)
                {
                    foreach (var channel in chromatogram.Channels)
                    {
                        // Clearing Data and DataX drops the sample arrays while the channel itself
                        // and its permanent peaks remain.
                        channel.Samples.Data = null;
                        channel.Samples.DataX = null;
                        result.CountPeaks += channel.CleanPeaks();
                    }
                }
                else
                {
                    foreach (var channel in chromatogram.Channels)
                        channel.Peaks = null;
                }
            }
            catch (Exception exc)
            {
                // An exception is logged and the counts gathered so far are still returned, so a
                // failure part-way can leave some channels already removed or cleared.
                StaticLog.Log(exc);
            }
            return result;
        }

        /// <summary>
        /// Удаляет самодельные пики; Возвращает кол-во удаленных пиков
        /// </summary>
        public static Int32 CleanPeaks(this Channel channel)
        {
            // Takes a snapshot of the non-permanent peaks before removing them, for the same
            // reason as in CleanChannels. For example, a channel with five peaks, two of them
            // without IsPermanent, ends with three peaks and returns 2.
            var removing = channel.Peaks.Where(a => !a.IsPermanent).ToArray();
            foreach (var peak in removing)
                channel.Peaks.Remove(peak);
            return removing.Length;
        }

        /// <summary>
        /// Always returns a stream, never null. It is empty when the chromatogram, the MSDSettings
        /// extra or its byte array is missing, or when reading throws.
        /// </summary>
        public static MemoryStream GetMSDChannelBuilderStream(this Chromatogram chromatogram)
        {
            var stream = new MemoryStream();
            try
            {
                if (chromatogram == null)
                    return stream;

                // The Extras indexer yields null for a missing key, and the null checks throughout
                // this class rely on that.
                var extra = chromatogram.Extras["MSDSettings"];
                if (extra == null)
                    return stream;

                var buffer = extra.Value as Byte[];
                if (buffer == null)
                    return stream;

                // MemoryStream(byte[]) wraps the stored array itself rather than a copy, so bytes
                // written through this stream change the stored value.
                return new MemoryStream(buffer);
            }
            catch (Exception)
            {
                return stream;
            }
        }

        /// <summary>
        /// Reads the same MSDSettings extra as GetMSDChannelBuilderStream, but hands back the raw
        /// array, or null when the key is missing or holds another type. GetExtraValue swallows the
        /// cast failure.
        /// </summary>
        public static Byte[] GetMSDChannelBuilderArray(this Chromatogram chromatogram)
        {
            return GetExtraValue(chromatogram.Extras, "MSDSettings", (Byte[])null);
        }

        /// <summary>
        /// Stores a copy of the stream's full contents from offset zero, whatever its Position,
        /// because MemoryStream.ToArray ignores the current position.
        /// </summary>
        public static void SetMSDChannelBuilderStream(this Chromatogram chromatogram, MemoryStream value)
        {
            if (chromatogram == null)
                return;

            SetExtra(chromatogram.Extras, "MSDSettings", value.ToArray());
        }

        public static void SetIsNeedMsdClear(this Chromatogram chromatogram, Boolean value)
        {
            if (chromatogram == null)
                return;

            SetExtra(chromatogram.Extras, "IsNeedMsdClear", value);
        }

        public static Boolean GetInRecord(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return false;

            // InRecord reads as false when the extra was never set or holds a non-Boolean value.
            return GetExtraValue(chromatogram.Extras, "InRecord", false);
        }

        public static void SetInRecord(this Chromatogram chromatogram, Boolean inRecord)
        {
            if (chromatogram == null)
                return;

            SetExtra(chromatogram.Extras, "InRecord", inRecord);
        }

        public static void SetNeedShowPassport(this Chromatogram chromatogram, Boolean value)
        {
            if (chromatogram == null)
                return;

            SetExtra(chromatogram.Extras, "NeedShowPassport", value);
        }

        public static Boolean GetNeedShowPassport(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return false;

            return GetExtraValue(chromatogram.Extras, "NeedShowPassport", false);
        }

        /// <summary>
        /// запоминает имя файла, который использовался при записи
        /// </summary>
        public static void SetRecordMsdFileName(this Chromatogram chromatogram, string fileName)
        {
            // Writes with change notifications raised, unlike SetFileName, which writes silently.
            SetExtra(chromatogram.Extras, "RecordMSDFileName", fileName);
        }

        /// <summary>
        /// Copies one graduation level into the current concentration of every permanent peak on
        /// integrable channels. gradLevel is one-based: level 1 reads GraduationLevels[0] and level
        /// 3 reads index 2. Zero is rejected with false.
        /// </summary>
        public static Boolean SetGradLevel(this Chromatogram chromatogram, Int32 gradLevel)
        {
            if (chromatogram == null || gradLevel == 0)
                return false;
            try
            {
                var levelNative = gradLevel - 1;
                foreach (var channel in chromatogram.Channels.Where(a => a.IsIntegrable))
                {
                    foreach (var peak in channel.Peaks.Where(a => a.IsPermanent))
                    {
                        var pc = peak.GraduationLevels[levelNative];
                        peak.Concentration.Value = pc.Value;
                        peak.Concentration.Delta = pc.Delta;
                    }
                }

                return true;

            }
            catch (Exception exc)
            {
                // Any exception thrown while copying is logged and turns into false, but peaks
                // already updated keep their new Value and Delta.
                StaticLog.Log(exc);

                return false;
            }
        }

        public static void SetSelectionGroup(this Chromatogram chromatogram, Object group)
        {
            if (chromatogram == null)
                return;

            SetExtra(chromatogram.Extras, "SelectionGroup", group);
        }

        /// <summary>
        /// The group is stored as any object. Reading it back gives null when it is unset or the
        /// chromatogram is null.
        /// </summary>
        public static Object GetSelectionGroup(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return null;

            return GetExtraValue(chromatogram.Extras, "SelectionGroup", (Object)null);
        }

        public static String GetSuffix(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return null;

            // The defaults differ: a null chromatogram yields null, but a chromatogram without the
            // Suffix extra yields an empty string.
            return GetExtraValue(chromatogram.Extras, "Suffix", String.Empty);
        }

        public static void SetSuffix(this Chromatogram chromatogram, string suffix)
        {
            if (chromatogram == null)
                return;

            SetExtra(chromatogram.Extras, "Suffix", suffix);
        }

        public static Boolean GetIsExtendedFileName(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return false;

            return GetExtraValue(chromatogram.Extras, "ExtendedFileName", false);
        }

        public static void SetIsExtendedFileName(this Chromatogram chromatogram, Boolean value)
        {
            if (chromatogram == null)
                return;

            SetExtra(chromatogram.Extras, "ExtendedFileName", value);
        }

        public static void SetIsCalcExecuted(this Chromatogram chromatogram, Boolean value)
        {
            if (chromatogram == null)
                return;

            SetExtra(chromatogram.Extras, "IsCalcExecuted", value);
        }

        public static Boolean GetIsCalcExecuted(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return false;

            return GetExtraValue(chromatogram.Extras, "IsCalcExecuted", false);
        }

        public static void SetLastCalcDateTime(this Chromatogram chromatogram, DateTime dateTime)
        {
            if (chromatogram == null)
                return;

            SetExtra(chromatogram.Extras, "LastCalcDateTime", dateTime);
        }

        /// <summary>
        /// Writes a fresh Guid string only when the Guid key is absent, so repeated calls keep the
        /// first value. CreateGuid below overwrites it every time.
        /// </summary>
        public static void EnsureGuid(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return;

            SetExtraIfNoExists(chromatogram.Extras, "Guid", Guid.NewGuid().ToString());
        }

        public static void CreateGuid(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return;

            SetExtra(chromatogram.Extras, "Guid", Guid.NewGuid().ToString());
        }

        public static String GetGuid(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return null;

            return GetExtraValue(chromatogram.Extras, "Guid", (String)null);
        }

        /// <summary>
        /// The identity used by AddToCollection and IsSame comes from the model's Id property, not
        /// from the Guid extra.
        /// </summary>
        public static String GetId(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return null;
            
            return chromatogram.Id;
        }

        /// <summary>
        /// имя файла хроматограммы или информация о провайдере
        /// </summary>
        public static String GetProviderString(this Chromatogram chromatogram)
        {
            // A non-empty Provider wins. Otherwise the FileName extra is used, which is an empty
            // string when unset.
            if (chromatogram == null)
                return null;

            if (!String.IsNullOrEmpty(chromatogram.Provider))
                return chromatogram.Provider;

            return GetFileName(chromatogram);
        }

        public static String GetModeConfig(this Chromatogram chromatogram, Boolean config)
        {
            if (chromatogram == null)
                return String.Empty;

            var instrument = chromatogram.Instrument;
            if (String.IsNullOrEmpty(instrument))
                return String.Empty;

            var index = config ? 1 : 0;
            // Instrument holds fields separated by a NUL character, and config picks field 1
            // rather than field 0. For example, Instrument "A\0B" gives "A" for false and "B" for
            // true, while "A" alone gives "A" for false and an empty string for true.
            var sa = instrument.Split(new[] { '\0' });
            if (sa.Length <= index)
                return String.Empty;
            return sa[index];
        }

        public static List<String> GetModeConfigList(this Chromatogram chromatogram, Boolean config)
        {
            if (chromatogram == null)
                return new List<String>();
            return GetModeConfigList(chromatogram.Instrument, config);
        }

        public static List<String> GetModeConfigList(string instrument, Boolean config)
        {
            if (String.IsNullOrEmpty(instrument))
                return new List<String>();

            var index = config ? 1 : 0;
            var sa = instrument.Split(new[] { '\0' });
            // Line endings are normalised from CRLF to LF before splitting, so both kinds work.
            // For example, "x\r\ny" gives two items, while an empty selected field gives a list
            // with one empty string.
            if (sa.Length > index)
                return sa[index].Replace("\r\n", "\n").Split('\n').ToList();

            return new List<String>();
        }

        public static String GetFileName(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return null;

            return GetExtraValue(chromatogram.Extras, "FileName", String.Empty);
        }

        public static void SetFileName(this Chromatogram chromatogram, String fileName)
        {
            if (chromatogram == null)
                return;

            // Written silently, so no change notification fires for FileName. See SetExtra.
            SetExtraSilent(chromatogram.Extras, "FileName", fileName);
        }

        public static void SetStartTime(this Chromatogram chromatogram, DateTime dateTime)
        {
            if (chromatogram == null)
                return;

            SetExtra(chromatogram.Extras, "StartTime", dateTime);
        }

        /// <summary>
        /// The stored value is unboxed as DateTime. A value of another type throws
        /// InvalidCastException, which the catch turns into default(DateTime), the same result as a
        /// missing extra or a null chromatogram.
        /// </summary>
        public static DateTime GetStartTime(this Chromatogram chromatogram)
        {
            try
            {
                if (chromatogram == null)
                    return default(DateTime);
                var extra = chromatogram.Extras["StartTime"];
                if (extra == null)
                    return default(DateTime);
                return (DateTime)extra.Value;
            }
            catch (Exception)
            {

                return default(DateTime);
            }
        }

        public static void StorePurpose(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return;
            // Saves Purpose silently as its integer value so that RestorePurpose can apply it
            // later.
            SetExtraSilent(chromatogram.Extras, "Purpose", (Int32)chromatogram.Purpose);
        }

        public static void RestorePurpose(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return;

            // -1 marks an unset value, so any negative stored integer is ignored. The value is
            // applied only when IsTrueEnum accepts it for ChromatogramPurpose.
            var value = GetExtraValue(chromatogram.Extras, "Purpose", -1);
            if (value < 0)
                return;
            if (value.IsTrueEnum<ChromatogramPurpose>())
                chromatogram.SilentSetPurpose((ChromatogramPurpose)value);
        }

        public static void SetEndTime(this Chromatogram chromatogram, DateTime dateTime)
        {
            if (chromatogram == null)
                return;

            SetExtra(chromatogram.Extras, "EndTime", dateTime);
        }

        /// <summary>
        /// Same fallbacks as GetStartTime, for the EndTime key.
        /// </summary>
        public static DateTime GetEndTime(this Chromatogram chromatogram)
        {
            try
            {

                if (chromatogram == null)
                    return default(DateTime);
                var extra = chromatogram.Extras["EndTime"];
                if (extra == null)
                    return default(DateTime);
                return (DateTime)extra.Value;
            }
            catch (Exception)
            {

                return default(DateTime);
            }
        }

        public static String GetSavedProviderString(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return null;

            // Returns what ForgetLink saved under SavedFileName, or an empty string when nothing
            // was saved.
            return GetExtraValue(chromatogram.Extras, "SavedFileName", String.Empty);
        }

        /// <summary>
        /// Private and silent: ForgetLink is its only caller in this class.
        /// </summary>
        private static void SetSavedProviderString(this Chromatogram chromatogram, String value)
        {
            if (chromatogram == null)
                return;

            SetExtraSilent(chromatogram.Extras, "SavedFileName", value);
        }

        /// <summary>
        /// удаляет ссылку, используется при сохранении
        /// <seealso cref="SetSavedProviderString"/>
        /// </summary>
        public static void ForgetLink(this Chromatogram chromatogram)
        {
            // A chromatogram with no Provider is left untouched, so an earlier saved value is not
            // overwritten with an empty one. Otherwise the provider is saved, the FileName extra
            // is emptied silently, and the provider is cleared through SetProviderSilent, leaving
            // RestoreLink able to undo it.
            var prov = chromatogram.Provider;
            if (String.IsNullOrEmpty(prov))
                return;

            SetSavedProviderString(chromatogram, !String.IsNullOrEmpty(prov) ? prov : GetExtraValue(chromatogram.Extras, "FileName", String.Empty));

            SetFileName(chromatogram, String.Empty);
            chromatogram.SetProviderSilent(String.Empty);
        }

        /// <summary>
        /// восстанавливает ссылку, используется перед сохранением
        /// <seealso cref="SetSavedProviderString"/>
        /// </summary>
        public static Boolean RestoreLink(this Chromatogram chromatogram)
        {
            // Returns true only when a saved provider was put back. An existing non-empty Provider
            // is never replaced, and nothing happens when no saved value exists. Provider is set
            // through the ordinary setter, and the FileName emptied by ForgetLink is not restored
            // here.
            if (!String.IsNullOrEmpty(chromatogram.Provider))
                return false;
            var prov = GetSavedProviderString(chromatogram);
            if (String.IsNullOrEmpty(prov))
                return false;
            chromatogram.Provider = prov;
            return true;
        }

        public static void SetLastAccesTime(this Chromatogram chromatogram, DateTime dateTime)
        {
            if (chromatogram == null)
                return;

            // GetLastAccesTime reads this same key string, so the two must match exactly.
            SetExtra(chromatogram.Extras, "AccesDateTime", dateTime);
        }

        public static DateTime GetLastAccesTime(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return default(DateTime);

            return GetExtraValue(chromatogram.Extras, "AccesDateTime", default(DateTime));
        }

        public static Boolean IsSame(this Chromatogram chromatogram1, Chromatogram chromatogram2)
        {
            if (chromatogram1 == null || chromatogram2 == null)
                return false;

            // Two chromatograms match when their Id values are equal. A null on either side gives
            // false, even when both are null.
            return GetId(chromatogram1) == GetId(chromatogram2);
        }

        public static Boolean IsSame(this ChromatogramPackage package1, ChromatogramPackage package2)
        {
            if (package1 == null || package2 == null)
                return false;
            return IsSame(package1.Chromatogram, package2.Chromatogram);
        }

        public static Boolean IsSame(this ChromatogramPackage package, String providerString)
        {
            // An empty or null providerString gives false before any comparison is made.
            if (package == null || String.IsNullOrEmpty(providerString))
                return false;
            return Utils.IsSame(package.Chromatogram.Provider, providerString);
        }

        /// <summary>
        /// Запоминает исходные частоту.
        /// </summary>
        public static void StoreOriginalFrequency(this Channel channel, Double value = Double.NaN)
        {
            if (channel == null)
                return;
            // NaN means no value was given, so calling without an argument stores the channel's
            // current Samples.Frequency. An explicit NaN therefore cannot be stored this way.
            SetExtra(channel.Extras, "OriginalFrequency", Double.IsNaN(value) ? channel.Samples.Frequency : value);
        }

        /// <summary>
        /// Запоминает начальное время. Используется перед перерасчетом
        /// </summary>
        public static void StoreOriginalStartTime(this Channel channel, Double value = Double.NaN)
        {
            if (channel == null)
                return;
            // Same NaN convention as StoreOriginalFrequency, falling back to Samples.StartTime.
            SetExtra(channel.Extras, "OriginalStartTime", Double.IsNaN(value) ? channel.Samples.StartTime : value);
        }

        public static void SetIsVisible(this Channel channel, Boolean value)
        {
            if (channel == null)
                return;

            SetExtra(channel.Extras, "IsVisible", value);
        }

        public static Boolean IsMsdChannel(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return false;

                // The order of the checks matters. DetectorType "MSD" is true at once. Otherwise
                // non-integrable channels and PDA channels are false, and the remaining channels
                // count as MSD when they are not permanent or when the IsSyntetic extra is true.
                if (channel.DetectorType == "MSD") // канал, полученный с квалитативного хроматографа
                    return true;

                if (!channel.IsIntegrable) // частный случай - синтетическая подложка канала 3 и расчетные каналы
                    return false;

                if (IsPDAChannel(channel))
                    return false;

                var extra = channel.Extras["IsSyntetic"];
                // IsIntegrable is already known to be true here, so the expression reduces to
                // "IsSyntetic or not IsPermanent". For example, an integrable permanent channel
                // without the extra is false, and the same channel with IsSyntetic true is true. A
                // non-Boolean or null IsSyntetic value throws on the cast, and the catch returns
                // false.
                return extra == null ? !channel.IsPermanent && channel.IsIntegrable : (Boolean)extra.Value || !channel.IsPermanent && channel.IsIntegrable;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void StoreOldMSDName(this Channel channel)
        {
            // Saves the name only once. After the first call IsOldMSDRenamed is true and later
            // calls do nothing, so RestoreOldMSDName brings back the name from before any
            // renaming.
            if (channel == null || IsOldMSDRenamed(channel))
                return;

            SetExtra(channel.Extras, "OldMSDName", channel.Name);
        }

        public static Boolean IsOldMSDRenamed(this Channel channel)
        {
            // A channel counts as renamed when a non-empty OldMSDName is stored.
            return !String.IsNullOrEmpty(GetExtraValue(channel.Extras, "OldMSDName", (String)null));
        }

        public static void RestoreOldMSDName(this Channel channel)
        {
            if (channel == null)
                return;

            // The name is left unchanged when nothing was saved. The saved extra is kept, so
            // IsOldMSDRenamed stays true after a restore.
            var name = GetExtraValue(channel.Extras, "OldMSDName", (String)null);
            if (String.IsNullOrEmpty(name))
                return;
            channel.Name = name;
        }

        public static void SetIsClipboard(this Channel channel, Boolean value)
        {
            if (channel == null)
                return;

            SetExtra(channel.Extras, "IsClipboard", value);
        }

        public static Boolean GetIsClipboard(this Channel channel)
        {
            if (channel == null)
                return false;

            return GetExtraValue(channel.Extras, "IsClipboard", false);
        }

        public static Boolean IsPDAChannel(this Channel channel)
        {
            if (channel == null)
                return false;

            // A PDA detector type counts only on an integrable channel, which matches the
            // non-integrable exclusion in IsMsdChannel.
            return channel.DetectorType == "PDA" && channel.IsIntegrable;
        }

        public static Double GetPDAValue(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return Double.NaN;

                var extra = channel.Extras["PDAValue"];
                if (extra == null)
                    return Double.NaN;

                // NaN is returned for a null channel, a missing PDAValue extra, or a stored value
                // that is not a boxed Double, because the unboxing cast throws and the catch
                // handles it.
                return (Double)extra.Value;
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }

        public static void SetPDAValue(this Channel channel, Double value)
        {
            if (channel == null)
                return;

            SetExtra(channel.Extras, "PDAValue", value);
        }

        public static Double GetPDASuppresionValue(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return Double.NaN;

                var extra = channel.Extras["PDASuppresionValue"];
                if (extra == null)
                    return Double.NaN;

                // Same NaN fallbacks as GetPDAValue, for the PDASuppresionValue key.
                return (Double)extra.Value;
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }

        public static void SetPDASuppresionValue(this Channel channel, Double value)
        {
            if (channel == null)
                return;

            SetExtra(channel.Extras, "PDASuppresionValue", value);
        }

        public static Double GetPDAWidth(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return Double.NaN;

                var extra = channel.Extras["PDAWidth"];
                if (extra == null)
                    return Double.NaN;

                // Same NaN fallbacks as GetPDAValue, for the PDAWidth key.
                return (Double)extra.Value;
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }

        public static void SetPDAWidth(this Channel channel, Double value)
        {
            if (channel == null)
                return;

            SetExtra(channel.Extras, "PDAWidth", value);
        }

        public static Double GetPDASuppresionWidth(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return Double.NaN;

                var extra = channel.Extras["PDASuppresionWidth"];
                if (extra == null)
                    return Double.NaN;

                // Same NaN fallbacks as GetPDAValue, for the PDASuppresionWidth key.
                return (Double)extra.Value;
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }

        public static void SetPDASuppresionWidth(this Channel channel, Double value)
        {
            if (channel == null)
                return;

            SetExtra(channel.Extras, "PDASuppresionWidth", value);
        }

        public static Double[] GetPDAWaves(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return DefPDAWaves;

                var extra = channel.Extras["PDAWaves"];
                if (extra == null)
                    return DefPDAWaves;

                // The buffer has the layout written by SetPDAWaves: a count from WriteCount
                // followed by that many doubles from WriteDouble. Any missing piece returns the
                // shared empty DefPDAWaves.
                var buffer = extra.Value as Byte[];
                if (buffer == null)
                    return DefPDAWaves;
                using (var stream = new MemoryStream(buffer))
                {
                    // ReadCount and ReadDouble must mirror WriteCount and WriteDouble. If any read
                    // throws, or a negative count makes the array allocation throw, the catch
                    // returns the empty default rather than a partial array.
                    var count = stream.ReadCount();
                    var wavelengths = new Double[count];
                    for (var i = 0; i < count; i++)
                        wavelengths[i] = stream.ReadDouble();

                    return wavelengths;
                }
            }
            catch (Exception)
            {
                return DefPDAWaves;
            }
        }

        public static void SetPDAWaves(this Channel channel, Double[] waves)
        {
            if (channel == null)
                return;

            using (var stream = new MemoryStream())
            {
                // The count is written first so the reader knows how many doubles follow. For
                // example, two waves become the count 2 followed by two doubles.
                stream.WriteCount(waves.Length);
                foreach (var wavelength in waves)
                    stream.WriteDouble(wavelength);
                stream.Position = 0;
                var buffer = stream.ToArray();
                SetExtra(channel.Extras, "PDAWaves", buffer);
            }
        }

        /// <summary>
        /// Same layout as SetPDAWaves, stored under the PDASuppresionWaves key that
        /// GetPDASuppresionWaves reads back.
        /// </summary>
        public static void SetPDASuppresionWaves(this Channel channel, Double[] waves)
        {
            if (channel == null)
                return;

            using (var stream = new MemoryStream())
            {
                stream.WriteCount(waves.Length);
                foreach (var wavelength in waves)
                    stream.WriteDouble(wavelength);
                stream.Position = 0;
                var buffer = stream.ToArray();
                SetExtra(channel.Extras, "PDASuppresionWaves", buffer);
            }
        }

        public static Double[] GetPDASuppresionWaves(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return DefPDASuppresionWaves;

                var extra = channel.Extras["PDASuppresionWaves"];
                if (extra == null)
                    return DefPDASuppresionWaves;

                var buffer = extra.Value as Byte[];
                if (buffer == null)
                    return DefPDASuppresionWaves;
                using (var stream = new MemoryStream(buffer))
                {
                    // Same count-then-doubles layout and the same empty fallback as GetPDAWaves.
                    var count = stream.ReadCount();
                    var wavelengths = new Double[count];
                    for (var i = 0; i < count; i++)
                        wavelengths[i] = stream.ReadDouble();

                    return wavelengths;
                }
            }
            catch (Exception)
            {
                return DefPDASuppresionWaves;
            }
        }

        /// <summary>
        /// копирует информацию о PDA из канала {{channelSource}} в текущий канал
        /// </summary>
        public static void CopyPDAInfoFrom(this Channel channel, Channel channelSource)
        {
            if (channel == null || channelSource == null)
                return;

            // Each value passes through the getters, so unset source values arrive as NaN or an
            // empty wave array and are then written to the target explicitly, overwriting whatever
            // it held.
            SetPDAValue(channel, GetPDAValue(channelSource));
            SetPDAWidth(channel, GetPDAWidth(channelSource));
            SetPDAWaves(channel, GetPDAWaves(channelSource));
            SetPDASuppresionValue(channel, GetPDASuppresionValue(channelSource));
            SetPDASuppresionWidth(channel, GetPDASuppresionWidth(channelSource));
            SetPDASuppresionWaves(channel, GetPDASuppresionWaves(channelSource));
        }

        public static void EnsureGuid(this Channel channel)
        {
            if (channel == null)
                return;

            // Same keep-the-first-value behaviour as the chromatogram EnsureGuid, on the channel's
            // own Extras.
            SetExtraIfNoExists(channel.Extras, "Guid", Guid.NewGuid().ToString());
        }

        public static void CreateGuid(this Channel channel)
        {
            if (channel == null)
                return;

            SetExtra(channel.Extras, "Guid", Guid.NewGuid().ToString());
        }

        public static String GetGuid(this Channel channel)
        {
            if (channel == null)
                return null;

            return GetExtraValue(channel.Extras, "Guid", (String)null);
        }

        /// <summary>
        /// Copies the sequence into a new Peaks collection in enumeration order. A null sequence
        /// throws at the foreach.
        /// </summary>
        public static Peaks ToPeaks(this IEnumerable<Peak> peaks)
        {
            var result = new Peaks();
            foreach (var peak in peaks)
                result.Add(peak);

            return result;
        }

        public static Peak Copy(this Peak peak)
        {
            // The properties in the initializer are assigned after the Peak(peak) constructor
            // runs, so they end up equal to the source whatever that constructor sets.
            return new Peak(peak)
            {
                Name = peak.Name, 
                Standard = peak.Standard, 
                Group = peak.Group,
                IsLink = peak.IsLink,
                IsNotNormalize = peak.IsNotNormalize,
                IsPointsEdited = peak.IsPointsEdited,
                IsReject = peak.IsReject,
                Identification = peak.Identification,
                Response = peak.Response
            };
        }

        /// <summary>
        /// отображаемый вариант имени
        /// </summary>
        public static void SetPeakCaption(this Peak peak, String caption)
        {
            if (peak == null)
                return;
            // Written silently, so setting a caption raises no change notification.
            SetExtraSilent(peak.Extras, "PeakCaption", caption);
        }

        /// <summary>
        /// массы в Дальтонах для получения этих же масс в Пиках (Peak) - MassCaptions
        /// </summary>
        public static void SetMasses(this Peak peak, Double[] masses)
        {
            if (peak == null)
                return;
            // Masses are stored as raw bytes through GetBytesAlt, eight per double with no count
            // prefix, unlike the PDA wave buffers.
            SetExtra(peak.Extras, "PeakMasses", GetBytesAlt(masses));
        }

        public static Double[] GetMasses(this Peak peak)
        {
            if (peak == null)
                return null;
            // A missing extra gives an empty byte array and so an empty double array. Null is
            // returned only for a null peak.
            return GetDoublesAlt(GetExtraValue(peak.Extras, "PeakMasses", new Byte[0]));
        }

        private static Byte[] GetBytesAlt(Double[] values)
        {
            if (values == null)
                return new Byte[0];
            // Copies the doubles bit for bit in machine byte order into Length*8 bytes. For
            // example, three masses give 24 bytes. Null becomes an empty array.
            var data = new Byte[values.Length * 8];
            Buffer.BlockCopy(values, 0, data, 0, data.Length);
            return data;
        }

        private static Double[] GetDoublesAlt(Byte[] bytes)
        {
            if (bytes == null)
                return new Double[0];
            // Reverses GetBytesAlt: the number of doubles is the byte length divided by 8, so 24
            // bytes give 3 doubles.
            var data = new Double[bytes.Length / 8];
            Buffer.BlockCopy(bytes, 0, data, 0, bytes.Length);
            return data;
        }

        public static void SetIsFake(this Peak peak, Boolean value)
        {
            if (peak == null)
                return;

            SetExtra(peak.Extras, "FakePeak", value);
        }

        public static Boolean GetIsFake(this Peak peak)
        {
            // A null peak counts as fake, so in GetParallelPeaks tuples without a peak sort after
            // real ones and go through the fake filter.
            if (peak == null)
                return true;

            return GetExtraValue(peak.Extras, "FakePeak", false);
        }

        public static Byte[] GetUserSupportPeaks(this Peak peak)
        {
            if (peak == null)
                return null;

            return GetExtraValue(peak.Extras, "UserSupportPeaks", (Byte[])null);
        }

        public static void SetUserSupportPeaks(this Peak peak, Byte[] ar)
        {
            if (peak == null)
                return;

            SetExtra(peak.Extras, "UserSupportPeaks", ar);
        }

        public static PeakTuple[] GetGraduation(this Peak peak)
        {
            // Graduation is the Calibration case of GetParallelPeaks, with the channel and package
            // found from the peak's owners.
            return GetParallelPeaks(peak, ChromatogramPurpose.Calibration);
        }

        /// <param name="purpose">Цель</param>
        public static PeakTuple[] GetParallelPeaks(this Peak peak, ChromatogramPurpose purpose, Channel chan = null, ChromatogramPackage pack = null)
        {
            // Only permanent peaks have parallels, so other peaks and null get an empty array. The
            // channel and package come from the arguments when given and otherwise from FindOwner
            // on the peak, and if either stays null the result is empty.
            if (peak == null || !peak.IsPermanent)
                return new PeakTuple[0];

            var channel = chan ?? peak.FindOwner<Channel>();
            var package = pack ?? peak.FindOwner<ChromatogramPackage>();
            if (package == null || channel == null)
                return new PeakTuple[0];
            // For any purpose but Calibration, real peaks sort before fake ones and newer analyses
            // come first, and then the fake entries are passed to Utils.RemoveFake.
            if (purpose != ChromatogramPurpose.Calibration)
                return Utils.RemoveFake(PeakTuple.ParallelPeaks(peak, channel, package, purpose).
                    OrderBy(a => ModelExtension.GetIsFake(a.Peak)).
                    ThenByDescending(a => a.Chromatogram.AnalyseDate).
                    ToArray());

            // For Calibration the package's own chromatogram comes first, then tuples that have a
            // peak, then the newest analyses. False sorts before true in OrderBy, which is why
            // each key is written as a negated condition.
            return PeakTuple.ParallelPeaks(peak, channel, package, purpose).
                OrderBy(a => a.Chromatogram != package.Chromatogram).
                ThenBy(a => a.Peak == null).
                ThenByDescending(a => a.Chromatogram.AnalyseDate).
                ToArray();
        }

        /// <summary>
        /// Resets a value to an empty form of its own type: NaN for Double, an empty string for
        /// String, and otherwise a new instance from the parameterless constructor, such as false
        /// for Boolean or 0 for Int32. A null value is left alone. A type Activator cannot create
        /// this way, such as an array, throws, the exception is logged, and the value stays
        /// unchanged.
        /// </summary>
        public static void Default(this Extra extra)
        {
            try
            {
                if (extra == null)
                    return;

                if (extra.Value == null)
                    return;
                if (extra.Value is Double)
                    extra.Value = Double.NaN;
                else if (extra.Value is String)
                    extra.Value = String.Empty;
                else
                    extra.Value = Activator.CreateInstance(extra.Value.GetType());
            }
            catch (Exception exc)
            {
                StaticLog.Log(exc);
            }
        }

        /// <summary>
        /// Updates the extra under key, or creates one when the key is missing, then sets Key,
        /// Value and Group. A null or empty group becomes the fixed group string "Mulder". With
        /// silent true, both the collection's and the extra's notifications are blocked while the
        /// values change.
        /// </summary>
        public static void SetExtra(this Extras extras, [System.ComponentModel.Localizable(false)] String key, Object value, String group = null, Boolean silent = false)
        {
            try
            {
                if (extras == null)
                    return;

                // Collection notifications are blocked before the lookup and released in finally,
                // so a thrown exception does not leave the collection blocked.
                if (silent)
                    extras.BlockCollectionChanged = true;

                var extra = extras[key];
                var add = false;
                if (extra == null)
                {
                    extra = new Extra();
                    add = true;
                }

                // Property notifications on the extra are blocked only around the Key, Value and
                // Group assignments.
                if (silent)
                    extra.BlockPropertyChanged = true;
                extra.Key = key;
                extra.Value = value;
                extra.Group = String.IsNullOrEmpty(group) ? "Mulder" : group;

                if (silent)
                    extra.BlockPropertyChanged = false;
                // A new extra is added last, after its values are filled in, so when notifications
                // are on, the Add announces a complete extra.
                if (add)
                    extras.Add(extra);
            }
            catch (Exception exc)
            {
                // Failures are logged with the key and value in the message instead of being
                // rethrown, so callers get no exception from here.
                StaticLog.Log(new Analytic31Exception(String.Format("key:{0} value:{1}", key, value), exc));
            }
            finally
            {
                // The extras null check is needed because the early return for null extras also
                // runs this finally block.
                if (silent && extras != null)
                    extras.BlockCollectionChanged = false;
            }
        }

        [System.ComponentModel.Localizable(false)]
        public static void SetExtraSilent(this Extras extras, String key, Object value, String group = null)
        {
            SetExtra(extras, key, value, group, true);
        }

        /// <summary>
        /// Does nothing when the key already has an extra, whatever its value. Unlike SetExtra, it
        /// adds the extra before setting Value and Group, and it never blocks notifications.
        /// </summary>
        public static void SetExtraIfNoExists(this Extras extras, String key, Object value, String group = null)
        {
            try
            {
                if (extras == null)
                    return;
                if (extras[key] != null)
                    return;
                var extra = new Extra { Key = key };
                extras.Add(extra);
                extra.Value = value;
                extra.Group = String.IsNullOrEmpty(group) ? "Mulder" : group;
            }
            catch (Exception exc)
            {
                StaticLog.Log(new Analytic31Exception(String.Format("key:{0} value:{1}", key, value), exc));
            }
        }

        /// <summary>
        /// Any failure returns defaultValue, including a null extras, a stored value of another
        /// type, or a stored null for a value-type T. A stored null for a reference-type T is
        /// returned as null, not as the default.
        /// </summary>
        public static T GetExtraValue<T>(this Extras extras, String key, T defaultValue)
        {
            try
            {
                var extra = extras[key];
                if (extra == null)
                    return defaultValue;
                return (T)extra.Value;
            }
            catch
            {
                return defaultValue;
            }
        }

        public static Boolean IsUserField(this Extra extra, Boolean userCreated = false)
        {
            if (extra == null || String.IsNullOrEmpty(extra.Group))
                return false;
            // With userCreated false, any group starting with "Input" counts; with true, only the
            // four exact names below do. For example, "Input_other" passes the first test but not
            // the second.
            if (!userCreated)
                return extra.Group.StartsWith("Input");

            return extra.Group == "Input" ||
              extra.Group == "Input_fix" ||
              extra.Group == "Input_UserFields.xml" ||
              extra.Group == "Input_A3M";
        }

        public static Boolean IsIn(this String value, params String[] values)
        {
            // Uses ordinal string equality against each listed value, so a null value matches only
            // a null entry.
            return values.Any(s => value == s);
        }

        public static Boolean IsSpecialField(this Extra extra)
        {
            // Only the MSDIdentificationCount key is special, and a null extra gives false.
            return extra != null && extra.Key.IsIn("MSDIdentificationCount");
        }
    }
}
