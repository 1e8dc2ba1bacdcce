/*
 * Converts a netCDF mass-spectrometry file into an MSD record file plus a chromatogram package,
 * and returns false when the input is missing or its arrays don't fit together. Scans are read
 * into local CSegment/CScan objects and grouped into segments wherever the spacing between
 * acquisition times changes. Each segment's scans are widened to one shared mass range, and
 * segments with fewer than two scans are dropped. A settings pass then builds one acquisition
 * segment per kept segment and stamps each scan with its segment and group numbers. The writing
 * pass needs those numbers and feeds every scan to both the record and the channel builder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.A4MSD.ChannelBuilder.Utils;

using Welnovel.Analytic31.MSD;

using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
    public static class CdfToMsdConverter
    {
        /// <summary>
        /// Holds one segment's scans and their mass items, in acquisition order.
        /// </summary>
        class CSegment
        {
            public CSegment()
            {
                Scans = new List<CScan>();
                Masses = new List<IdealMassItem>();
            }
            public List<CScan> Scans { get; set; }
            public List<IdealMassItem> Masses { get; set; }
        }
        class CScan
        {
            public CScan()
            {
                Centroids = new List<CCentroid>();
            }
            public List<CCentroid> Centroids { get; private set; }
            public double AcquisitionTime { get; set; }
            public double TotalIntensity { get; set; }
            public double StartMass { get; set; }
            public double EndMass { get; set; }

            /// <summary>
            /// Both numbers are assigned in the settings loop of Convert, before the writing loop
            /// reads them.
            /// </summary>
            public ushort NumScanInGroup { get; set; }
            public ushort NumSegment { get; set; }
        }
        class CCentroid
        {
            public double Intensity { get; set; }
            public double Mass { get; set; }
        }

        static bool IsCross(IdealMassItem first, IdealMassItem second)
        {
            return first.MinMass <= second.MaxMass && first.MaxMass >= second.MinMass;
        }
        /// <summary>
        /// On success, the out parameter holds the chromatogram package path, and the MSD file sits
        /// beside it with the same base name.
        /// </summary>
        public static bool Convert(string cdfFileName, string projectFolder,
                    out string chromatogramFileName)
        {
            chromatogramFileName = string.Empty;
            if (!File.Exists(cdfFileName))
                return false;

            NetCDF3Helper helper = new NetCDF3Helper();
            helper.OpenRead(cdfFileName, false);

            VariableCollection vars = helper.GetVariables();
            AttrCollection globalAttrs = helper.GetGlobalAttributes();

            double[] intensity = VariableHelper.GetValue<double>(vars["intensity_values"]);
            if (intensity.Length == 0)
                return false;

            int[] scan_index = VariableHelper.GetValue<int>(vars["scan_index"]);
            int[] point_count = VariableHelper.GetValue<int>(vars["point_count"]);
            double[] sampling = VariableHelper.GetValue<double>(vars["a_d_sampling_rate"]);
            double[] time = VariableHelper.GetValue<double>(vars["scan_acquisition_time"]);
            double[] massRangeMin = VariableHelper.GetValue<double>(vars["mass_range_min"]);
            double[] massRangeMax = VariableHelper.GetValue<double>(vars["mass_range_max"]);
            int[] scan_type = VariableHelper.GetValue<int>(vars["scan_type"]);
            double[] totalIntensity = VariableHelper.GetValue<double>(vars["total_intensity"]);
            double[] mass = VariableHelper.GetValue<double>(vars["mass_values"]);
            DateTime date = AndiHelper.ANDItoDateTime(new string(globalAttrs["experiment_date_time_stamp"].GetValue<char>(AndiHelper.DateTimeToANDI(DateTime.Now).ToCharArray())));
            float[] actualRunTime = globalAttrs["actual_run_time"].GetValue<float>();
            double[] actualDelayTime = globalAttrs["actual_delay_time"].GetValue<double>();
            double[] globalMinMass = globalAttrs["global_mass_min"].GetValue<double>();
            double[] globalMaxMass = globalAttrs["global_mass_max"].GetValue<double>();

            // Per-scan arrays must cover every scan_index entry, while time may be shorter. The
            // main loop walks time and indexes the other arrays by the same i, so these checks
            // keep those reads in bounds.
            if (point_count.Length < scan_index.Length
                || massRangeMin.Length < scan_index.Length
                || massRangeMax.Length < scan_index.Length
                || time.Length > scan_index.Length
                || totalIntensity.Length < time.Length)
                return false;
            for (int i = 0; i < scan_index.Length; i++)
            {
                // Computed as long, so a large start plus count can't overflow int before it is
                // compared with mass.Length.
                long lastPoint = (long)scan_index[i] + point_count[i] - 1;
                if (scan_index[i] < 0 || scan_index[i] >= mass.Length
                    || point_count[i] < 0 || lastPoint >= mass.Length)
                    return false;
            }

            // Entries are added in scan order, so massList[i] belongs to scan i.
            List<IdealMassItem> massList = new List<IdealMassItem>();
            for (int i = 0; i < scan_index.Length; i++)
            {
                // Range ends snap outward to multiples of 55, e.g. 30.2 becomes 0 and 290
                // becomes 330.
                double massMin = Math.Floor(mass[scan_index[i]] / 55D) * 55D;
                double massMax = Math.Ceiling(mass[Math.Max(scan_index[i] + point_count[i] - 1, 0)] / 55D) * 55D;
                massRangeMin[i] = massMin;
                massRangeMax[i] = massMax;
                massList.Add(new IdealMassItem(massMin, massMax, i, 50D));
            }

            List<CSegment> segments = new List<CSegment>();
            CSegment segment = null;
            int iter = 0;
            double prevTime = 0D;
            ushort iSegment = 0;
            // A new segment starts when the rounded gap to the next scan differs from the previous
            // gap by more than 0.1. For times 0, 0.5, 1.0 and 1.3 the gaps are 0.5, 0.5 and 0.3.
            // At i = 2 the gap 0.3 differs from 0.5 by 0.2, so the segments are {0, 0.5} and {1.0,
            // 1.3}. The last scan has no gap and joins the current segment.
            for (int i = 0; i < time.Length; i++)
            {
                if (i == 0)
                {
                    segments.Add(segment = new CSegment());
                    iSegment = (ushort)(Math.Abs(time[i]) < double.Epsilon ? 0 : 1);
                }
                if (i < time.Length - 1)
                {
                    double delta = Math.Round(Math.Abs(time[i] - time[i + 1]), 2, MidpointRounding.AwayFromZero);
                    // The i > 0 guard stops the first gap from being compared with the initial
                    // prevTime of 0.
                    if (Math.Abs(prevTime - delta) > 0.1 && i > 0)
                    {
                        segments.Add(segment = new CSegment());
                        iSegment++;
                    }
                    prevTime = delta;
                }

                if (segment != null)
                {
                    CScan scan = new CScan()
                    {
                        AcquisitionTime = time[i],
                        TotalIntensity = totalIntensity[i],
                        StartMass = massList[i].MinMass,
                        EndMass = massList[i].MaxMass
                    };
                    segment.Scans.Add(scan);

                    segment.Masses.Add(massList[i]);

                    // iter is a running offset across all scans, so centroids are read back to
                    // back in scan order and scan_index is not consulted. Reads past either array
                    // give NaN.
                    for (int j = 0; j < point_count[i]; j++)
                    {
                        scan.Centroids.Add(new CCentroid()
                        {
                            Intensity = intensity.Length > iter ? intensity[iter] : double.NaN,
                            Mass = mass.Length > iter ? mass[iter] : double.NaN
                        });
                        iter++;
                    }
                }
            }
            // Every scan takes the segment's overall range. For example, scans with 0-330 and
            // 55-385 both become 0-385.
            foreach (CSegment seg in segments)
            {
                double massMin = seg.Scans.Min(s => s.StartMass);
                double massMax = seg.Scans.Max(s => s.EndMass);
                foreach (CScan scan in seg.Scans)
                {
                    scan.StartMass = massMin;
                    scan.EndMass = massMax;
                }
            }
            // A segment always gets its first scan when it is created, so only single-scan
            // segments are removed here, and their scans are never written.
            segments.RemoveAll(s => s.Scans.Count < 2);

            A4MSDSettings settings = MSDSettingsHelper.DefaultSettings();
            int iseg = 0;
            List<Segment> lstSegments = new List<Segment>();
            for(int i=0; i<segments.Count; ++i)
            {
                Segment seg = new Segment();
                lstSegments.Add(seg);
                CSegment msegment = segments[i];
                seg.BeginTime = msegment.Scans.First().AcquisitionTime;

                // When the first kept segment starts after time zero, segment numbering begins at
                // 1 instead of 0.
                if(i==0 && seg.BeginTime > 0.0)
                {
                    iseg = 1;
                }

                // After the widening step, all scans in a segment share one range, so each segment
                // ends up with a single SetupScan, and every scan gets group index 0.
                List<string> massKeys = new List<string>();
                List<SetupScan> scans = new List<SetupScan>();
                foreach (CScan scan in msegment.Scans)
                {
                    string strmass = $"{scan.StartMass}-{scan.EndMass}";
                    int imass = massKeys.IndexOf(strmass);
                    if (imass < 0)
                    {
                        massKeys.Add(strmass);
                        imass = massKeys.Count - 1;

                        SetupScan setup = new SetupScan();
                        // A range wider than 1 becomes Type 2, with the start mass in Mass and the
                        // end mass in MassOrSimWidth. For example, 0-385 gives Mass 0 and
                        // MassOrSimWidth 385. A narrower range becomes Type 1, centred on its
                        // midpoint with width 1.
                        if (scan.EndMass - scan.StartMass > 1.0)
                        {
                            setup.Type = 2;
                            setup.ElementaryScans = new[] { new ElementaryScan
                            {
                                Mass = scan.StartMass,
                                MassOrSimWidth = scan.EndMass,
                                ScanLength = 0.1
                            } };
                        }
                        else
                        {
                            setup.Type = 1;
                            setup.ElementaryScans = new[] { new ElementaryScan
                            {
                                Mass = (scan.StartMass + scan.EndMass) / 2.0,
                                MassOrSimWidth = 1,
                                ScanLength = 0.1
                            } };
                        }

                        scans.Add(setup);
                    }

                    scan.NumScanInGroup = (ushort)imass;
                    scan.NumSegment = (ushort)iseg;
                }

                seg.Scans = scans.ToArray();
                // iseg advances once per kept segment, keeping NumSegment aligned with the order
                // of lstSegments, plus the optional offset of 1.
                iseg++;
            }
            settings.ClassicMode.Segments = lstSegments.ToArray();
            settings.ClassicMode.RegistrationType = 2;
            string chromatogram, msdFile;
            // Both names are derived from the experiment date, so the MSD file and the package
            // share a base name.
            GetChromatogramFileName(projectFolder, date, out chromatogram, out msdFile);
            SecureUser.DeImpersonate();
            MSRecordCompressed record = new MSRecordCompressed(settings, MSDSettingsHelper.ToDeviceMethod(settings));
            MSDChannelBuilder builder = new MSDChannelBuilder();
            builder.Init(RuleDefsUtils.Default(settings), settings);
            // FileMode.Create overwrites any existing MSD file of that name.
            record.BeginSave(new FileStream(msdFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite));

            // Scan numbers run continuously across segments rather than restarting in each one.
            int iscan = 0;
            foreach (CSegment seg in segments)
            {
                foreach (CScan scan in seg.Scans)
                {
                    var masses = scan.Centroids.Select(c => (float)c.Mass).ToArray();
                    var intens = scan.Centroids.Select(c => (float)c.Intensity).ToArray();
                    CentroidScan centroid = new CentroidScan();
                    centroid.ArX = masses;
                    centroid.ArY = intens;
                    centroid.BeginTime = (float)scan.AcquisitionTime;
                    centroid.Number = iscan++;
                    centroid.NumScanInGroup = scan.NumScanInGroup;
                    centroid.NumSegment = scan.NumSegment;
                    // The two arrays come from the same centroid list, so their lengths are equal.
                    centroid.Count = Math.Min(masses.Length, intens.Length);
                    centroid.CalcStartEndMass();
                    // The same scan goes to the channel builder, whose channels later fill the
                    // chromatogram, and to the record.
                    builder.Process(centroid);
                    record.AppendCentroidScan((float)scan.AcquisitionTime, scan.NumSegment, scan.NumScanInGroup, intens, masses);
                }
            }
            record.FinishSave();

            chromatogramFileName = chromatogram;
            ChromatogramPackage package = new ChromatogramPackage();
            package.Chromatogram.AnalyseDate = date;
            package.Chromatogram.Comment = string.Format(Properties.Resources.Comment, Properties.Resources.Process_Name, Assembly.GetAssembly(typeof(CdfToMsdConverter)).GetName().Version);
            // The channels built while writing are copied into the package's chromatogram before
            // it is serialized to the .chrx path.
            MsdWork.MergeChannels(builder, package.Chromatogram);

            ChromatogramPackageSerializer.Serialize(package, chromatogram, DataFormat.Proprietary, ChromatogramPackageDepth.FullPackage, System.IO.Packaging.CompressionOption.Normal);

            return true;
        }

        static void GetChromatogramFileName(string folder, DateTime date, out string chromatogram, out string msd)
        {
            // Adds one second to the date until no .chrx file with that name exists. For example,
            // if "2020-01-01 10-00-00.chrx" is taken, the next attempt is "...10-00-01.chrx". Only
            // the .chrx name is checked, not the .msdx name.
            while (File.Exists(chromatogram = Path.Combine(folder, date.ToString("yyyy-MM-dd HH-mm-ss") + ".chrx")))
                date = date.AddSeconds(1);
            msd = Path.ChangeExtension(chromatogram, ".msdx");
        }
    }
}
