/*
 * Saves and loads chromatogram packages as files and converts between plain paths and provider
 * strings, which are the same paths with a "file:" prefix. Save serializes a package into memory
 * and then writes it through SaveToFile, which holds the mutex from CreateFileMutex for the target
 * path and retries on failure. Load takes the same mutex while it reads, so a read never overlaps
 * a write of that path. Each chromatogram also carries a side stream named "properties0" that
 * holds its properties. UnPack extracts an archive into the project's chromatogram, method and
 * config folders, and each entry's extension decides which folder it goes to.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Welnovel.A4MSD.SearchResult;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Manager.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.GLPLibrary;

namespace Welnovel.Analytic31.FileDataAcces
{
    /// <summary>
    /// Static helpers shared by the save, load and unpack paths; they hold no state between calls.
    /// </summary>
    public static class FileDataUtils
    {
        #region consts

        // Информация по Extensions
        // Stream - файл с информацией по хроматографии внутри системного файла
        // Chromatograms - папка хроматограмм с расширением
        // Methods - папка с методами собранных хроматогарамм с расширением
        // Config - папка с конфигурационными файлами проекта с расширением
        // .msr - Результат поиска по масс-спектральной базе данных
        // .chrx - файл хроматограмма
        // .mthx - файл метода
        // .msdx - файл TIC
        // .mchx.. - файл PDA..

        private const string ProviderId = @"file:";

        public const string StreamExtension = ".stream";
        public const string Chromatograms = ".chromatograms";
        public const string Methods = ".methods";
        public const string Config = ".config";
        public const string MSR = ".msr";
        public const string CHRX = ".chrx";
        public const string MTHX = ".mthx";
        public const string MSDX = ".msdx";
        public const string MCHX = ".mchx";

        #endregion

        /// <summary>
        /// Returns the provider string of the written file, or null if any step throws. Without
        /// createNew the target is the stripped name, or the package's own provider path when name
        /// is empty. With createNew, name is the folder and the file name is built from the
        /// package's date, number and suffix. When fakeSave is set and createNew is not, nothing is
        /// written and only the provider string is returned.
        /// </summary>
        public static string Save(ChromatogramPackage chromatogramPackage, string name, DataFormat format, bool createNew = false, bool fakeSave = false)
        {
            string fileName;
            var memoryStream = new MemoryStream();
            try
            {
                // Strips a leading "file:", so "file:C:\p\a.chrx" becomes "C:\p\a.chrx".
                fileName = GetFileNameFromProviderInfo(name);
                if (!createNew)
                {
                    if (String.IsNullOrEmpty(name))
                    {
                        fileName = GetFileNameFromProviderInfo(chromatogramPackage);
                    }
                    else
                    {
                        SetupProviderInfo(chromatogramPackage, fileName);
                    }
                }

                if (createNew || !fakeSave)
                {
                    // записываем данные в память
                    ChromatogramPackageSerializer.Serialize(
                        chromatogramPackage,
                        memoryStream,
                        format == DataFormat.Unknown ? chromatogramPackage.Format : format);

                    if (createNew)
                    {
                        // Makes 10 attempts with a 1 ms mutex wait. The callback assigns the
                        // captured fileName, so after the call fileName and the provider string
                        // hold the name that was actually written.
                        SaveToFile(memoryStream, FileMode.CreateNew, 10, 1, needNewName =>
                                                            {
                                                                if (needNewName)
                                                                {
                                                                    var chromatogram = chromatogramPackage.Chromatogram;
                                                                    // Adding 100 ms moves the tenths digit of the
                                                                    // extended name by one, for example from 3 to 4.
                                                                    // Together with the extended flag, this gives a name
                                                                    // that differs from the existing file.
                                                                    chromatogram.AnalyseDate = chromatogram.AnalyseDate.AddMilliseconds(100);
                                                                    // Сразу пометить хроматограмму, что имя расширеное
                                                                    chromatogram.SetIsExtendedFileName(true);
                                                                }
                                                                fileName = GetChromatogramName(chromatogramPackage, name);
                                                                SetupProviderInfo(chromatogramPackage, fileName);
                                                                return fileName;
                                                            });
                    }
                    else
                    {
                        // An overwrite keeps one name on every attempt and makes 2 attempts with a
                        // 1000 ms mutex wait.
                        SaveToFile(memoryStream, FileMode.Create, 2, 1000, needNewName => fileName);
                    }

                    if (chromatogramPackage.Chromatogram.GetInRecord())
                        File.SetAttributes(fileName, FileAttributes.Hidden);

                    // The properties are written after the data, against the final file name.
                    ChromatogramPackageProperties.Serialize(chromatogramPackage, fileName);
                }

                return ProviderId + fileName;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                memoryStream.Dispose();
            }
        }

        #region MSD SearchResult

        /// <summary>
        /// Returns null when no ".msr" file exists beside the chromatogram. Load errors go to the
        /// log instead of being thrown.
        /// </summary>
        public static MSDSearchResult LoadMSDSearchResult(string name)
        {
            string fileName = GetMSDSearchResultFileName(GetFileNameFromProviderInfo(name));
            if (!File.Exists(fileName))
                return null;
            return MSDSearchResult.LoadFromFile(fileName, ex => StaticLog.Log(ex, false));
        }

        public static void SaveMSDSearchResult(MSDSearchResult msdSearchResult, string name)
        {
            string fileName = GetMSDSearchResultFileName(GetFileNameFromProviderInfo(name));
            MSDSearchResult.SaveToFile(msdSearchResult, fileName);
        }

        #endregion

        #region private static

        /// <summary>
        /// Backs up only paths that ProjectManager recognizes as project files, and only while
        /// ActiveBackup is on. Any failure is logged, so a backup problem never blocks the save.
        /// </summary>
        private static void Backup(string fileName)
        {
            try
            {
                if (!ProjectManager.IsTrueProject(fileName) || !GLPCommon.Settings.ActiveBackup)
                    return;

                new BackupProjectManager(ProjectManager.GetProjectPath(fileName)).Backup(fileName, true);
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        /// <summary>
        /// Writes the whole memory stream to a name supplied by getFileName. The argument false
        /// asks for the initial name and true asks for a replacement. Once countTry attempts have
        /// failed, the last exception is rethrown.
        /// </summary>
        private static void SaveToFile(MemoryStream memoryStream, FileMode fileMode, int countTry, int waitTime, Func<bool, string> getFileName)
        {
            int numberTry = 0;
            Exception saveException = null;

            string fileName = getFileName(false);
            // Only an overwrite backs up the existing file, and it does so before any bytes
            // change.
            if (fileMode != FileMode.CreateNew)
                Backup(fileName);

            while (numberTry < countTry)
            {
                // In create-new mode, an existing file is never overwritten; instead a new name is
                // requested, and this does not use up an attempt.
                if (fileMode == FileMode.CreateNew && File.Exists(fileName))
                {
                    fileName = getFileName(true);
                    continue;
                }

                var fileMutex = fileName.CreateFileMutex(false);
                try
                {
                    if (!fileMutex.WaitOne(waitTime))
                    {
                        // The mutex was not acquired here, so it is not released; an overwrite
                        // reports the file as busy and a new file waits again.
                        if (fileMode == FileMode.Create)
                        {
                            throw new FileBusyException(fileName);
                        }
                        continue;
                    }
                }
                catch (AbandonedMutexException)
                {
                }

                try
                {
                    // Форсированная запись
                    // Сбрасываем атрибуты файла что бы все перезаписать
                    if (File.Exists(fileName))
                    {
                        // Clearing attributes such as Hidden lets the FileStream open a file that
                        // was hidden by an earlier save.
                        File.SetAttributes(fileName, FileAttributes.Normal);
                    }

                    // CreateNew is opened as Create because existence was already checked above,
                    // so the file is created or truncated.
                    using (
                        var outputFile = new FileStream(fileName, fileMode == FileMode.CreateNew ? FileMode.Create : fileMode, FileAccess.ReadWrite,
                                                        FileShare.Read))
                    {
                        memoryStream.Position = 0;
                        memoryStream.CopyTo(outputFile);
                    }
                    return;
                }
                catch (Exception ex)
                {
                    StaticLog.Log(@"Error", @"Ошибка при сохранении {0} {1}/{2}", fileName, numberTry, countTry);
                    StaticLog.Log(ex, false);
                    saveException = ex;
                    // For an overwrite the callback returns the same name. For a new file, the
                    // next attempt gets a fresh name.
                    fileName = getFileName(true);
                    if (fileMode == FileMode.Create) Thread.Sleep(100);

                    numberTry++;
                }
                finally
                {
                    // Releases the mutex after every attempt, whether it succeeded or failed.
                    fileMutex.ReleaseMutex();
                }
            }

            StaticLog.Log(@"Error", @"Не удалось сохранить хроматограмму в проект {0}", fileName);
            if (saveException != null)
                throw saveException;

        }

        /// <summary>
        /// Builds "&lt;date&gt; &lt;number&gt; &lt;suffix&gt;.chrx" under chromatogramPath. The
        /// date uses "yyyy-MM-dd HH-mm-ss", with "-f" tenths added when the extended flag is set.
        /// Number 7 becomes " 0007", and a zero or negative number is omitted. An empty suffix is
        /// also omitted.
        /// </summary>
        private static string GetChromatogramName(ChromatogramPackage package, string chromatogramPath)
        {
            var chromatogram = package.Chromatogram;
            DateTime date = chromatogram.AnalyseDate;
            string suffix = chromatogram.GetSuffix();
            string fileName = ProjectManager.GetValidFileName(suffix);
            var isExtended = chromatogram.GetIsExtendedFileName();

            // If GetValidFileName changed the suffix, the cleaned value is stored back on the
            // chromatogram so that later names match.
            if (fileName != suffix)
                chromatogram.SetSuffix(fileName);

            int number = chromatogram.Number;
            string name = date.ToString(isExtended ? "yyyy-MM-dd HH-mm-ss-f" : "yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture) +
                          (number > 0 ? " " + number.ToString("d4", CultureInfo.InvariantCulture) : null) +
                          (!String.IsNullOrEmpty(fileName) ? " " + fileName : null) + CHRX;
            return Path.Combine(chromatogramPath, name);
        }

        /// <summary>
        /// Keeps ".chrx", ".mthx" and extensionless names unchanged and replaces any other
        /// extension, so "run.msr" becomes "run.chrx".
        /// </summary>
        public static string GetChromatogramFileName(string fileName)
        {
            var ext = Path.GetExtension(fileName);
            if (CHRX.Equals(ext, StringComparison.InvariantCultureIgnoreCase) ||
                MTHX.Equals(ext, StringComparison.InvariantCultureIgnoreCase) || String.IsNullOrEmpty(ext))
                return fileName;

            return Path.ChangeExtension(fileName, CHRX);
        }

        /// <summary>
        /// Throws FileBusyException if the mutex is not acquired within 1000 ms. The provider and
        /// last-access time are set from the file on the full paths.
        /// </summary>
        public static ChromatogramPackage Load(string name, ChromatogramPackageDepth depth = ChromatogramPackageDepth.FullPackage,
            bool noMutexGenerator = false)
        {
            MemoryStream ms = new MemoryStream();

            string fileName = GetChromatogramFileName(GetFileNameFromProviderInfo(name));

            var fileMutex = fileName.CreateFileMutex(noMutexGenerator);
            try
            {
                if (!fileMutex.WaitOne(1000))
                    throw new FileBusyException(fileName);
            }
            catch (AbandonedMutexException)
            {
            }

            // Reading only the main chromatogram takes the properties side stream and not the file
            // data; the result holds just the fields copied in ToChromatogramPackage.
            if (depth == ChromatogramPackageDepth.MainChromatogram)
            {
                try
                {
                    return ToChromatogramPackage(ChromatogramPackageSerializer.Properties(fileName));
                }
                finally { fileMutex.ReleaseMutex(); }
            }

            // In FastSave mode the package is deserialized straight from the file while the mutex
            // is held, and the requested depth is ignored.
            if(ChromatogramPackageSerializer.FastSave)
            {
                try
                {
                    var pack = ChromatogramPackageSerializer.Deserialize(fileName, ChromatogramPackageDepth.FullPackage);
                    pack.Chromatogram.SetLastAccesTime(File.GetLastWriteTimeUtc(fileName));
                    SetupProviderInfo(pack, fileName);
                    return pack;
                }
                finally
                {
                    fileMutex.ReleaseMutex();
                }
            }

            try
            {
                // Otherwise the file is copied into memory under the mutex. The mutex is released
                // before deserializing, so the lock covers only the copy.
                using (var inputFile = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    inputFile.CopyTo(ms);
                }
            }
            finally { fileMutex.ReleaseMutex(); }

            ms.Position = 0;
            var result = ChromatogramPackageSerializer.Deserialize(ms, depth);

            result.Chromatogram.SetLastAccesTime(File.GetLastWriteTimeUtc(fileName));
            SetupProviderInfo(result, fileName);

            return result;
        }

        /// <summary>
        /// Fills a new package with the header fields from the properties. All other data keeps the
        /// defaults of a new ChromatogramPackage.
        /// </summary>
        public static ChromatogramPackage ToChromatogramPackage(ChromatogramPackageProperties prop)
        {
            var result = new ChromatogramPackage();
            var chromatogram = result.Chromatogram;

            chromatogram.AnalyseDate = prop.AnalyseDate;
            chromatogram.IsMethod = prop.IsMethod;
            chromatogram.Purpose = prop.Purpose;
            chromatogram.Number = prop.Number;
            chromatogram.Revision = prop.Revision;
            chromatogram.Name = prop.Name;
            chromatogram.Comment = prop.Comment;
            chromatogram.Sample.Name = prop.Sample;
            chromatogram.Sample.SamplingPlace = prop.SamplingPlace;
            chromatogram.Sample.SamplingDate = prop.SamplingDate;
            chromatogram.Sample.Volume = prop.Volume;
            chromatogram.User = prop.User;
            chromatogram.Parent = prop.Parent;
            chromatogram.IsReject = prop.IsReject;

            return result;
        }

        /// <summary>
        /// Adds the "file:" prefix only when it is missing, so calling this twice gives the same
        /// result. Null and empty input are returned unchanged.
        /// </summary>
        public static String GetProviderString(string fileName)
        {
            if (String.IsNullOrEmpty(fileName)) return fileName;
            if (fileName.StartsWith(ProviderId)) return fileName;

            return ProviderId + fileName;
        }

        /// <summary>
        /// Does nothing without a package or chromatogram. Otherwise it sets the provider string
        /// and the plain path.
        /// </summary>
        private static void SetupProviderInfo(ChromatogramPackage package, string fileName)
        {
            if (package == null) return;
            var chromatogram = package.Chromatogram;
            if (chromatogram == null) return;

            chromatogram.SetProviderSilent(GetProviderString(fileName));
            chromatogram.SetFileName(fileName);
        }

        public static string GetFileNameFromProviderInfo(ChromatogramPackage package)
        {
            if (package == null) return null;
            var chromatogram = package.Chromatogram;
            if (chromatogram == null) return null;

            return GetFileNameFromProviderInfo(chromatogram.Provider);
        }

        /// <summary>
        /// "file:C:\p\a.chrx" gives "a". Empty input gives null.
        /// </summary>
        public static string GetShortNameFromProviderInfo(string providerString)
        {
            var fileName = GetFileNameFromProviderInfo(providerString);
            if (String.IsNullOrEmpty(fileName))
                return null;
            return Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// Returns null for empty input. A string without the case-sensitive "file:" prefix is
        /// returned as it is.
        /// </summary>
        public static string GetFileNameFromProviderInfo(string providerString)
        {
            if (String.IsNullOrEmpty(providerString)) return null;
            if (!providerString.StartsWith(ProviderId)) return providerString;

            return providerString.Substring(ProviderId.Length);
        }

        /// <summary>
        /// Returns null if the file is missing or cannot be read. The returned MemoryStream is
        /// positioned at its end after CopyTo, so the caller must rewind it before reading.
        /// </summary>
        public static Stream LoadData(string fileName)
        {
            try
            {
                if (!File.Exists(fileName))
                    return null;
                var res = new MemoryStream();
                using (var inputFile = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    inputFile.CopyTo(res);
                }
                return res;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The stream must be seekable, because it is rewound before copying. Errors are logged and
        /// not thrown.
        /// </summary>
        public static void SaveData(Stream stream, string fileName)
        {
            stream.Position = 0;
            try
            {
                // Create truncates an existing file, so no old bytes remain at the end.
                using (var outputFile = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    stream.CopyTo(outputFile);
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        #endregion

        #region Extensions

        public static string GetConfigDirectory(string providerString)
        {
            return ProjectManager.GetConfigDirectory(GetFileNameFromProviderInfo(providerString));
        }

        /// <summary>
        /// "C:\p\proj" gives "C:\p\proj\.chromatograms".
        /// </summary>
        public static string GetChromatogramsDirectory(string providerString)
        {
            return Path.Combine(GetFileNameFromProviderInfo(providerString), Chromatograms);
        }

        public static string GetMethodsDirectory(string providerString)
        {
            return Path.Combine(GetFileNameFromProviderInfo(providerString), Methods);
        }

        /// <summary>
        /// Returns the name of the containing folder, so "C:\p\proj\a.chrx" gives "proj". Returns
        /// null if the path functions throw.
        /// </summary>
        public static string GetProjectSubFolder(string providerString)
        {
            try
            {
                return Path.GetFileName(Path.GetDirectoryName(GetFileNameFromProviderInfo(providerString)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Swaps a trailing ".methods" folder for ".chromatograms". "C:\proj\.methods\" finds index
        /// 8, trims to length 16, and since 8 + 8 = 16 it returns "C:\proj\.chromatograms". Any
        /// other path is returned without its trailing backslash.
        /// </summary>
        public static string CorrectToCromatogramsPath(string path)
        {
            if (String.IsNullOrEmpty(path)) return path;
            int index = path.IndexOf(Methods, StringComparison.InvariantCultureIgnoreCase);
            path = path.TrimEnd('\\');
            if (index <= 0) return path;
            if (index + Methods.Length != path.Length) return path;
            return Path.Combine(path.Substring(0, index), Chromatograms);
        }

        /// <summary>
        /// Yields ten extensions: ".mchx" and ".mchx1" to ".mchx9".
        /// </summary>
        public static IEnumerable<string> GetAllChannel3DExtension()
        {
            yield return MCHX;
            for (int i = 1; i < 10; i++)
            {
                yield return MCHX + i;
            }
        }

        /// <summary>
        /// 0 gives ".mchx" and 3 gives ".mchx3", matching the list above.
        /// </summary>
        public static string GetPDAExtension(int i)
        {
            if (i == 0) return MCHX;
            return MCHX + i;
        }

        public static string GetMSDSearchResultFileName(String chromatogramFileName)
        {
            return Path.ChangeExtension(chromatogramFileName, MSR);
        }

        public static bool IsFileProviderString(string providerString)
        {
            if (String.IsNullOrEmpty(providerString)) return false;
            return providerString.StartsWith(ProviderId, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsMethod(string name)
        {
            if (String.IsNullOrEmpty(name))
                return false;
            return name.ToLower().EndsWith(MTHX, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Cancel is checked before each entry, so stopping early leaves the entries already
        /// extracted on disk. Progress is a percentage: with 4 entries it reports 25, 50, 75 and
        /// 100.
        /// </summary>
        public static void UnPack(string projectId, string fileName, Func<bool> cancel, Action<double, string> progress, Action<Exception, string> exception)
        {
            cancel = cancel ?? (() => false);
            progress = progress ?? ((a, b) => { });

            string chromatogram = GetChromatogramsDirectory(projectId);
            string method = GetMethodsDirectory(projectId);
            string settings = GetConfigDirectory(projectId);

            using (var z = Package.Open(fileName))
            {
                var allJobs = (from sn in z.GetStreamNames() orderby sn select sn).ToArray();
                var length = allJobs.Count();
                double counter = 0;
                foreach (var item in allJobs)
                {
                    if (cancel())
                        return;
                    counter++;

                    var prg = 100 * counter / length;
                    var anExt = Path.GetExtension(item);
                    // Entries without an extension are skipped, but they still count toward
                    // progress.
                    if (String.IsNullOrEmpty(anExt)) continue;

                    Stream stream = z.GetStream(item);

                    string outFileName;
                    if (anExt.EndsWith(MTHX))
                    {
                        outFileName = Path.Combine(method, item);
                        progress(prg, outFileName);
                        AppendToFolder(method, stream, outFileName, exception);
                    }
                    else if (anExt.EndsWith(Chromatograms))
                    {
                        // "run.chrx.chromatograms" is written as "run.chrx" in the chromatograms
                        // folder. "run.chrx.stream.chromatograms" becomes "run.chrx.stream", which
                        // AppendToFolder stores as the side stream of run.chrx.
                        outFileName = Path.Combine(chromatogram, CutString(item, Chromatograms));
                        progress(prg, outFileName);
                        AppendToFolder(chromatogram, stream, outFileName, exception);
                    }
                    else if (anExt.EndsWith(Methods))
                    {
                        outFileName = Path.Combine(method, CutString(item, Methods));
                        progress(prg, outFileName);
                        AppendToFolder(method, stream, outFileName, exception);
                    }
                    else if (anExt.EndsWith(Config))
                    {
                        outFileName = Path.Combine(settings, CutString(item, Config));
                        // Config entries that Filter matches are not extracted.
                        if (!Filter(outFileName))
                        {
                            progress(prg, outFileName);
                            AppendToFolder(settings, stream, outFileName, exception);

                            // Если файл настроек перенести в Settings, что бы он был виден сразу
                            var fName = Path.GetFileName(outFileName);
                            if (!String.IsNullOrEmpty(fName) && fName.Equals("settings.xml", StringComparison.InvariantCultureIgnoreCase))
                            {
                                using (var cc = Utils.CreateGlobalCommunication())
                                {
                                    // The message carries the path of the extracted settings file.
                                    cc.Send("ProjectSettingsFileName", outFileName);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other extension goes into the chromatograms folder under its archive
                        // name, without a progress report.
                        outFileName = Path.Combine(chromatogram, item);
                        AppendToFolder(chromatogram, stream, outFileName, exception);
                    }
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies a file into folder under its own name, then copies its "properties0" side stream
        /// if it has one. Any error goes to the callback with the source path; with no callback the
        /// error is dropped.
        /// </summary>
        public static void AppendToFolder(string folder, string fileName, Action<Exception, string> exception)
        {
            try
            {
                string outFileName = Path.Combine(folder, Path.GetFileName(fileName));
                // Тут нельзя перекинуть фаил - он занят просматривателем
                using (var inputFile = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    AppendToFolder(folder, inputFile, outFileName, exception);
                }

                var sourceStream = GetCromatogramNTFSStream(fileName, true);
                if (sourceStream != null)
                {
                    var outStream = GetCromatogramNTFSStream(outFileName, false);
                    if (outStream != null)
                    {
                        sourceStream.CopyTo(outStream);
                        outStream.Dispose();
                    }
                    sourceStream.Dispose();
                }
            }
            catch (Exception ex)
            {

                if (exception != null)
                {
                    exception(ex, fileName);
                }
            }
        }

        /// <summary>
        /// Writes stream to outFileName. Errors go to the callback with the target path.
        /// </summary>
        public static void AppendToFolder(string folder, Stream stream, string outFileName, Action<Exception, string> exception)
        {
            try
            {
                // Rejects targets outside folder. "C:\proj\.methods\..\x" resolves to "C:\proj\x",
                // so an IOException is reported instead of writing there.
                if (!IsInsideFolder(folder, outFileName))
                    throw new IOException(outFileName);

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // Если файл распакован из Stream - записать его как NTFS-поток
                if (outFileName.EndsWith(StreamExtension))
                {
                    var outStream = GetCromatogramNTFSStream(CutString(outFileName, StreamExtension), false);
                    if (outStream != null)
                    {
                        stream.CopyTo(outStream);
                        outStream.Dispose();
                    }
                    return;
                }

                // Files with the ".chrx" or ".mthx" extension are reported to ProjectJournal:
                // first as removed when an old copy is deleted, then as created.
                bool isChromatogram = outFileName.IsChromatogram();
                if (File.Exists(outFileName))
                {
                    File.Delete(outFileName);
                    if (isChromatogram)
                        ProjectJournal.ChromatogramRemoved(outFileName, null);
                }

                using (var outputFile = new FileStream(outFileName, FileMode.Create, FileAccess.Write,
                                                       FileShare.Read))
                {
                    stream.CopyTo(outputFile);
                    if (isChromatogram)
                        ProjectJournal.ChromatogramCreated(outFileName, null);
                }
            }
            catch (Exception ex)
            {
                if (exception != null)
                {
                    exception(ex, outFileName);
                }
            }
        }

        /// <summary>
        /// Работает только на NTFS
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="read"></param>
        /// <returns></returns>
        public static Stream GetCromatogramNTFSStream(string fileName, bool read)
        {
            // Appending ":properties0" addresses an alternate data stream of the file. Reading
            // opens an existing stream, and writing creates or truncates it. Returns null when no
            // stream is obtained, and the caller disposes the result.
            FileStream inStream;
            Ntfs.TryCreateFileStream(fileName + ":properties0",
                                     read ? FileMode.Open : FileMode.Create,
                                     read ? FileAccess.Read : FileAccess.Write,
                                     read ? FileShare.ReadWrite : FileShare.Read,
                                     out inStream);
            if (inStream == null)
                return null;
            inStream.Position = 0;
            return inStream;
        }

        /// <summary>
        /// Method files (".mthx") count as chromatograms here too. The comparison ignores case.
        /// </summary>
        public static bool IsChromatogram(this string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                return false;

            var ext = Path.GetExtension(fileName);
            if (String.IsNullOrEmpty(ext))
                return false;

            return CHRX.Equals(ext, StringComparison.InvariantCultureIgnoreCase) ||
                   MTHX.Equals(ext, StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // The separator added to the root stops a sibling such as "C:\proj\.methods2" from
            // matching "C:\proj\.methods".
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Drops as many trailing characters as endValue has, without checking that they match.
        /// Callers check with EndsWith first. A value shorter than endValue throws.
        /// </summary>
        public static string CutString(string value, string endValue)
        {
            return value.Substring(0, value.Length - endValue.Length);
        }

        /// <summary>
        /// True for names ending in "Cache.xml" or starting with "record.ini", ignoring case.
        /// </summary>
        public static bool Filter(string fName)
        {
            return fName.EndsWith(@"Cache.xml", StringComparison.InvariantCultureIgnoreCase) ||
                   fName.StartsWith(@"record.ini", StringComparison.InvariantCultureIgnoreCase);
        }
        #endregion
    }

    /// <summary>
    /// Thrown when a file's mutex is not acquired in time. Its message is the file path.
    /// </summary>
    [Serializable]
    public class FileBusyException : Exception
    {
        public FileBusyException() { }
        public FileBusyException(string message) : base(message) { }
        public FileBusyException(string message, Exception inner) : base(message, inner) { }
        protected FileBusyException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
