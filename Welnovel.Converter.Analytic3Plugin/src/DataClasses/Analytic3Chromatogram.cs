/*
 * Represents one chromatogram file in a project for the converter. Loading turns a file path into
 * a lazily deserialized package, and the package's other chromatograms become child calibration
 * and calculation objects. Saving runs through the ToNativeSaved handler, which writes the native
 * chromatogram and its children into a new, uniquely named package file under the project path.
 * Passport data comes from the file's stored properties or, without a path, from the in-memory
 * passport. UpdateSource writes passport edits back into the cached package. CloseSource drops
 * that package and the dictionaries, so the next access re-reads the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Logger;
using Welnovel.Converter.Analytic3Plugin.Properties;
using Model = Welnovel.Chromatogram.Model;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    /// <summary>
    /// The main chromatogram owns the calibration and calculation lists. Child objects have
    /// IsNotMain set or are built from already-loaded native chromatograms, so nesting stops at one
    /// level.
    /// </summary>
    public class Analytic3Chromatogram : ChromatogramBase
    {
        /// <summary>
        /// Cached package. It stays null until ChromatogramPackage is first read with a non-null
        /// Path, and CloseSource sets it back to null.
        /// </summary>
        ChromatogramPackage _chromatogramPackage;
        LoadingDictionaries _loadingDictionaries;
        SavingDictionaries _savingDictionaries;
        Analytic3Extras _extras;

        /// <summary>
        /// Holds the display strings of ChromatogramPurpose in the order Enum.GetValues returns
        /// them. GetPassportData indexes this list by the purpose's integer value, which only
        /// matches while the enum values run from zero without gaps.
        /// </summary>
        static readonly List<string> _availablePurposes;
        /// <summary>
        /// Holds the culture of whichever thread first touches the type. GetPassportData forces it
        /// onto the calling thread, so passport text is formatted the same way on background
        /// threads.
        /// </summary>
        static CultureInfo _culture;
        Bitmap _preview;

        /// <summary>
        /// Конструктор
        /// </summary>
        public Analytic3Chromatogram()
        {
            // Writing the package file is attached to the end of the native conversion, so every
            // ToNative of this object also persists it to disk.
            ToNativeSaved += Saved;
            
        }

        static Analytic3Chromatogram()
        {
            // The type converter supplies the purpose text, so any display conversion declared on
            // the enum is used here instead of the raw member name.
            var converter = TypeDescriptor.GetConverter(typeof(ChromatogramPurpose));
            _availablePurposes = Enum.GetValues(typeof(ChromatogramPurpose))
                                     .OfType<ChromatogramPurpose>()
                                     .Select(purpose => converter.ConvertToString(purpose)).ToList();
            _culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        }

        /// <summary>
        /// Builds a file name from the timestamp and, while that file already exists, moves on one
        /// second at a time. For example, if the names for seconds 10 and 11 are taken, the name
        /// for second 12 is returned. The loop ends only when a free name is found.
        /// </summary>
        static string NewFileName(DateTime date, string path, string extension)
        {
            while (true)
            {
                var newFileName = System.IO.Path.Combine(path, date.ToString("yyyy-MM-dd HH-mm-ss")) + extension;
                if (!File.Exists(newFileName))
                {
                    return newFileName;
                }
                date = date.AddSeconds(1);
            }
        }

        void Saved(object target, object savingResult)
        {
            try
            {
                // Only a ProjectDataPack target carries the project path. Any other target returns
                // here, before the ToLigthMode call at the end.
                var dataPack = target as ProjectDataPack;
                if (dataPack == null)
                {
                    return;
                }
                var package = new ChromatogramPackage();
                // The target path is computed before anything is written, and Path is switched
                // only after serialization succeeds. A failed save therefore leaves the object
                // pointing at its previous file.
                var path = GetChromatogramPath(this, dataPack.ProjectPath);
                SaveAuxiliaryChromatograms(package, dataPack.ProjectPath);
                package.Chromatogram = savingResult as Model.Chromatogram;
                // Serialization runs inside the scope returned by TryImpersonate, which is
                // disposed as soon as the single Serialize call completes.
                using (SecureUser.TryImpersonate())
                    ChromatogramPackageSerializer.Serialize(package, path);
                Path = path;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{12C03F59-B9B6-455A-8823-28288F4FFBF2}");
            }
            // Runs after a successful save and after a logged exception alike.
            ToLigthMode();
        }

        /// <summary>
        /// Methods are named from the calibration group and ordinary chromatograms from the
        /// passport date and number. The result is passed through ToUniqueFileName. The casts throw
        /// InvalidCastException if Passport.Specific holds another type.
        /// </summary>
        static string GetChromatogramPath(ChromatogramBase chromatogram, string projectPath)
        {
            return
                (((Analytic3PassportSpecific)chromatogram.Passport.Specific).IsMethod
                     ? Project.GetNewMethodFullName(projectPath,
                                                    ((Analytic3PassportSpecific)chromatogram.Passport.Specific)
                                                        .CalGroup)
                     : Project.GetNewChromatogramFullName(projectPath, chromatogram.Passport.Date,
                                                          chromatogram.Passport.Number)).ToUniqueFileName();
        }

        /// <summary>
        /// Clearing first keeps repeated saves from stacking duplicate entries. Only the main
        /// chromatogram writes children, so for a child the package leaves with an empty list.
        /// </summary>
        public void SaveAuxiliaryChromatograms(ChromatogramPackage chromatogramPackage, string projectPath)
        {
            chromatogramPackage.Chromatograms.Clear();
            if (!IsNotMain)
            {
                foreach (var chromatogram in CalibrationChromatograms)
                {
                    // Children whose ToNative result is not a Model.Chromatogram are skipped. Each
                    // stored child records its own future file path in Provider as "file:"
                    // followed by the path.
                    var nativeChromatogram = chromatogram.ToNative() as Model.Chromatogram;
                    if (nativeChromatogram != null)
                    {
                        nativeChromatogram.Provider = string.Format("file:{0}",
                                                                    GetChromatogramPath(chromatogram,
                                                                                        projectPath));
                        chromatogramPackage.Chromatograms.Add(nativeChromatogram);
                    }
                }
                foreach (var chromatogram in CalculationChromatograms)
                {
                    var nativeChromatogram = chromatogram.ToNative() as Model.Chromatogram;
                    if (nativeChromatogram != null)
                    {
                        nativeChromatogram.Provider = string.Format("file:{0}",
                                                                    GetChromatogramPath(chromatogram,
                                                                                        projectPath));
                        chromatogramPackage.Chromatograms.Add(nativeChromatogram);
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes the file on first use and caches the result. There are at most five
        /// attempts: i is tested at 0 through 4, giving five tries. Each failure is logged and
        /// followed by a 100 ms pause. The property returns null when Path is null or every attempt
        /// fails, and null results are not cached, so a later read tries again.
        /// </summary>
        internal ChromatogramPackage ChromatogramPackage
        {
            get
            {
                if (_chromatogramPackage != null)
                {
                    return _chromatogramPackage;
                }
                if (Path == null)
                {
                    return null;
                }
                var i = 0;
                while (_chromatogramPackage == null && i++ < 5)
                {
                    try
                    {
                        // A simple chromatogram reads the package only down to the main
                        // chromatogram, which skips loading its children.
                        _chromatogramPackage = IsSimple
                                                   ? ChromatogramPackageSerializer.Deserialize(Path, ChromatogramPackageDepth.MainChromatogram)
                                                   : ChromatogramPackageSerializer.Deserialize(Path);
                    }
                    catch (Exception ex)
                    {
                        EventsLogger.Error(this, ex, "{F3AA9EBA-601E-4644-9B0D-1A191FE1A5B3}");
                        System.Threading.Thread.Sleep(100);
                    }
                }
                return _chromatogramPackage;
            }
        }

        /// <summary>
        /// Сохранить свойства из редактора хроматограмм в родной(собственный) формат.
        /// </summary>
        /// <param name="target">Контекст конвертации. Родитель для target</param>
        /// <param name="parentResult">Результат конвертирования родителя</param>
        /// <returns>Результат конвертации в родной формат</returns>
        protected override object SelfToNative(object target, object parentResult)
        {
            // Reuses the object produced by the base conversion and falls back to a fresh
            // chromatogram when there is none.
            return parentResult ?? new Model.Chromatogram();
        }

        /// <summary>
        /// Загрузить свойства из родного формата в формат редактора.
        /// </summary>
        /// <param name="source">Загружаемой элемент</param>
        /// <param name="parentResult">Элемент уже загруженный родителем</param>
        /// <returns></returns>
        protected override object SelfFromNative(object source, object parentResult)
        {
            // The source is either a file path for a top-level load or an already-loaded
            // Model.Chromatogram, as the Fill methods pass. Any other source type yields null.
            var path = source as string;
            if (path != null)
            {
                Source = source;
                ParentResult = parentResult;
                Path = path;
                // Both fill methods read ChromatogramPackage, so this is where the file is first
                // deserialized for non-simple chromatograms.
                if (!IsSimple)
                {
                    FillCalibrationChromatograms();
                    FillCalculationChromatograms();
                }
                if (ChromatogramPackage != null)
                {
                    return ChromatogramPackage.Chromatogram;
                }
                // When the package cannot be read, an empty chromatogram is returned rather than
                // null.
                return new Model.Chromatogram();
            }
            return source as Model.Chromatogram;
        }

        private void FillCalibrationChromatograms()
        {
            if (ChromatogramPackage == null)
            {
                return;
            }
            // Each calibration entry is wrapped in a new object. The native chromatogram is passed
            // as both source and parent result, so SelfFromNative takes the non-path branch.
            foreach (var ch in ChromatogramPackage.GetChromatograms(ChromatogramPurpose.Calibration, false))
            {
                var chromatogram = new Analytic3Chromatogram();
                chromatogram.FromNativeWithDelay(ch, ch);
                CalibrationChromatograms.Add(chromatogram);
            }
        }
        private void FillCalculationChromatograms()
        {
            if (ChromatogramPackage == null)
            {
                return;
            }
            // Everything that is neither calibration nor the main chromatogram counts as a
            // calculation chromatogram. The main chromatogram is excluded by reference comparison.
            foreach (var ch in ChromatogramPackage.AllChromatograms.Where(ch => ch.Purpose != ChromatogramPurpose.Calibration && ch != ChromatogramPackage.Chromatogram))
            {
                var chromatogram = new Analytic3Chromatogram();
                chromatogram.FromNativeWithDelay(ch, ch);
                CalculationChromatograms.Add(chromatogram);
            }
        }

        /// <summary>
        /// Идентификатор плагина конвертации.
        /// </summary>
        public override string PluginId
        {
            get { return "Analytic30"; }
        }

        /// <summary>
        /// Does nothing unless a package was loaded. Reading the dictionary properties creates them
        /// if needed, and clearing them plus dropping the package forces the next access to re-read
        /// the file.
        /// </summary>
        protected override void CloseSource(object source, object parentResult)
        {
            if (_chromatogramPackage != null)
            {
                try
                {
                    LoadingDictionaries.Channels.Clear();
                    LoadingDictionaries.Components.Clear();
                    SavingDictionaries.Channels.Clear();
                    SavingDictionaries.Components.Clear();
                    _chromatogramPackage = null;
                }
                catch (Exception ex)
                {
                    EventsLogger.Current.ErrorMessage(this, ex, "{41A4A674-5EA8-4E1B-8C6D-58E0A45B1AA5}", false);
                }
            }
        }

        protected override string GetFormatId()
        {
            return "Analytic30";
        }

        protected override string GetVersion()
        {
            return "1";
        }

        protected override PassportBase GetPassportInstance()
        {
            // Each section object is created specific to this plugin and handed to LoadChild,
            // which supplies the matching base-typed part of the chromatogram.
            return LoadChild(new Analytic3Passport());
        }

        protected override InstrumentBase GetInstrumentInstance()
        {
            return LoadChild(new Analytic3Instrument());
        }

        protected override ProcessingBase GetProcessingInstance()
        {
            return LoadChild(new Analytic3Processing());
        }

        protected override ComponentsBase GetComponentsInstance()
        {
            return LoadChild(new Analytic3Components());
        }

        protected override ChannelsBase GetChannelsInstance()
        {
            return LoadChild(new Analytic3Channels());
        }

        protected override EventsBase GetEventsInstance()
        {
            return LoadChild(new Analytic3Events());
        }

        /// <summary>
        /// Loads the preview image once and caches it. The file is copied fully into a MemoryStream
        /// so the Bitmap, which keeps its stream for its whole lifetime, does not keep the file
        /// locked once the using block closes it. FileShare.ReadWrite allows reading while another
        /// process writes the file. Failures return null without caching, so the next read retries.
        /// </summary>
        public override Bitmap Preview
        {
            get
            {
                if (_preview != null)
                {
                    return _preview;
                }
                var imageFileName = ProjectManager.GetPreviewFileName(Path);
                if (string.IsNullOrEmpty(imageFileName))
                {
                    return null;
                }
                if (!File.Exists(imageFileName))
                {
                    return null;
                }
                try
                {
                    using (var fs = new FileStream(imageFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        var ms = new MemoryStream();
                        // The file length is used as the copy buffer size. An empty file gives a
                        // size of zero, which CopyTo rejects with an exception, so it ends in the
                        // catch and returns null.
                        fs.CopyTo(ms, (int)fs.Length);
                        ms.Position = 0;
                        _preview = new Bitmap(ms);
                        return _preview;
                    }
                }
                catch
                {
                    // return null
                }
                return null;
            }
            protected set { _preview = value; }
        }

        [WritableClass]
        public Analytic3Extras Extras 
        {
            // Created on first access and kept for the object's lifetime.
            get { return _extras ?? (_extras = new Analytic3Extras()); }
        }

        public LoadingDictionaries LoadingDictionaries
        {
            get { return _loadingDictionaries ?? (_loadingDictionaries = new LoadingDictionaries()); }
        }

        public SavingDictionaries SavingDictionaries
        {
            get { return _savingDictionaries ?? (_savingDictionaries = new SavingDictionaries()); }
        }

        /// <summary>
        /// Загружает данные из XML-элемента, содержащегося в проекте.
        /// </summary>
        /// <param name="element">XML-элемент с данными.</param>
        public override void FromXml(XElement element)
        {
            // The base class reads its own data first. Child objects have IsNotMain set before
            // FromXml runs, so they return here and never read nested lists.
            base.FromXml(element);

            if (IsNotMain)
            {
                return;
            }

            // Only the first element with each name is used, and calculation children are read
            // before calibration children. Each direct child element of the group becomes one
            // chromatogram.
            var calculationsChromatogramsCompound = element.Elements().Where(
                el => el.Name == "CalculationChromatograms").FirstOrDefault();
            var calibrationsChromatogramsCompound = element.Elements().Where(
                el => el.Name == "CalibrationChromatograms").FirstOrDefault();
            
            if (calculationsChromatogramsCompound != null)
            {
                // Read complement chromatograms
                var chromatogramsCompound = from el in calculationsChromatogramsCompound.Elements()
                                            select el;
                foreach (var chromatogramNode in chromatogramsCompound)
                {
                    var chromatogram = new Analytic3Chromatogram() { IsNotMain = true };
                    chromatogram.FromXml(chromatogramNode);
                    CalculationChromatograms.Add(chromatogram);
                }
            }
            if (calibrationsChromatogramsCompound != null)
            {
                // Read complement chromatograms
                var chromatogramsCompound = from el in calibrationsChromatogramsCompound.Elements()
                                            select el;
                foreach (var chromatogramNode in chromatogramsCompound)
                {
                    var chromatogram = new Analytic3Chromatogram() { IsNotMain = true };
                    chromatogram.FromXml(chromatogramNode);
                    CalibrationChromatograms.Add(chromatogram);
                }
            }
        }

        /// <summary>
        /// Обновляет данные в конфигурации БД.
        /// </summary>
        public override void UpdateSource()
        {
            // Writes passport edits into the cached package, serializes it under impersonation,
            // mirrors the passport into the list-facing properties and then calls the base method.
            // Nothing runs if the package cannot be loaded.
            try
            {
                if (ChromatogramPackage == null)
                {
                    return;
                }

                // Passport.ToNative is given the package's main chromatogram as its parent result,
                // so it fills that existing object instead of creating a new one.
                Passport.ToNative(null, ChromatogramPackage.Chromatogram);

                using (SecureUser.TryImpersonate())
                    ChromatogramPackageSerializer.Serialize(ChromatogramPackage, Path);

                Sample = Passport.Sample;
                // Purpose is stored as the converter's display text, while Number is formatted
                // with the invariant culture so it does not depend on the thread's culture.
                Purpose = TypeDescriptor.GetConverter(typeof(ChromatogramPurpose)).ConvertToString(
                    (ChromatogramPurpose)Passport.Purpose);
                Analyst = Passport.Analyst;
                    Date = Passport.Date;
                Number = new ChromatogramNumber { Value = Passport.Number.ToString(CultureInfo.InvariantCulture)};
                base.UpdateSource();
            }
            catch (Exception ex)
            {
                // After a failure, a background work item posts the purpose under a key made of
                // "Command_SetPurpose", a newline and the path. It then polls up to 30 times at
                // 100 ms, about 3 seconds in all, until the value is emptied, and finally clears
                // the key.
                ThreadHelper.QueueUserWorkItem(
                    () =>
                    {
                        try
                        {
                            using (var collection = new GlobalCollection("Analytic3", System.Threading.ThreadPriority.Lowest, 4096, 10))
                            {
                                var key = "Command_SetPurpose\n" + Path;
                                collection[key] = string.Format(@"{0}", Passport.Purpose);
                                for (var i = 0; i < 30; i++)
                                {
                                    if (string.IsNullOrEmpty(collection[key]))
                                        break;
                                    System.Threading.Thread.Sleep(100);
                                }
                                collection[key] = null;
                            }
                        }
                        catch (Exception exception)
                        {
                            EventsLogger.Error(this, exception, "{E6E81122-C284-444E-A19A-35B09BDFA308}");
                        }
                    });
                // Logging happens right away on the calling thread, without waiting for the queued
                // work item.
                EventsLogger.Error(this, ex, "{6A770F49-3F1A-4B69-9CC2-4F9CBBA13370}");
            }
        }

        /// <summary>
        /// Типы анализов хроматограмм
        /// </summary>
        /// <remarks>В строках содержатся номера в соответсвующем порядке</remarks>
        public override List<string> AvailablePurposes
        {
            get { return _availablePurposes; }
        }

        protected override Passport GetPassportData()
        {
            // Both the formatting culture and the UI culture are reset to the captured culture
            // before any text is produced.
            System.Threading.Thread.CurrentThread.CurrentCulture = _culture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = _culture;

            // Reset on every call and set only when the file turns out to be hidden, so the flag
            // always reflects the latest read.
            IsRecording = false;
            var passport = new Passport();
            if (!string.IsNullOrEmpty(Path))
            {
                try
                {
                    // Reads only the stored properties, not the whole package, so building
                    // passport data for a list avoids a full deserialization.
                    var properties = ChromatogramPackageSerializer.Properties(Path);
                    if (properties != null)
                    {
                        passport.Name = properties.Name;
                        passport.Number = new ChromatogramNumber
                                              {
                                                  Value = properties.Number.ToString(CultureInfo.InvariantCulture)
                                              };
                        passport.Date = properties.AnalyseDate;
                        passport.Analyst = properties.User;
                        passport.Sample = properties.Sample;
                        passport.Volume = properties.Volume;
                        passport.Parent = properties.Parent;
                        // Maps the stored purpose to its display text by integer index. A value
                        // outside the list throws, and the catch below turns that into an error
                        // passport.
                        passport.Purpose = AvailablePurposes[(int)properties.Purpose];
                        passport.SamplingPlace = properties.SamplingPlace;
                        passport.IsReject = properties.IsReject;
                        passport.Comments = properties.Comment;
                        passport.CalcType = new CalcType { Id = properties.CalcTypeId};
                    }
                    // A hidden file is shown as a recording. Its text fields are replaced with the
                    // Recording resource, and parent and comments are cleared, even when
                    // properties were read successfully.
                    if ((File.GetAttributes(Path) & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        var recording = Resources.Recording;
                        passport.Name = recording;
                        passport.Analyst = recording;
                        passport.Sample = recording;
                        passport.Purpose = recording;
                        passport.Parent = null;
                        passport.Comments = null;
                        IsRecording = true;
                    }
                }
                catch (Exception ex)
                {
                    EventsLogger.Error(this, ex, "{B1D8A14D-AFEA-453C-94EF-CEF841ABAB9D}");
                    // Any read failure produces a placeholder passport marked invalid, with the
                    // LoadingError text in its fields, number "0" and the current time as date.
                    passport.IsValid = false;
                    var loadingError = Resources.LoadingError;
                    passport.Name = loadingError;
                    passport.Number = new ChromatogramNumber
                                          {
                                              Value = "0"
                                          };
                    passport.Date = DateTime.Now;
                    passport.Analyst = loadingError;
                    passport.Sample = loadingError;
                    passport.Purpose = loadingError;
                    passport.SamplingPlace = loadingError;
                    passport.Parent = null;
                    passport.Comments = loadingError;
                }
            }
            else
            {
                // Without a path, values come from the in-memory passport, and a missing volume
                // becomes 0. An out-of-range Passport.Purpose index throws here, because this
                // branch has no catch.
                passport.Name = Passport.Name;
                passport.Number = new ChromatogramNumber
                                      {
                                          Value =
                                              Passport.Number.ToString(
                                                  CultureInfo.InvariantCulture)
                                      };
                passport.Date = Passport.Date;
                passport.Analyst = Passport.Analyst;
                passport.Sample = Passport.Sample;
                passport.Volume = Passport.Volume ?? 0;
                passport.Purpose = AvailablePurposes[Passport.Purpose];
                passport.IsReject = Passport.IsReject;
                passport.Comments = Passport.Comment.Text;
            }
            
            return passport;
        }

        public bool IsMsd
        {
            // Checks for a sibling file with the same name and a ".msdx" extension. A null Path
            // gives a null name, and File.Exists returns false for that.
            get { return File.Exists(System.IO.Path.ChangeExtension(Path, ".msdx")); }
        }

        /// <summary>
        /// Once filled or set, the cached date no longer follows changes to Path or the passport.
        /// </summary>
        DateTime? _date;
        public override DateTime Date
        {
            get
            {
                // The date parsed from the file name is tried first and the passport date second.
                // The result is stored in _date, so the file name is parsed only once.
                return (_date = _date ?? (((DateTime?)ParseDate(Path)) ?? PassportData.Value.Date)).Value;
            }
            set { _date = value; InvokePropertyChanged("Date"); }
        }

        /// <summary>
        /// Expects a file name shaped as "yyyy-MM-dd HH-mm-ss" followed by at least one more
        /// space-separated part. The first two parts are rejoined and parsed exactly with the
        /// invariant culture.
        /// </summary>
        static DateTime? ParseDate(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;
            var name = System.IO.Path.GetFileNameWithoutExtension(fileName);
            var parts = name.Split(' ');
            // A name with only a date part and a time part, such as the names NewFileName builds,
            // splits into two parts and returns null, so Date falls back to the passport.
            if (parts.Length < 3)
            {
                return null;
            }
            name = parts[0] + ' ' + parts[1];
            if (string.IsNullOrEmpty(name))
                return null;
            DateTime date;
            if (DateTime.TryParseExact(name, "yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture, DateTimeStyles.None,
                                       out date))
            {
                return date;
            }
            return null;
        }
    }
}
