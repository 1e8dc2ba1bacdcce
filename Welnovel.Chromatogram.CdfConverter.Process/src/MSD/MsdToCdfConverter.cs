/*
 * Writes centroid mass-spectrum data into a netCDF file laid out as ANDI MS, the same variables
 * and attributes that the import side reads back. Scans are enumerated once to collect their
 * times, intensity and mass arrays and a mass range each. GetIdealMass finds that range in the
 * segment setups of the data's settings. The arrays are then flattened into one mass list and one
 * intensity list, with scan_index and point_count marking each scan's slice. Dimensions, global
 * attributes and variables go to the netCDF helper in that order before Close, and any exception
 * turns the result into false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;

using Welnovel.Chromatogram.Manager;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
    public static class MsdToCdfConverter
    {
        /// <summary>
        /// Data that is not an IMSData returns false before any file is created; otherwise the call
        /// goes to the extension overload with its arguments reordered.
        /// </summary>
        public static bool ConvertToCDF(String fileName, DateTime analyseDate, Object data)
        {
            IMSData msData = data as IMSData;
            if (msData == null) return false;
            return ConvertToCDF(msData, analyseDate, fileName);
        }

        /// <summary>
        /// Convert Data to CDF
        /// </summary>
        /// <remarks>Convert Data to CDF</remarks>
        public static bool ConvertToCDF(this IMSData data,
            DateTime analyseDateTime, string fileName)
        {

            // Any exception in the body is caught and reported as false, including the
            // profile-data check, an int conversion that overflows and a file error; the catch
            // does not remove a file that Create has already made.
            try
            {
                // Only centroid data is written; profile data ends in the catch and gives false.
                if (!data.DeviceMethod.IsCentroid)
                    throw new Exception("Could not convert profile data.");

                NetCDF3Helper nc = new NetCDF3Helper();
                nc.Create(fileName);

                //-----------  file variables creation  -----------------------
                DimensionCollection dimensionCollection = new DimensionCollection();
                // These nine string dimensions take indices 0 to 8, so scan_number is 9,
                // instrument_number 10, error_number 11 and point_number 12; the hard-coded
                // indices below depend on this order.
                dimensionCollection.AddStringDimensions(new int[] { 2, 4, 8, 16, 32, 64, 80, 128, 255 });
                dimensionCollection.AddDimension("scan_number", (int)data.TotalRealCount);
                dimensionCollection.AddDimension("instrument_number", 1);
                dimensionCollection.AddDimension("error_number", 1);
                // Declared with size 0 and flagged unlimited, so its length comes from the flat
                // mass and intensity arrays written against it.
                dimensionCollection.AddDimension("point_number", 0, true);                   //unlimited by default
                VariableCollection variables = new VariableCollection();

                Dimension d1Dim = dimensionCollection[11];
                Dimension d2Dim = dimensionCollection[10];
                // error_log is laid out along error_number (index 11), and the instrument strings
                // along instrument_number (index 10), each with a single entry.
                variables.AddStringVariable("error_log", d1Dim, 64, "");
                variables.AddStringVariable("instrument_name", d2Dim, 32);
                variables.AddStringVariable("instrument_id", d2Dim, 32);
                variables.AddStringVariable("instrument_mfr", d2Dim, 32);
                variables.AddStringVariable("instrument_model", d2Dim, 32);
                variables.AddStringVariable("instrument_sw_version", d2Dim, 32);
                variables.AddStringVariable("instrument_os_version", d2Dim, 32);

                var dims = new List<Dimension>() { dimensionCollection[9] };
                var dims2 = new List<Dimension>() { dimensionCollection[12] };

                uint totalscans = data.TotalRealCount;
                // Per-scan arrays are sized from TotalRealCount, and the scan loops below index
                // the enumerated scans up to that count, so the two must agree.
                int[] scan_index = new int[totalscans];
                int[] point_count = new int[totalscans];
                int[] flag_count = new int[totalscans];
                // resolution and flag_count are never filled, so scan_duration, resolution and
                // flag_count are written as zeros.
                double[] resolution = new double[totalscans];
                double[] sampling_rate = new double[totalscans];
                double[] scan_acquisition_time = new double[totalscans];
                double[] mass_range_min = new double[totalscans];
                double[] mass_range_max = new double[totalscans];
                int[] scan_type = new int[totalscans];
                double[] total_intensity = new double[totalscans];

                List<float> scanTimes = new List<float>();
                List<float[]> arYs = new List<float[]>();
                List<double[]> arXs = new List<double[]>();
                List<float> lstMasses = new List<float>();
                List<float> lstIntensities = new List<float>();
                // These start at the opposite extremes so that the first scan's range replaces
                // both.
                double minMass = double.MaxValue, maxMass = double.MinValue;
                foreach (IScan scan in data.EnumerateAllScans())
                {
                    scanTimes.Add(scan.BeginTime);
                    arYs.Add(scan.ArY);
                    // Masses are widened to double because mass_values is written as a double
                    // variable; intensities stay float until they become ints below.
                    arXs.Add(scan.ArX.Select(Convert.ToDouble).ToArray());

                    float startMass, endMass;
                    // The range comes from the scan's setup rather than from its centroids, e.g. a
                    // type 2 setup from 50 to 300 gives 50 and 300 even if the peaks span only 55
                    // to 280.
                    scan.GetIdealMass(data.Settings, out startMass, out endMass);
                    lstMasses.Add(startMass);
                    // lstIntensities holds each scan's end mass, which is written out as
                    // mass_range_max.
                    lstIntensities.Add(endMass);
                    minMass = Math.Min(minMass, startMass);
                    maxMass = Math.Max(maxMass, endMass);
                }

                for (int i = 0; i < totalscans; i++)
                {
                    sampling_rate[i] = 1000;
                    scan_acquisition_time[i] = scanTimes[i];
                    scan_type[i] = 0x10001;
                    // A scan with no intensity array keeps a total intensity of 0.
                    if (arYs[i] != null)
                        total_intensity[i] = arYs[i].Sum();
                    mass_range_min[i] = lstMasses[i];
                    mass_range_max[i] = lstIntensities[i];
                }

                List<double> newMasses = new List<double>();
                List<int> newAbundances = new List<int>();
                for (int i = 0; i < totalscans; i++)
                {
                    // A scan without a mass array adds no points and keeps a point count of 0.
                    if (arXs[i] == null)
                        continue;

                    // Convert.ToInt32 rounds each float to the nearest integer with ties to even,
                    // so 2.5 becomes 2 and 3.5 becomes 4; a value beyond int range throws.
                    int[] abx = new int[arYs[i].Length];
                    for (int j = 0; j < arYs[i].Length; j++)
                        abx[j] = Convert.ToInt32(arYs[i][j]);
                    newAbundances.AddRange(abx);
                    newMasses.AddRange(arXs[i]);

                    // Each scan's offset into the flat mass list is the previous offset plus the
                    // previous scan's point count; the first scan starts at 0.
                    if (i > 0)
                        scan_index[i] = scan_index[i - 1] + arXs[i - 1].Length;
                    // With point counts of 3, 5 and 2, the offsets come out as 0, 3 and 8, and
                    // point_number ends up with 10 entries.
                    point_count[i] = arXs[i].Length;
                }
                //** Comm Attributes

                var units = new AttrCollection();
                units.AddStringAttribute("units", "Total Counts");

                var cu = new AttrCollection();
                // A scale factor of 1.0 means the stored values are read as they are.
                cu.AddDoubleAttribute("scale_factor", 1, 1.0);
                cu.AddStringAttribute("units", "M/Z");

                var du = new AttrCollection();
                du.AddDoubleAttribute("scale_factor", 1, 1.0);
                du.AddStringAttribute("units", "Arbitrary Intensity Units");

                //variables Definition
                variables.AddIntVariable("scan_index", dims, scan_index);
                variables.AddIntVariable("point_count", dims, point_count);
                variables.AddIntVariable("flag_count", dims, flag_count);
                variables.AddDoubleVariable("a_d_sampling_rate", dims, sampling_rate);
                variables.AddDoubleVariable("scan_acquisition_time", dims, scan_acquisition_time);
                variables.AddDoubleVariable("scan_duration", dims, resolution);
                variables.AddDoubleVariable("mass_range_min", dims, mass_range_min);
                variables.AddDoubleVariable("mass_range_max", dims, mass_range_max);
                variables.AddIntVariable("scan_type", dims, scan_type);
                variables.AddDoubleVariable("resolution", dims, resolution);
                variables.AddDoubleVariable("total_intensity", dims, total_intensity, units);

                // mass_values and intensity_values share point_number, so the two flat lists need
                // the same length; that holds when each scan's ArX and ArY have matching lengths.
                variables.AddDoubleVariable("mass_values", dims2, newMasses.ToArray(), cu);
                variables.AddIntVariable("intensity_values", dims2, newAbundances.ToArray(), du);

                //** Comm Attributes

                var gAttrs = new AttrCollection();
                string nc_Version = NetCDF3Helper.GetVersion();
                gAttrs.AddStringAttribute("dataset_completeness", "C1+C2");
                gAttrs.AddStringAttribute("ms_template_revision", "1.0.1");
                gAttrs.AddStringAttribute("administrative_comments", 1, "");
                gAttrs.AddStringAttribute("dataset_owner", "Name");
                gAttrs.AddStringAttribute("experiment_title", 1, "");
                // The caller's analysis date goes into experiment_date_time_stamp, the timestamp
                // the importer reads back; the netCDF file stamp uses the current time instead.
                gAttrs.AddStringAttribute("experiment_date_time_stamp", 20, AndiHelper.DateTimeToANDI(analyseDateTime));
                gAttrs.AddStringAttribute("netcdf_file_date_time_stamp", 20, AndiHelper.DateTimeToANDI(DateTime.Now));
                gAttrs.AddStringAttribute("experiment_type", "Centroided Mass Spectrum");

                gAttrs.AddStringAttribute("netcdf_revision", "3.0.0");
                gAttrs.AddStringAttribute("operator_name", "Name");

                // The provider string, with its file: prefix removed, serves both as the recorded
                // reference and as the path whose last write time is stored.
                string source = data.Provider.Replace("file:", string.Empty);
                gAttrs.AddStringAttribute("source_file_reference", source);
                gAttrs.AddStringAttribute("source_file_date_time_stamp", 20, AndiHelper.DateTimeToANDI(new FileInfo(source).LastWriteTime));
                gAttrs.AddStringAttribute("source_file_format", "Welnovel");

                gAttrs.AddStringAttribute("languages", "English");
                gAttrs.AddStringAttribute("external_file_ref_0", 1, "");
                gAttrs.AddIntAttribute("instrument_number", 1, 1);
                gAttrs.AddStringAttribute("sample_prep_comments", 1, "");
                gAttrs.AddStringAttribute("sample_comments", 1, "");
                gAttrs.AddStringAttribute("test_separation_type", "No Chromatography");
                gAttrs.AddStringAttribute("test_ms_inlet", "Other Inlet");
                gAttrs.AddStringAttribute("test_ionization_mode", 2, "");
                gAttrs.AddStringAttribute("test_ionization_polarity", "Positive Polarity");
                gAttrs.AddStringAttribute("test_detector_type", "Conversion Dynode Electron Multiplier");
                gAttrs.AddStringAttribute("test_scan_function", "Mass Scan");
                gAttrs.AddStringAttribute("test_scan_direction", 1, "");
                gAttrs.AddStringAttribute("test_scan_law", "Linear");
                gAttrs.AddIntAttribute("number_of_scans", 1, (int)data.TotalRealCount);
                gAttrs.AddStringAttribute("raw_data_mass_format", "Double");
                gAttrs.AddStringAttribute("raw_data_intensity_format", "Double");
                // Run time is the last scan time minus the first, and the first scan time is the
                // delay.
                gAttrs.AddDoubleAttribute("actual_run_time", 1, scanTimes[scanTimes.Count - 1] - scanTimes[0]);
                gAttrs.AddDoubleAttribute("actual_delay_time", 1, scanTimes[0]);
                // A scan whose range stays NaN makes these NaN as well, because Math.Min and
                // Math.Max pass NaN through.
                gAttrs.AddDoubleAttribute("global_mass_min", 1, minMass);
                gAttrs.AddDoubleAttribute("global_mass_max", 1, maxMass);
                gAttrs.AddDoubleAttribute("calibrated_mass_min", 1, 0);
                gAttrs.AddDoubleAttribute("calibrated_mass_max", 1, 0);
                gAttrs.AddStringAttribute("mass_axis_label", 4, "M/Z");
                gAttrs.AddStringAttribute("intensity_axis_label", 10, "Abundance");
                //------

                //-----------  mapping  ---------------
                nc.SetDimensions(dimensionCollection);
                // The Dimension objects in the variables were taken from the same collection that
                // is set here, so the dimension indices used above have to match it.
                nc.SetAttributes(gAttrs);
                nc.SetVariables(variables);
                nc.Close();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the scan's setup by walking its segment's setups and subtracting each setup's
        /// count of elementary scans until NumScanInGroup falls inside one. Type 2 gives the range
        /// between its two masses; other types give the centre plus or minus half the width. The
        /// result stays NaN when nothing matches.
        /// </summary>
        static void GetIdealMass(this IScan scan, A4MSDSettings settings, out float startMass, out float endMass)
        {
            startMass = float.NaN;
            endMass = float.NaN;
            // NumSegment is used directly as an index into the classic segments.
            var segment = settings.GetClassicSegments()[scan.NumSegment];
            int iscan = scan.NumScanInGroup;
            // Example: with setups holding 3 and 2 elementary scans and NumScanInGroup 4, the
            // first setup does not fit and 3 is subtracted, and index 1 then picks the second
            // setup's second elementary scan.
            foreach (SetupScan s in segment.Scans)
            {
                if (iscan.InArrayRange(s.ElementaryScans.Length))
                {
                    var unit = s.ElementaryScans[iscan];
                    if (s.Type == 2)
                    {
                        // Min and Max put the range in order whichever way round the two masses
                        // are stored, e.g. 300 and 50 give 50 to 300.
                        startMass = (float)Math.Min(unit.Mass, unit.MassOrSimWidth);
                        endMass = (float)Math.Max(unit.Mass, unit.MassOrSimWidth);
                    }
                    else
                    {
                        // Example: Mass 100 with width 1 gives 99.5 to 100.5; Abs keeps a negative
                        // width from reversing the range.
                        var width = Math.Abs(unit.MassOrSimWidth / 2);
                        startMass = (float)(unit.Mass - width);
                        endMass = (float)(unit.Mass + width);
                    }
                    // The first setup that fits decides the range, and later setups are not
                    // checked.
                    break;
                }
                else iscan -= s.ElementaryScans.Length;
            }
        }
    }
}
