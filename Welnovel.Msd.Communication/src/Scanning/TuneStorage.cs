/*
 * Keeps an instrument's tunes as XML files in one folder per serial number, keyed by file name
 * without the .xml extension, and loads them on demand through a cache. On construction it copies
 * tunes from an older folder location when the new folder does not yet exist. Keys accepted by
 * LastTune.GetPredicate are resolved through LastTune.Last, rooted paths are reduced to a file
 * name, and other keys are file names in RootPath. TuneExtension adds default detector
 * coefficients, multiplier voltage from detector gain, and sign flipping on a polarity change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Logger;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Scanning
{
    public class TuneStorage
    {
        /// <summary>
        /// Maps keys, including alias keys, to loaded tunes; entries are never removed, so a cached
        /// tune is returned until read again with useCache false.
        /// </summary>
        private readonly Dictionary<string, Tune> _cache = new Dictionary<string, Tune>();
        private readonly ILogWriter _log;
        private readonly string _serialId;
        private const string FileExtension = ".xml";
        public string RootPath { get; private set; }

        /// <summary>
        /// Both arguments are required. Migration runs only when the old folder exists and the new
        /// one does not, copies under impersonation, and any failure is ignored, so RootPath may be
        /// absent until the first Save.
        /// </summary>
        internal TuneStorage(string serialId, ILogWriter log)
        {
            if (log == null) throw new ArgumentNullException("log");
            if (serialId == null) throw new ArgumentNullException("serialId");
            _log = log;
            _serialId = serialId;
            RootPath = Path.Combine(Analytic3DataPath.Instruments, "MSD", serialId);
            try
            {
                string oldRootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                            "Welnovel", "Tuner", "Tunes", _serialId);
                if (Directory.Exists(oldRootPath))
                {
                    if (!Directory.Exists(RootPath))
                    {
                        using (SecureUser.TryImpersonate())
                        {
                            CopyDirectory(oldRootPath, RootPath, recursive: true);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A rooted path loses its folder and extension; if the name is one of the two current-tune
        /// names (compared in lower case) it becomes the key of the tune with the latest TimeStamp,
        /// or stays unchanged when no tune can be read. The .xml extension is added unless present
        /// in any case: "abc" becomes RootPath\abc.xml, "abc.XML" stays, "a.b" becomes a.b.xml.
        /// </summary>
        public string GetFullPath(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            if (Path.IsPathRooted(key))
            {
                key = Path.GetFileNameWithoutExtension(key);
                switch (key.ToLower())
                {
                    case "текущая настройка":
                    case "current tune":
                        // Reads and deserializes every tune file to find the newest one.
                        var lastTime = TuneInfos.OrderBy(pair => pair.Value.TimeStamp).LastOrDefault();
                        if (lastTime.Key != null && lastTime.Value != null)
                            key = lastTime.Key;
                        break;
                }
            }
            if (Path.GetExtension(key).ToLower() != FileExtension)
            {
                key = key + FileExtension;
            }
            return RootPath != null ? Path.Combine(RootPath, key) : key;
        }

        private static string GetKey(string fullPath)
        {
            return Path.GetFileNameWithoutExtension(fullPath);
        }

        internal static Tune Load(string filename)
        {
            return Serializer.DeserializeFromXml<Tune>(filename);
        }

        /// <summary>
        /// Stamps the tune (unless told not to) and the instrument serial, writes it and returns
        /// its key without extension. An existing file is never overwritten: on a clash TimeStamp
        /// moves one second later and a name is generated again until a free one is found, so the
        /// saved tune can carry a later time.
        /// </summary>
        public string Save(Tune tune, bool updateTimeStamp = true)
        {
            if (updateTimeStamp)
                tune.UpdateTimeStamp();
            tune.InstrumentId = _serialId;
            using (SecureUser.TryImpersonate())
            {
                while (true)
                {
                    string key = tune.GenerateFileName();
                    string path = Path.Combine(RootPath, key + FileExtension);
                    if (!File.Exists(path))
                    {
                        // The folder is created only when a tune is first written.
                        if (!Directory.Exists(RootPath))
                            Directory.CreateDirectory(RootPath);
                        Serializer.SerializeToXml(tune, path);
                        return key;
                    }
                    tune.TimeStamp = tune.TimeStamp.AddSeconds(1);
                }
            }
        }

        /// <summary>
        /// Lazily reads every .xml file in RootPath on each enumeration; files that fail to load
        /// are logged and skipped, and an absent folder gives an empty sequence.
        /// </summary>
        public IEnumerable<KeyValuePair<string, ITuneInfo>> TuneInfos
        {
            get
            {
                if (Directory.Exists(RootPath))
                    foreach (var filename in Directory.EnumerateFiles(RootPath, "*" + FileExtension))
                    {
                        KeyValuePair<string, ITuneInfo> pair;
                        // The pair is built inside try and yielded after it because C# forbids
                        // yield return inside a try block that has a catch clause.
                        try
                        {
                            pair = new KeyValuePair<string, ITuneInfo>(GetKey(filename), Load(filename));
                        }
                        catch (Exception e)
                        {
                            _log.Error(e);
                            continue;
                        }

                        yield return pair;
                    }
            }
        }

        /// <summary>
        /// Returns null for an empty key or for a load failure, which is logged and not cached.
        /// useCache false skips the cache lookup but still stores the fresh result.
        /// </summary>
        public Tune this[string key, bool useCache = true]
        {
            get
            {
                if (string.IsNullOrEmpty(key))
                    return null;
                Tune tune;
                if (useCache)
                {
                    if (_cache.TryGetValue(key, out tune))
                        return tune;
                }
                try
                {
                    // Alias keys go through LastTune.Last over all files; the tune is cached under
                    // both the alias and its real file key, which lets AbsolutizeKey map one to
                    // the other.
                    if (LastTune.GetPredicate(key) != null)
                    {
                        var pair = LastTune.Last(TuneInfos, key);
                        if (pair == null)
                            return null;
                        tune = pair.Value.Value;
                        _cache[key] = tune;
                        _cache[pair.Value.Key] = tune;
                    }
                    else
                    {
                        // Other keys load straight from the resolved file path; any exception from
                        // loading is caught below.
                        string path = GetFullPath(key);
                        tune = Load(path);
                        _cache[key] = tune;
                    }
                }
                catch (Exception e)
                {
                    _log.Error(e);
                    return null;
                }
                return tune;
            }
        }

        /// <summary>
        /// Maps a key, possibly an alias, to the non-alias key under which the same tune object is
        /// cached, matched by reference; null when the tune cannot be loaded.
        /// </summary>
        public string AbsolutizeKey(string key)
        {
            Tune tune = this[key];
            if (tune == null)
                return null;
            return _cache.Where(pair => (object)pair.Value == tune && LastTune.GetPredicate(pair.Key) == null).First().Key;
        }

        /// <summary>
        /// Copies only files absent at the destination, keeping their attributes, and recurses into
        /// subfolders when asked; a newly created destination folder takes the source folder's
        /// attributes.
        /// </summary>
        private static void CopyDirectory(string sourcePath, string destinationPath, bool recursive)
        {
            var info = new DirectoryInfo(sourcePath);
            if (!info.Exists)
                return;
            if (!Directory.Exists(destinationPath))
                Directory.CreateDirectory(destinationPath).Attributes = info.Attributes;
            foreach (var fileInfo in info.GetFiles())
            {
                var targetFilePath = Path.Combine(destinationPath, fileInfo.Name);
                if (!File.Exists(targetFilePath))
                    fileInfo.CopyTo(targetFilePath).Attributes = fileInfo.Attributes;
            }
            if (!recursive)
                return;
            foreach (var directoryInfo in info.GetDirectories())
                CopyDirectory(directoryInfo.FullName, Path.Combine(destinationPath, directoryInfo.Name), true);
        }
    }

    public static class TuneExtension
    {
        /// <summary>
        /// NaN for any coefficient count other than three.
        /// </summary>
        private static double GetPolynomialFunction(ICollection<double> coeffs, double x)
        {
            return coeffs.Count == 3 ? Polynomial.CalcValue(coeffs, x) : double.NaN;
        }

        /// <summary>
        /// Falls back to built-in coefficients when there is no tune, the tune does not hold
        /// exactly three, or the second and third are zero within 1e-15; otherwise returns the
        /// tune's own array.
        /// </summary>
        public static IList<double> GetDetectorCoeffs(this Tune tune)
        {
            if (tune == null || tune.DetectorCoeffs.Length != 3 || !tune.DetectorCoeffs.Skip(1).Any(coeff => !coeff.IsZero(1e-15)))
                return new[] { 3.0150913943118214, 0.46322425156421865, -0.010103004373252547 };
            return tune.DetectorCoeffs;
        }

        /// <summary>
        /// Computes exp(P(ln gain)) with the detector polynomial, capped at 3000. An explicit
        /// detectorGain overrides the tune's value, and only then may tune be null, since the
        /// fallback reads tune.DetectorGain.
        /// </summary>
        public static double CalcMultiplierVoltage(this Tune tune, double? detectorGain = null)
        {
            const double MaxVoltage = 3000f;
            IList<double> coeffs = GetDetectorCoeffs(tune);
            return Math.Min(MaxVoltage, Math.Exp(GetPolynomialFunction(coeffs, Math.Log(detectorGain ?? tune.DetectorGain))));
        }

        /// <summary>
        /// A real change negates the seven lens and offset voltages, so Lens1Voltage -20 becomes
        /// 20; setting the current polarity again changes nothing.
        /// </summary>
        public static void SetIonizationPolarity(this Tune tune, sbyte polarity)
        {
            if (tune.IonizationPolarity == polarity)
                return;
            tune.IonizationPolarity = polarity;
            tune.ElectronLensVoltage  *= -1;
            tune.Lens1Voltage         *= -1;
            tune.Lens2Voltage         *= -1;
            tune.Lens3Voltage         *= -1;
            tune.PrefilterOffset      *= -1;
            tune.IonOffsetMin         *= -1;
            tune.IonOffsetMax         *= -1;
        }
    }
}
