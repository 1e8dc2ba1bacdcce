/*
 * Static helpers for chromatograms, channels and peaks that keep most of their extra state as
 * keyed entries in each object's Extras collection. Nearly every getter looks up an Extra by one
 * of the key constants declared at the top and casts its Value, falling back to a default when the
 * object, the entry or the cast fails; setters route through SetExtra, which creates or overwrites
 * the entry. The static constructor loads the custom user-field tree and flattens its default
 * fields into DefaultUserFields before any member is used. Other helpers coordinate file access
 * between holders of named system events, walk dotted property paths by reflection, and keep a
 * chromatogram's Provider and FileName extra in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;

using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic3
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    /// <summary>
    /// Extension and utility methods shared across the analytic core; the key strings below are
    /// written into Extras entries, so changing one leaves values already stored under the old key
    /// unreadable by these getters.
    /// </summary>
    public static class Core
    {
        #region Extras
        /// <summary>
        /// Shared data folder built by appending a backslash-separated subfolder to the
        /// machine-wide application data path.
        /// </summary>
        public static string RootFolder
        {
            get
            {
                return
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                    "\\Welnovel\\Analytic30";
            }
        }
        
        public static CustomUserFields CustomUserFields { get; private set; }
        /// <summary>
        /// XORs the value with a fixed constant, so applying Check twice returns the original
        /// value.
        /// </summary>
        public static int Check(int value)
        {
            return unchecked(352395284 ^ value);
        }

        public const string PDAValue = "PDAValue";
        public const string PDAWidth = "PDAWidth";
        public const string PDAWaves = "PDAWaves";
        public const string PDASuppresionValue = "PDASuppresionValue";
        public const string PDASuppresionWidth = "PDASuppresionWidth";
        public const string PDASuppresionWaves = "PDASuppresionWaves";
        
        public const double DefPDAValue = Double.NaN;
        public const double DefPDAWidth = Double.NaN;
        /// <summary>
        /// Shared empty array returned by GetPDAWaves whenever no waves can be read; every such
        /// caller gets this same instance.
        /// </summary>
        public static double[] DefPDAWaves = new double[0];
        public const double DefPDASuppresionValue = Double.NaN;
        public const double DefPDASuppresionWidth = Double.NaN;
        /// <summary>
        /// Shared empty array returned by GetPDASuppresionWaves on any missing or unreadable value.
        /// </summary>
        public static double[] DefPDASuppresionWaves = new double[0];

        public const string IsSynteticOld = "IsSyntetic";

        public const string Color = "Color";

        public const string IsActive = "IsActive";
        
        public const string Guid = "Guid";
        
        public const string UpdateMethod = "UpdateMethod";
        
        public const string MSDIdentificationCount = "MSDIdentificationCount";
        
        public const string AnalyticExtra = "Mulder";

        public const string FileName = "FileName";

        public const string SavedFileName = "SavedFileName";

        public const string NeedAddToCache = "NeedAddToCache";

        public const string StartTime = "StartTime";
        public const string EndTime = "EndTime";
        
        public const string RecordMsdFileName = "RecordMSDFileName";
        
        public const string MSDSettings = "MSDSettings";

        public const string IsVisible = "IsVisible";

        public const string OriginalStartTime = "OriginalStartTime";
        public const string OriginalFrequency = "OriginalFrequency";

        public const string InRecord = "InRecord";

        public const string IsCalcExecuted = "IsCalcExecuted";
        public const string LastCalcDateTime = "LastCalcDateTime";

        public const string PeakCaption = "PeakCaption";

        public const string IsNeedMsdClear = "IsNeedMsdClear";
        
        /// <summary>
        /// Group name of user fields; IsUserField matches groups that start with it, and the three
        /// derived names below are the exact groups accepted for user-created fields.
        /// </summary>
        public const string UserField = "Input";
        public const string UserFieldFix = UserField + "_fix";
        public const string UserModelField = UserField + "_A3M";
        public const string UserFieldCustom = UserField + "_UserFields.xml";
        
        /// <summary>
        /// 0xFF000000 does not fit in a signed int, so unchecked is needed and the stored value is
        /// negative (-16777216).
        /// </summary>
        public const int DefaultColor = unchecked((int)0xFF000000);


        public const bool NewMethod = false;
        
        /// <summary>
        /// Prefix that SetFileName puts in front of a chromatogram's Provider and that UnPrefix
        /// strips again.
        /// </summary>
        const string FileProvider = "file" + ":";
        #endregion


        /// <summary>
        /// Runs once before first use of Core: the custom user fields must be loaded before
        /// FillDefaultUserFields walks their tree, and DefaultUserFields must exist before it is
        /// filled.
        /// </summary>
        static Core()
        {
            ExtCommandManager = new ExtCommandManager();
            CustomUserFields = new CustomUserFields();
            CustomUserFields.Load();
            
            DefaultUserFields = new List<UserField>();
            FillDefaultUserFields(CustomUserFields.RootField.NextFields);
        }
        public static ExtCommandManager ExtCommandManager { get; private set; }
        public static List<UserField> DefaultUserFields { get; private set; }


        #region Userfields
        /// <summary>
        /// Depth-first walk of the user-field tree: a field marked default is collected when it is
        /// a leaf or a group, and a group is collected as a whole without descending into it; any
        /// other field, default or not, is searched through its children.
        /// </summary>
        private static void FillDefaultUserFields(List<UserField> userFields)
        {
            foreach (UserField userField in userFields)
            {
                if (userField.IsDefault && (userField.NextFields.Count == 0 || userField.IsGroup))
                    DefaultUserFields.Add(userField);
                else
                    FillDefaultUserFields(userField.NextFields);
            }
        }
        #endregion

        #region File waiting
        /// <summary>
        /// Coordinates with other holders of a named manual-reset event. If this call created the
        /// event, nobody else holds it and the answer is true at once. Otherwise it signals the
        /// event and polls every 100 ms until the event is no longer signaled, which this method
        /// never causes itself, so only another handle resetting it ends the wait early. With the
        /// default 10000 ms timeout there are at most 100 polls; the result is true only if the
        /// event was reset by the final check.
        /// </summary>
        private static bool WaitEvent(string eventName, int timeOut)
        {
            bool createdNew;
            var freeFileEvent = new EventWaitHandle(false, EventResetMode.ManualReset, eventName, out createdNew);
            if (createdNew)
            {
                freeFileEvent.Close();
                freeFileEvent.Dispose();
                return true;
            }

            // Signaling asks the other holder to react; the loop then waits for that holder to
            // reset the event as its acknowledgement.
            freeFileEvent.Set();
            for (int i = 0; i < timeOut; i += 100)
            {
                // WaitOne(1) returning false means the event is already reset, so waiting can
                // stop.
                if (!freeFileEvent.WaitOne(1))
                    break;
                Thread.Sleep(100);
            }
            // Re-checks once more after the loop, so a reset that happens during the last sleep
            // still counts as success.
            bool result = !freeFileEvent.WaitOne(1);
            freeFileEvent.Close();
            freeFileEvent.Dispose();
            return result;
        }

        /// <summary>
        /// Asks whoever holds the file's free-file event to release the file; see WaitEvent for the
        /// wait and the meaning of the result.
        /// </summary>
        public static bool TryFreeFile(string fileName, int timeOut = 10000)
        {
            return WaitEvent(MakeFreeFileEventName(fileName), timeOut);
        }

        /// <summary>
        /// Same protocol as TryFreeFile but on the reload event name for the file.
        /// </summary>
        public static bool TryReloadFile(string fileName, int timeOut = 10000)
        {
            return WaitEvent(MakeReloadFileEventName(fileName), timeOut);
        }

        /// <summary>
        /// Builds the event name from the normalized path plus a suffix; for a null or empty path
        /// it uses the current tick count instead, a name unrelated to any file.
        /// </summary>
        public static string MakeFreeFileEventName(this string value)
        {
            return string.IsNullOrEmpty(value)
                       ? DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture)
                       : value.MakeValid() + "freefile";
        }

        public static string MakeReloadFileEventName(this string value)
        {
            return string.IsNullOrEmpty(value)
                       ? DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture)
                       : value.MakeValid() + "reloadfile";
        }

        /// <summary>
        /// Lowercases the path and replaces dots and backslashes with underscores, e.g.
        /// C:\Data\Run.cdf becomes c:_data_run_cdf, so the same file always maps to the same event
        /// name regardless of case.
        /// </summary>
        private static string MakeValid(this string value)
        {
            return value.ToLower().ReplaceEx(@".", "_").ReplaceEx(@"\", "_");
        }

        /// <summary>
        /// Replaces every ordinal occurrence of search; after each replacement the scan restarts
        /// from the beginning of the updated string.
        /// </summary>
        private static string ReplaceEx(this string source, string search, string replace)
        {
            if (string.IsNullOrEmpty(source))
                return source;

            string result = source;
            int i = result.IndexOf(search, 0, StringComparison.Ordinal);
            while (i > -1)
            {
                result = result.Substring(0, i) + replace + result.Substring(i + search.Length);
                i = result.IndexOf(search, 0, StringComparison.Ordinal);
            }

            return result;
        }
        #endregion

        #region ObjectExtension
        /// <summary>
        /// Joins a base path and a relative path split on backslashes: the number of ".." segments
        /// in path2 is the number of trailing segments dropped from path1 and also the number of
        /// leading segments skipped in path2. Segments are joined with two backslash characters.
        /// Example: C:\Work\Data with ..\Run.cdf gives count 1, keeps C: and Work, then appends
        /// Run.cdf, producing C:\\Work\\Run.cdf. If path2 has more ".." segments than path1 has
        /// segments, the result is empty.
        /// </summary>
        static string CombinePath(string path1, string path2)
        {
            List<string> segments1 = path1.Split('\\').ToList();
            List<string> segments2 = path2.Split('\\').ToList();
            int count = segments2.Count(item => item == "..");
            if (count > segments1.Count)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            for (int i = 0;
                 i < segments1.Count - count;
                 i++) sb.Append(segments1[i] + "\\\\");
            for (int i = count;
                 i < segments2.Count;
                 i++)
            {
                sb.Append(segments2[i]);
                if (i < segments2.Count - 1)
                    sb.Append("\\\\");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Follows a sequence of public property names by reflection, one level per element,
        /// returning null on any missing property or null value. An element such as Items[2]
        /// selects from an enumerable property by zero-based position: the stored count is 2 + 1 =
        /// 3, and counting down through the items reaches 0 at the third item. The index is used
        /// only when the path continues past that element; on the last element the whole property
        /// value is returned.
        /// </summary>
        public static object GetValue(this object source, IEnumerable<string> pathArray)
        {
            if (source == null || pathArray == null)
                return null;

            int length = pathArray.Count();
            if (length == 0)
                return null;

            Type type = source.GetType();

            string name = pathArray.First();
            string[] indexerParts = name.Split('[');
            int nmbIndex = -1;
            if (indexerParts.Count() > 1)
            {
                name = indexerParts[0];
                // Int32.Parse throws if the text between the brackets is not a number.
                nmbIndex = Int32.Parse(indexerParts[1].Split(']').First()) + 1; //NOT NULLABILITY, 1 BASED
            }

            var pi = type.GetProperty(name);
            if (pi == null)
                return null;

            object curValue = pi.GetValue(source, null);
            if (length == 1)
                return curValue;

            var curIE = curValue as IEnumerable;
            // Non-enumerable values are stepped into directly and any index on this element is
            // ignored.
            if (curIE == null)
                return curValue != null ? curValue.GetValue(pathArray.Skip(1)) : null;

            // An enumerable in the middle of the path needs an index; without one the walk stops
            // with null. Strings are enumerable too, so a string property cannot be stepped
            // through.
            if (nmbIndex < 0)
                return null;

            foreach (var item in curIE)
            {
                --nmbIndex;
                if (nmbIndex <= 0)
                    return item.GetValue(pathArray.Skip(1));
            }

            return null;
        }

        /// <summary>
        /// Dotted form of the walk, e.g. "Chromatogram.Channels[0].Name"; an empty path gives null.
        /// </summary>
        public static object GetValue(this object source, string path)
        {
            return string.IsNullOrEmpty(path) ? null : source.GetValue(path.Split('.'));
        }

        /// <summary>
        /// Mirror of the reflective GetValue walk that assigns value to the property named by the
        /// last element. Returns false when any property is missing, an intermediate value is null,
        /// an enumerable has no index or the index runs past the end. On the last element any index
        /// is ignored and the property itself is assigned.
        /// </summary>
        public static bool SetValue(this object source, IEnumerable<string> pathArray, object value)
        {
            if (source == null)
                return false;

            int length = pathArray.Count();
            if (length == 0)
                return false;

            Type type = source.GetType();

            string name = pathArray.First();
            string[] indexerParts = name.Split('[');
            int nmbIndex = -1;
            if (indexerParts.Count() > 1)
            {
                name = indexerParts[0];
                nmbIndex = Int32.Parse(indexerParts[1].Split(']').First()) + 1; //NOT NULLABILITY, 1 BASED
            }

            var pi = type.GetProperty(name);
            if (pi == null)
                return false;

            if (length == 1)
            {
                // PropertyInfo.SetValue throws if the property has no setter or value has the
                // wrong type; this method does not catch that.
                pi.SetValue(source, value, null);
                return true;
            }

            object curValue = pi.GetValue(source, null);
            var curIE = curValue as IEnumerable;
            if (curIE == null)
                return curValue != null && curValue.SetValue(pathArray.Skip(1), value);

            if (nmbIndex < 0)
                return false;

            foreach (var item in curIE)
            {
                --nmbIndex;
                if (nmbIndex <= 0)
                    return item.SetValue(pathArray.Skip(1), value);
            }

            return false;
        }

        public static bool SetValue(this object source, string path, object value)
        {
            return string.IsNullOrEmpty(path) ? false : source.SetValue(path.Split('.'), value);
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Copies everything the stream yields, one byte at a time, into a newly created file;
        /// FileMode.CreateNew throws if the file already exists, so callers must remove or rename
        /// any existing file first.
        /// </summary>
        public static void SaveToFile(this GZipStream stream, string fileName)
        {
            using (var fileStream = new FileStream(fileName, FileMode.CreateNew, FileAccess.Write))
            {
                while (true)
                {
                    int i = stream.ReadByte();
                    if (i < 0)
                        break;

                    fileStream.WriteByte((byte)i);
                }
            }
        }
        #endregion

        #region ChromatogramPackage

        /// <summary>
        /// Adds a chromatogram to the package's secondary list, replacing any entries with the same
        /// Id. A chromatogram with the package main chromatogram's Id is refused, and the result is
        /// false.
        /// </summary>
        public static bool AddToCollection(this ChromatogramPackage package, Chromatogram chromatogram)
        {
            if (package == null || chromatogram == null)
                return false;

            if (chromatogram.GetId() == package.Chromatogram.GetId())
                return false;

            var collection = package.Chromatograms;
            // ToList takes a snapshot so entries can be removed from the collection while
            // iterating.
            foreach (Chromatogram old in collection.Where(a => a.GetId() == chromatogram.GetId()).ToList())
                collection.Remove(old);
            collection.Add(chromatogram);
            return true;
        }

        /// <summary>
        /// Removes from the secondary list every entry whose Id equals the main chromatogram's Id;
        /// failures are swallowed and leave the list as far as it got.
        /// </summary>
        public static void RemoveFromCacheMainChrom(this ChromatogramPackage package)
        {
            try
            {
                if (package == null)
                    return;
                foreach (
                    Chromatogram chromatogram in
                        package.Chromatograms.Where(a => a.GetId() == package.Chromatogram.GetId()).ToList())
                    package.Chromatograms.Remove(chromatogram);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Channel

        /// <summary>
        /// Decides by a fixed order of checks: an MSD detector type always wins, an integrable PDA
        /// channel is never MSD, and otherwise the old synthetic flag or being non-permanent and
        /// integrable makes it MSD. Any failure, such as a non-bool synthetic value, yields false.
        /// </summary>
        public static bool IsMsdChannel(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return false;
                if (channel.DetectorType == "MSD") return true;
                if (channel.IsPDAChannel()) return false;
                var isSynt = channel.Extras[IsSynteticOld];
                if (isSynt == null) return !channel.IsPermanent && channel.IsIntegrable;
                return (bool) isSynt.Value || (!channel.IsPermanent && channel.IsIntegrable);
            }
            catch (Exception)
            {
                return false;
            }
        }

        
        /// <summary>
        /// A channel counts as PDA only when its detector type is exactly "PDA" and it is
        /// integrable.
        /// </summary>
        public static bool IsPDAChannel(this Channel channel)
        {
            if (channel == null)
                return false;
            return channel.DetectorType == "PDA" && channel.IsIntegrable;
        }

        /// <summary>
        /// Reads the stored PDA value; a missing channel or entry, or a value that is not a boxed
        /// double, gives NaN.
        /// </summary>
        public static double GetPDAValue(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return Double.NaN;
                Extra extra = channel.Extras[PDAValue];
                if (extra == null)
                    return Double.NaN;
                return (double) extra.Value;
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }

        public static void SetPDAValue(this Channel channel, double value)
        {
            if (channel == null)
                return;
            channel.Extras.SetExtra(PDAValue, value);
        }

        /// <summary>
        /// Same lookup as GetPDAValue for the suppression value key, with NaN on every failure.
        /// </summary>
        public static double GetPDASuppresionValue(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return Double.NaN;
                Extra extra = channel.Extras[PDASuppresionValue];
                if (extra == null)
                    return Double.NaN;
                return (double) extra.Value;
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }

        public static void SetPDASuppresionValue(this Channel channel, double value)
        {
            if (channel == null)
                return;
            channel.Extras.SetExtra(PDASuppresionValue, value);
        }

        /// <summary>
        /// Same lookup pattern for the PDA width, NaN when absent or not a double.
        /// </summary>
        public static double GetPDAWidth(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return Double.NaN;
                Extra extra = channel.Extras[PDAWidth];
                if (extra == null)
                    return Double.NaN;
                return (double) extra.Value;
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }

        public static void SetPDAWidth(this Channel channel, double value)
        {
            if (channel == null)
                return;
            channel.Extras.SetExtra(PDAWidth, value);
        }

        /// <summary>
        /// Same lookup pattern for the suppression width, NaN when absent or not a double.
        /// </summary>
        public static double GetPDASuppresionWidth(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return Double.NaN;
                Extra extra = channel.Extras[PDASuppresionWidth];
                if (extra == null)
                    return Double.NaN;
                return (double) extra.Value;
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }

        public static void SetPDASuppresionWidth(this Channel channel, double value)
        {
            if (channel == null)
                return;
            channel.Extras.SetExtra(PDASuppresionWidth, value);
        }

        /// <summary>
        /// Decodes the wave list stored as a byte array: a count written by WriteCount followed by
        /// that many doubles written by WriteDouble. Any missing entry, non-byte-array value or
        /// read failure returns the shared empty DefPDAWaves array.
        /// </summary>
        public static double[] GetPDAWaves(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return DefPDAWaves;
                Extra extra = channel.Extras[PDAWaves];
                if (extra == null)
                    return DefPDAWaves;
                var value = extra.Value as byte[];
                if (value == null)
                    return DefPDAWaves;

                using (var stream = new MemoryStream(value))
                {
                    var cnt = stream.ReadCount();
                    var result = new double[cnt];

                    for (int i = 0; i < cnt; i++)
                        result[i] = stream.ReadDouble();

                    return result;
                }
            }
            catch (Exception)
            {
                return DefPDAWaves;
            }
        }

        /// <summary>
        /// Encodes waves in the layout GetPDAWaves reads, a count then each double in order, and
        /// stores the bytes under PDAWaves; reader and writer must keep this layout in step.
        /// </summary>
        public static void SetPDAWaves(this Channel channel, double[] waves)
        {
            if (channel == null)
                return;
            using (var stream = new MemoryStream())
            {
                stream.WriteCount(waves.Length);
                foreach (double w in waves)
                    ((Stream) stream).WriteDouble(w);
                stream.Position = 0;
                var val = stream.ToArray();
                channel.Extras.SetExtra(PDAWaves, val);
            }
        }

        /// <summary>
        /// Writes the suppression waves in the same count-then-doubles layout under their own key.
        /// </summary>
        public static void SetPDASuppresionWaves(this Channel channel, double[] waves)
        {
            if (channel == null)
                return;
            using (var stream = new MemoryStream())
            {
                stream.WriteCount(waves.Length);
                foreach (double w in waves)
                    ((Stream) stream).WriteDouble(w);
                stream.Position = 0;
                var val = stream.ToArray();
                channel.Extras.SetExtra(PDASuppresionWaves, val);
            }
        }

        /// <summary>
        /// Reads the suppression waves the same way as GetPDAWaves, returning the shared empty
        /// DefPDASuppresionWaves on any failure.
        /// </summary>
        public static double[] GetPDASuppresionWaves(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return DefPDASuppresionWaves;
                Extra extra = channel.Extras[PDASuppresionWaves];
                if (extra == null)
                    return DefPDASuppresionWaves;
                var value = extra.Value as byte[];
                if (value == null)
                    return DefPDASuppresionWaves;

                using (var stream = new MemoryStream(value))
                {
                    var cnt = stream.ReadCount();
                    var result = new double[cnt];

                    for (int i = 0; i < cnt; i++)
                        result[i] = stream.ReadDouble();

                    return result;
                }
            }
            catch (Exception)
            {
                return DefPDASuppresionWaves;
            }
        }

        /// <summary>
        /// Copy from from <c>channelSource</c> to the <c>channelDest</c>
        /// Copyed items is : PDAValue, PDAWidth, PDAWaves and their suppresion counterparts
        /// </summary>
        /// <param name="channel">destination channel</param>
        /// <param name="channelSource">source channel</param>
        public static void CopyPDAInfoFrom(this Channel channel, Channel channelSource)
        {
            if (channel == null || channelSource == null)
                return;

            // Values missing on the source are copied as NaN or an empty wave list, so the
            // destination's own entries are overwritten even then.
            channel.SetPDAValue(channelSource.GetPDAValue());
            channel.SetPDAWidth(channelSource.GetPDAWidth());
            channel.SetPDAWaves(channelSource.GetPDAWaves());

            channel.SetPDASuppresionValue(channelSource.GetPDASuppresionValue());
            channel.SetPDASuppresionWidth(channelSource.GetPDASuppresionWidth());
            channel.SetPDASuppresionWaves(channelSource.GetPDASuppresionWaves());
        }

        #endregion

        #region Extra
        /// <summary>
        /// True only when the old synthetic entry exists and holds true; a non-bool value throws
        /// because nothing here catches the cast.
        /// </summary>
        public static bool IsSinteticOld(this Channel channel)
        {
            if (channel == null)
                return false;
            return channel.Extras[IsSynteticOld] != null && (bool)channel.Extras[IsSynteticOld].Value;
        }


        /// <summary>
        /// With userCreated false, any group starting with the user-field prefix counts, which
        /// includes all three derived groups. With userCreated true, the group must equal one of
        /// the four exact names. An extra with no group is never a user field.
        /// </summary>
        public static bool IsUserField(this Extra extra, bool userCreated = false)
        {
            if (extra == null)
                return false;

            if (string.IsNullOrEmpty(extra.Group)) return false;
            
            return !userCreated 
                    ? extra.Group.StartsWith(UserField)
                        : ((extra.Group == UserField || extra.Group ==UserFieldFix || extra.Group==UserFieldCustom
                                || extra.Group == UserModelField));
        }

        public static bool IsSpecialField(this Extra extra)
        {
            if (extra == null)
                return false;
            // Only the MSD identification count key is treated as special.
            return extra.Key.IsIn(MSDIdentificationCount);
        }

        /// <summary>
        /// True when value equals any of the given strings by ordinal comparison; with no values it
        /// is false.
        /// </summary>
        public static bool IsIn(this string value, params string[] values)
        {
            return values.Any(s => value == s);
        }
        #endregion

        #region Chromatogram
        /// <summary>
        /// Cleans each chromatogram in the package and sums the removed channel and peak counts. It
        /// iterates a copy of the list, so the list may change during the pass.
        /// </summary>
        public static CleanChannelResult CleanChannels(this ChromatogramPackage package)
        {
            var result = new CleanChannelResult();

            foreach (var chromatogram in package.Chromatograms.ToArray())
            {
                var res = chromatogram.CleanChannels();
                result.CountChannels += res.CountChannels;
                result.CountPeaks += res.CountPeaks;
            }

            return result;
        }

        /// <summary>
        /// Returns counts of what was removed. Any exception ends the pass silently and returns the
        /// counts gathered so far, so a partial clean is possible.
        /// </summary>
        public static CleanChannelResult CleanChannels(this Chromatogram chromatogram)
        {
            var result = new CleanChannelResult();
            if (chromatogram == null)
                return result;

            try
            {
                //Remove all nonIntegrable channels
                var channels = chromatogram.Channels.Where(a => !a.IsIntegrable).ToArray();
                foreach (var channel in channels)
                    chromatogram.Channels.Remove(channel);
                // Counted before the remaining channels are processed, so removed channels never
                // contribute peaks.
                result.CountChannels = channels.Length;

                // Chromatograms that are not baselines lose their sample data and their non-permanent
                // peaks. Baselines keep their samples but lose all peaks.
                if (chromatogram.Purpose != ChromatogramPurpose.Baseline)
                {
                    //If need (other case) remove samples and peaks
                    foreach (var channel in chromatogram.Channels)
                    {
                        // Clearing both arrays drops the sample data but keeps the channel and its
                        // other settings.
                        channel.Samples.Data = null;
                        channel.Samples.DataX = null;
                        // Only non-permanent peaks are counted. Peaks dropped from baselines are not
                        // counted.
                        result.CountPeaks += Core.CleanPeaks(channel);
                    }
                }
                else
                {
                    // Setting Peaks to null means later CleanPeaks calls on these channels would
                    // throw.
                    foreach (var channel in chromatogram.Channels)
                        channel.Peaks = null;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Removes non-permanent peaks and returns how many were removed; the list is copied first
        /// so removal does not disturb the enumeration.
        /// </summary>
        public static int CleanPeaks(Channel channel)
        {
            var peaks = channel.Peaks.Where(a => !a.IsPermanent).ToArray();
            foreach (var peak in peaks)
                channel.Peaks.Remove(peak);
            return peaks.Length;
        }
        #endregion
        
        #region Channel
        public static void SetIsActive(this Channel channel, bool value)
        {
            if (channel == null)
                return;
            channel.Extras.SetExtra(Core.IsActive, value);
        }

        /// <summary>
        /// Reads the stored color as an int; an unset channel or entry, or a value that is not a
        /// boxed int, gives DefaultColor.
        /// </summary>
        public static int GetIntColor(this Channel channel)
        {
            if (channel == null)
                return Core.DefaultColor;
            Extra extra = channel.Extras[Core.Color];
            if (extra == null)
                return Core.DefaultColor;
            try
            {
                return (int) extra.Value;
            }
            catch (Exception)
            {
                return Core.DefaultColor;
            }
        }

        public static void SetColor(this Channel channel, int color)
        {
            if (channel == null)
                return;
            channel.Extras.SetExtra(Core.Color, color);
        }

        /// <summary>
        /// Copies another channel's color; a null colorChannel gives DefaultColor and a null
        /// channel makes this a no-op.
        /// </summary>
        public static void SetColor(this Channel channel, Channel colorChannel)
        {
            channel.SetColor(colorChannel.GetIntColor());
        }
        #endregion

        #region Chromatogram
        /// <summary>
        /// Takes the larger of the stored extra and the property. Example: after
        /// SetMSDIdentificationCount(-3) the property is -3 and the extra 0, so this returns 0.
        /// </summary>
        public static int GetMSDIdentificationCount(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return 0;
            return Math.Max(chromatogram.Extras.GetValue(Core.MSDIdentificationCount, 0),
                            chromatogram.MSDIdentificationCount);
        }

        public static void SetMSDIdentificationCount(this Chromatogram chromatogram, int value)
        {
            if (chromatogram == null)
                return;
            chromatogram.MSDIdentificationCount = value;
            // The extra is clamped to zero or more while the property keeps the raw value.
            chromatogram.Extras.SetExtra(Core.MSDIdentificationCount, Math.Max(value, 0));
        }


        public static void SetGuid(this Chromatogram chromatogram, string guid)
        {
            if (chromatogram == null)
                return;
            chromatogram.Extras.SetGuid(guid);
        }

        public static string GetGuid(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return string.Empty;
            return chromatogram.Extras.GetGuid();
        }

        public static void SetGuid(this Channel channel, string guid)
        {
            if (channel == null)
                return;
            channel.Extras.SetGuid(guid);
        }

        public static string GetGuid(this Channel channel)
        {
            if (channel == null)
                return string.Empty;
            return channel.Extras.GetGuid();
        }

        /// <summary>
        /// Both chromatogram and channel GUIDs go through these two helpers, so they share the same
        /// key and string format.
        /// </summary>
        private static void SetGuid(this Extras extras, string guid)
        {
            if (extras == null)
                return;
            extras.SetExtra(Core.Guid, guid);
        }

        /// <summary>
        /// Returns empty when the entry is missing or its value is not a string.
        /// </summary>
        private static string GetGuid(this Extras extras)
        {
            if (extras == null)
                return string.Empty;
            Extra extra = extras[Core.Guid];
            if (extra == null)
                return string.Empty;
            try
            {
                return (string) extra.Value;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        
        
        public static void SetUpdateMethod(this Chromatogram chromatogram, bool value)
        {
            if (chromatogram == null)
                return;
            
            chromatogram.Extras.SetExtra(Core.UpdateMethod, value);
        }
        
        public static bool GetUpdateMethod(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return false;
            // GetValue falls back to false when the entry is missing or not a bool.
            return chromatogram.Extras.GetValue(Core.UpdateMethod, false);
        }
        #endregion

        #region Extras
        /// <summary>
        /// Set extra to
        /// </summary>
        /// <param name="extras">collection for result</param>
        /// <param name="key">Extra.Key</param>
        /// <param name="value">Extra.Value</param>
        /// <param name="group">if group is null or empty then group will be <c><see cref="Core.AnalyticExtra"/></c> else group</param>
        public static void SetExtra(this Extras extras, string key, object value, string group = null)
        {
            if (extras == null)
                return;
            // Creates the entry on first use and then reads it back by key, so both the new and
            // the existing case update the same object.
            if (extras[key] == null) extras.Add(new Extra {Key = key});
            var extra = extras[key];
            extra.Value = value;
            // Overwriting an existing entry also resets its group to the default unless a group is
            // passed, so updating a user field through this call moves it out of its user group.
            extra.Group = string.IsNullOrEmpty(group) ? Core.AnalyticExtra : group;
        }

        /// <summary>
        /// The cast needs the stored value's exact type: an int stored and read as long fails and
        /// gives defValue. A null Extras collection also gives defValue, through the catch.
        /// </summary>
        public static T GetValue<T>(this Extras extras, string key, T defValue)
        {
            try
            {
                var extra = extras[key];
                if (extra == null)
                    return defValue;
                return (T) extra.Value;
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        /// <summary>
        /// Leaves an existing entry untouched even if its value differs; new entries get the
        /// default group.
        /// </summary>
        public static void SetExtraIfNotExist(this Extras extras, string key, object value)
        {
            if (extras == null)
                return;
            if (extras[key] != null) return;
            extras.SetExtra(key, value);
        }
        
        
        /// <summary>
        /// Adds visibility and color defaults only where the channel has none, so user settings
        /// survive repeated calls.
        /// </summary>
        public static void SetupDefaultExtras(this Channel channel)
        {
            if (channel == null)
                return;
            channel.Extras.SetExtraIfNotExist(IsVisible, true);
            channel.Extras.SetExtraIfNotExist(Color, Core.DefaultColor);
        }
        #endregion

        #region chromatogram links

        /// <summary>
        /// Returns the remembered file link without the file: prefix, or empty when none was saved.
        /// </summary>
        public static string GetSavedFileName(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return null;
            return UnPrefix(chromatogram.Extras.GetValue(SavedFileName, string.Empty));
        }

        private static void SetSavedFileName(this Chromatogram chromatogram, string value)
        {
            if (chromatogram == null)
                return;
            chromatogram.Extras.SetExtra(SavedFileName, value);
        }

        /// <summary>
        /// Remembers the current link before clearing it: the Provider if set, otherwise the
        /// FileName extra. The order matters, because SetFileName with an empty name clears both
        /// the Provider and the extra.
        /// </summary>
        public static void ForgetLink(this Chromatogram chromatogram)
        {
            var provider = chromatogram.Provider;
            chromatogram.SetSavedFileName(!string.IsNullOrEmpty(provider)
                                              ? provider
                                              : chromatogram.Extras.GetValue(FileName, string.Empty));
            chromatogram.SetFileName(string.Empty);
        }

        /// <summary>
        /// Restores a link only when the chromatogram has no Provider and a saved name exists; the
        /// saved name becomes both the FileName extra and the file: Provider again.
        /// </summary>
        public static bool RestoreLink(this Chromatogram chromatogram)
        {
            if (!string.IsNullOrEmpty(chromatogram.Provider))
                return false;
            var savedName = chromatogram.GetSavedFileName();
            if (string.IsNullOrEmpty(savedName))
                return false;
            chromatogram.SetFileName(UnPrefix(savedName));
            return true;
        }

        /// <summary>
        /// Stores an absolute form of the name in the FileName extra but builds Provider from the
        /// name as given. Example: run.cdf with current directory C:\Work gives an extra of
        /// C:\\Work\\run.cdf through CombinePath and a Provider of file:run.cdf. An empty name sets
        /// both to empty.
        /// </summary>
        public static void SetFileName(this Chromatogram chromatogram, string fileName)
        {
            if (chromatogram == null)
                return;

            string fname = fileName;
            if (!string.IsNullOrEmpty(fname) && !Path.IsPathRooted(fname))
                fname = CombinePath(Environment.CurrentDirectory, fileName);

            chromatogram.Extras.SetExtra(FileName, fname);
            chromatogram.Provider = string.IsNullOrEmpty(fileName) ? fileName : (FileProvider + fileName);
        }

        /// <summary>
        /// Strips a single leading file: prefix; other values pass through unchanged.
        /// </summary>
        static string UnPrefix(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return value.StartsWith(FileProvider) ? value.Substring(FileProvider.Length) : value;
        }

        /// <summary>
        /// Prefers the Provider, then the FileName extra. When curFileName is given, only the
        /// stored file name is kept and it is placed in curFileName's directory. Example: Provider
        /// file:D:\Old\a.cdf with curFileName E:\New\b.a3 gives E:\New\a.cdf. Any failure returns
        /// null.
        /// </summary>
        public static string GetFileName(this Chromatogram chromatogram, string curFileName = null)
        {
            try
            {
                if (chromatogram == null)
                    return null;
                var res = UnPrefix(chromatogram.Provider);
                if (!string.IsNullOrEmpty(res))
                    return string.IsNullOrEmpty(curFileName) ? res : Path.Combine(Path.GetDirectoryName(curFileName),
                                                                                  Path.GetFileName(res));

                Extra extra = chromatogram.Extras[FileName];
                if (extra == null)
                    return null;
                var val = extra.Value as string;
                if (string.IsNullOrEmpty(val))
                    return null;
                return string.IsNullOrEmpty(curFileName) ? val : Path.Combine(Path.GetDirectoryName(curFileName),
                                                                              Path.GetFileName(val));
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region Record
        public static void SetStartTime(this Chromatogram chromatogram, DateTime dateTime)
        {
            if (chromatogram == null)
                return;
            chromatogram.Extras.SetExtra(Core.StartTime, dateTime);
        }

        /// <summary>
        /// Unset or non-DateTime values give default(DateTime), which GetOriginalLengthAnalyse
        /// treats as unset.
        /// </summary>
        public static DateTime GetStartTime(this Chromatogram chromatogram)
        {
            try
            {
                if (chromatogram == null)
                    return default(DateTime);
                Extra extra = chromatogram.Extras[Core.StartTime];
                if (extra == null)
                    return default(DateTime);
                return (DateTime) extra.Value;
            }
            catch (Exception)
            {
                return default(DateTime);
            }
        }

        public static void SetEndTime(this Chromatogram chromatogram, DateTime dateTime)
        {
            if (chromatogram == null)
                return;
            chromatogram.Extras.SetExtra(Core.EndTime, dateTime);
        }

        public static DateTime GetEndTime(this Chromatogram chromatogram)
        {
            try
            {
                if (chromatogram == null)
                    return default(DateTime);
                Extra extra = chromatogram.Extras[Core.EndTime];
                if (extra == null)
                    return default(DateTime);
                return (DateTime) extra.Value;
            }
            catch (Exception)
            {
                return default(DateTime);
            }
        }

        /// <summary>
        /// Length of the recorded run in minutes: ticks / 10000 give milliseconds, then / 1000 and
        /// / 60. A 90-minute span gives 90. The result is NaN when the start is unset, or when the
        /// end is not after the start, which also covers an unset end.
        /// </summary>
        public static double GetOriginalLengthAnalyse(this Chromatogram chromatogram)
        {
            var startTime = chromatogram.GetStartTime();
            var endTime = chromatogram.GetEndTime();
            if (startTime == default(DateTime) || startTime == default(DateTime))
                return Double.NaN;
            if (endTime <= startTime)
                return Double.NaN;
            var ts = endTime - startTime;
            return ts.Ticks/10000.0/1000/60; //Minutes;
        }

        /// <summary>
        /// Has no null check, unlike the other setters, so a null chromatogram throws.
        /// </summary>
        public static void SetRecordMsdFileName(this Chromatogram chromatogram, string fileName)
        {
            chromatogram.Extras.SetExtra(RecordMsdFileName, fileName);
        }

        /// <summary>
        /// Removes every entry with this key, not just the first; failures are swallowed.
        /// </summary>
        public static void RemoveRecordMsdFileName(this Chromatogram chromatogram)
        {
            try
            {
                if (chromatogram == null)
                    return;

                foreach (var pair in chromatogram.Extras.Where(a => a.Key == RecordMsdFileName).ToList())
                    chromatogram.Extras.Remove(pair);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Chromatograms
        /// <summary>
        /// Removes all chromatograms with the given purpose, working from a snapshot so removal is
        /// safe during the loop.
        /// </summary>
        public static void Clear(this Chromatograms chromatograms,
                                 ChromatogramPurpose purpose)
        {
            if (chromatograms == null)
                return;

            foreach (Chromatogram chromatogram in chromatograms.Where(a => a.Purpose == purpose).ToList())
                chromatograms.Remove(chromatogram);
        }
        #endregion

        #region Method

        /// <summary>
        /// Instrument holds NUL-separated fields and the mode is the first one. On an exception the
        /// exception text is returned instead of a mode.
        /// </summary>
        public static string GetMode(this Chromatogram chromatogram)
        {
            try
            {
                if (chromatogram == null)
                    return string.Empty;

                if (string.IsNullOrEmpty(chromatogram.Instrument))
                    return string.Empty;

                var strings = chromatogram.Instrument.Split('\0');
                return strings.Length == 0 ? string.Empty : strings[0];
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        /// <summary>
        /// The config is the second NUL-separated field of Instrument, or empty when there is only
        /// one field.
        /// </summary>
        public static string GetConfig(this Chromatogram chromatogram)
        {
            try
            {
                if (chromatogram == null)
                    return string.Empty;

                if (string.IsNullOrEmpty(chromatogram.Instrument))
                    return string.Empty;

                var strings = chromatogram.Instrument.Split('\0');
                return strings.Length <= 1 ? string.Empty : strings[1];
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        #endregion

        #region Strings

        /// <summary>
        /// Lowercases with the current culture and maps null to empty, so comparisons below never
        /// see null.
        /// </summary>
        public static string ToLowerEx(this string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : value.ToLower();
        }

        #endregion

        #region SetChromatograms
        /// <summary>
        /// Replaces the package's secondary list with the given chromatograms in order; a null
        /// argument returns false and leaves the list unchanged.
        /// </summary>
        public static bool SetChromatograms(this ChromatogramPackage package, IEnumerable<Chromatogram> chromatograms)
        {
            if (chromatograms == null)
                return false;
            package.Chromatograms.Clear();
            foreach (var chromatogram in chromatograms)
                package.Chromatograms.Add(chromatogram);
            return true;
        }
        #endregion

        public static string GetId(this ChromatogramPackage package)
        {
            if (package == null)
                return null;
            return package.Chromatogram.GetId();
        }

        public static string GetId(this Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return null;
            return chromatogram.Id;
        }

        /// <summary>
        /// Compares case-insensitively after lowercasing; an empty or null name never matches, not
        /// even another empty one.
        /// </summary>
        public static bool IsSameFileName(this string fileName1, string fileName2)
        {
            if (string.IsNullOrEmpty(fileName1) || string.IsNullOrEmpty(fileName2))
                return false;
            return fileName1.ToLowerEx() == fileName2.ToLowerEx();
        }

        /// <summary>
        /// True when path2 equals path1 or starts with it, ignoring case; empty inputs never match.
        /// </summary>
        public static bool IsSameOrChildPath(this string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
                return false;
            string fname1 = path1.ToLowerEx();
            string fname2 = path2.ToLowerEx();
            return fname1 == fname2 || fname2.StartsWith(fname1);
        }

        #region MSD Channel builder stream
        /// <summary>
        /// Returns a fresh stream over the stored settings bytes, or an empty stream when there are
        /// none. Each call returns a new stream, so callers own and dispose it.
        /// </summary>
        public static MemoryStream GetMSDChannelBuilderStream(this Chromatogram chromatogram)
        {
            var res = new MemoryStream();
            try
            {
                if (chromatogram == null)
                    return res;
                var extra = chromatogram.Extras[MSDSettings];
                if (extra == null)
                    return res;
                var bytes = extra.Value as byte[];
                return bytes == null ? res : new MemoryStream(bytes);
            }
            catch (Exception)
            {
                return res;
            }
        }

        /// <summary>
        /// Stores a copy of the stream's whole buffer; ToArray ignores the current Position. A null
        /// stream is swallowed by the catch.
        /// </summary>
        public static void SetMSDChannelBuilderStream(this Chromatogram chromatogram, MemoryStream value)
        {
            try
            {
                if (chromatogram == null)
                    return;
                chromatogram.Extras.SetExtra(MSDSettings, value.ToArray());
            }
            catch (Exception)
            {
            }
        }
        #endregion
        
        /// <summary>
        /// Decodes a NUL-separated list of entries; a missing, empty or non-string value gives null
        /// rather than an empty list.
        /// </summary>
        public static List<string> GetNeedAddToCache(this Chromatogram chromatogram)
        {
            try
            {
                if (chromatogram == null)
                    return null;
                var extra = chromatogram.Extras[NeedAddToCache];
                if (extra == null)
                    return null;
                var value = extra.Value as string;
                if (string.IsNullOrEmpty(value))
                    return null;
                return value.Split('\0').ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool GetInRecord(this Chromatogram chromatogram)
        {
            try
            {
                if (chromatogram == null)
                    return false;
                var extra = chromatogram.Extras[InRecord];
                if (extra == null)
                    return false;
                // A non-bool value throws here and is turned into false by the catch.
                return (bool)extra.Value;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void SetInRecord(this Chromatogram chromatogram, bool inRecord)
        {
            if (chromatogram == null)
                return;
            chromatogram.Extras.SetExtra(Core.InRecord, inRecord);
        }

        
        public static void SetIsCalcExecuted(this Chromatogram chromatogram, bool value)
        {
            if (chromatogram == null)
                return;
            
            chromatogram.Extras.SetExtra(IsCalcExecuted, value);
        }

        public static void SetLastCalcDateTime(this Chromatogram chromatogram, DateTime dateTime)
        {
            if (chromatogram == null)
                return;
            
            chromatogram.Extras.SetExtra(LastCalcDateTime, dateTime);
        }

        public static void SetIsNeedMsdClear(this Chromatogram chromatogram, bool value)
        {
            if (chromatogram == null)
                return;
            
            chromatogram.Extras.SetExtra(IsNeedMsdClear, value);
        }

        public static bool GetIsNeedMsdClear(this Chromatogram chromatogram)
        {
            try
            {
                if (chromatogram == null)
                    return false;
                var extra = chromatogram.Extras[IsNeedMsdClear];
                if (extra == null)
                    return false;
                // A missing entry or non-bool value gives false.
                return (bool)extra.Value;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Falls back to the channel's current sample start time when no original was recorded, so
        /// an unchanged channel reports its own start.
        /// </summary>
        public static double GetOriginalStartTime(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return 0;
                Extra extra = channel.Extras[OriginalStartTime];
                return extra == null ? channel.Samples.StartTime : (double)extra.Value;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Called with no argument it records the current sample start time as the original.
        /// </summary>
        public static void SetOriginalStartTime(this Channel channel, double value = double.NaN)
        {
            try
            {
                if (channel == null)
                    return;
                channel.Extras.SetExtra(OriginalStartTime, Double.IsNaN(value) ? channel.Samples.StartTime : value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Falls back to the current sample frequency when no original was recorded.
        /// </summary>
        public static double GetOriginalFrequency(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return 0;
                Extra extra = channel.Extras[OriginalFrequency];
                return extra == null ? channel.Samples.Frequency : (double)extra.Value;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Called with no argument it snapshots the current sample frequency as the original.
        /// </summary>
        public static void SetOriginalFrequency(this Channel channel, double value = double.NaN)
        {
            try
            {
                if (channel == null)
                    return;
                channel.Extras.SetExtra(OriginalFrequency, Double.IsNaN(value) ? channel.Samples.Frequency : value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any difference larger than Double.Epsilon counts. Example: original 10 and current 5
        /// gives true, while a channel with no recorded original compares its frequency with itself
        /// and gives false.
        /// </summary>
        public static bool IsFrequencyCorrected(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return false;
                var originalFreq = channel.GetOriginalFrequency();
                var freq = channel.Samples.Frequency;
                return Math.Abs(originalFreq - freq) > Double.Epsilon;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void SetPeakCaption(this Peak peak, string caption)
        {
            try
            {
                if (peak == null)
                    return;
                // Peak captions use the default extras group; any failure, including a peak
                // without Extras, is ignored.
                peak.Extras.SetExtra(PeakCaption, caption);
            }
            catch (Exception)
            {
            }
        }
        
        public static void SetIsVisible(this Channel channel, bool value)
        {
            try
            {
                if (channel == null)
                    return;
                channel.Extras.SetExtra(IsVisible, value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A missing entry reads as hidden, but an unreadable value, for example one that is not a
        /// bool, falls to the catch and reads as visible.
        /// </summary>
        public static bool GetIsVisible(this Channel channel)
        {
            try
            {
                if (channel == null)
                    return false;
                var extra = channel.Extras[IsVisible];
                if (extra == null)
                    return false;
                return (bool)extra.Value;
            }
            catch (Exception)
            {
                return true;
            }
        }
        
    }
}
