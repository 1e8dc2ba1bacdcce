/*
 * A named set of reference peaks with their spectra. It can be written to and read from a binary
 * stream and searched by spectral match. Save writes the Id, two placeholder header ints, the
 * name, a count and each peak's record, then fills in the header. Load reads the same layout back
 * and returns null on any mismatch or exception. Append and Remove set IsChanged, and Save clears
 * it. DMDStorage uses the flag to pick which libraries to write.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses.PDA
{
    public class DMDLibrary : INotifyPropertyChanged
    {
        /// <summary>
        /// Format marker written first; Load rejects a stream whose first long differs.
        /// </summary>
        public const long Id = 758390655665485134L;
        private bool _isUse;
        private bool _isChanged;

        public string FileName { get; set; }

        public string Name { get; set; }

        public ObservableCollection<DMDPeak> DMDPeaks { get; private set; }

        public bool IsUse
        {
            get { return _isUse; }
            set
            {
                _isUse = value;
                OnPropertyChanged("IsUse");
            }
        }

        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                _isChanged = value;
                OnPropertyChanged("IsChanged");
            }
        }

        public DMDLibrary()
        {
            DMDPeaks = new ObservableCollection<DMDPeak>();
        }

        public void Save(Stream stream)
        {
            stream.WriteLong(Id);
            var size = 0;
            // The header ints go here, right after the Id. WriteMetadata later overwrites them
            // with the total record size and the size of the fixed part. Neither size counts the
            // Id.
            var metadataPosition = stream.Position;
            size += stream.WriteInt(0);
            size += stream.WriteInt(0);
            var fixedSize = size;
            size += stream.WriteString(Name);
            var n = DMDPeaks.Count;
            size += stream.WriteCount(n);

            for (var i = 0; i < n; i++)
            {
                size += DMDPeaks[i].Save(stream);
            }
            stream.WriteMetadata(metadataPosition, size, fixedSize);

            // Cleared once the bytes are in the stream. DMDStorage.Save sets the flag again if
            // writing the file fails.
            IsChanged = false;
        }

        public static DMDLibrary Load(Stream stream)
        {
            try
            {
                if (stream.ReadLong() != Id) return null;
                var streamStart = stream.Position;
                var streamSize = stream.ReadInt();//size
                var fixedSize = stream.ReadInt();//fixed size
                // Name is read from where the stored fixed size says the fixed part ends, whatever
                // the header ints took up.
                if (stream.Position != streamStart + fixedSize) stream.Position = streamStart + fixedSize;

                var library = new DMDLibrary();
                library.Name = stream.ReadString();
                var count = stream.ReadCount();
                // A negative count is treated as a bad record.
                if (count < 0) return null;

                for (var j = 0; j < count; j++)
                {
                    var dmdPeak = DMDPeak.Load(stream);
                    // One unreadable peak makes the whole library load fail.
                    if (dmdPeak == null) return null;

                    library.DMDPeaks.Add(dmdPeak);
                }
                // Moves to the record end given by the stored size, skipping any bytes that were
                // not read.
                if (stream.Position != streamStart + streamSize) stream.Position = streamStart + streamSize;
                return library;
            }
            catch (Exception)
            {
                // A read error and a format mismatch both come back as null.
                return null;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Scores each stored peak's spectrum against vOriginal. The template is built without
        /// normalization. Peaks whose wavelength axis cannot be aligned with the query are skipped.
        /// </summary>
        public List<DMDFoundResult> Find(Vector vOriginal, double overlap)
        {
            var foundResult = new List<DMDFoundResult>();

            foreach (var a in DMDPeaks)
            {
                var vTemplate = new Vector(a.SpectrY, a.SpectrX, double.NaN);

                var cos = Vector.MatchFactorEx(vOriginal, vTemplate);
                if (!cos.HasValue) continue;

                // MatchFactor runs from 0 to 1000, so overlap is on that scale. The score is
                // rounded to three decimals before the inclusive comparison; for example, 997.4996
                // becomes 997.5 and passes a threshold of 997.5.
                var overlapInteger = Math.Round(cos.Value, 3);

                if (overlapInteger >= overlap)
                    foundResult.Add(new DMDFoundResult(this, a, overlapInteger));
            }

            return foundResult;
        }

        /// <summary>
        /// Returns false without changes when peak or either spectrum is null, or name is empty.
        /// Otherwise it adds the entry and marks the library changed.
        /// </summary>
        public bool Append(string name, Peak peak, IEnumerable<double> originalSpectrY, IEnumerable<double> originalSpectrX)
        {
            if (peak == null || string.IsNullOrEmpty(name)) return false;

            if (originalSpectrY == null || originalSpectrX == null) return false;

            // The existing entry is found by the name argument, the same name the new entry is
            // stored under, so it is replaced.
            var findPeak = DMDPeaks.FirstOrDefault(a => a.Name == name);
            if (findPeak != null)
                DMDPeaks.Remove(findPeak);

            // Found by walking the peak's Owner chain. If no chromatogram is found, both
            // instrument fields are left null.
            var chromatogram = peak.Get<Welnovel.Chromatogram.Model.Chromatogram>();

            DMDPeaks.Add(new DMDPeak
            {
                Name = name,
                Begin = peak.Points.Begin.ToPoint(),
                Top = peak.Points.Top.ToPoint(),
                End = peak.Points.End.ToPoint(),
                RetentionTime = peak.Retention.Time.Value ?? double.NaN,
                SpectrY = originalSpectrY.ToArray(),
                SpectrX = originalSpectrX.ToArray(),
                Instrument = chromatogram == null ? null : chromatogram.Instrument,
                InstrumentXML = chromatogram == null ? null : chromatogram.InstrumentXml
            });
            IsChanged = true;
            return true;
        }

        public void Remove(DMDPeak peak)
        {
            // IsChanged is set even when the peak was not in this library.
            DMDPeaks.Remove(peak);
            IsChanged = true;
        }
    }
}
