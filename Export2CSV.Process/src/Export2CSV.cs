/*
 * Exports one analysed chromatogram to a semicolon- or tab-separated text file and can copy that
 * file to a LIMS folder. Run reads the settings and sets the shared separator, peak filter and
 * averaging flag. It then joins a header, the Input extras, either the peaks table or the points
 * table, and the optional groups table. Peak cells come from GetParam, which passes numeric values
 * to GetParamValue; for permanent peaks, that method reads the parallel peaks that
 * GetParallelPeaks finds across the package. Each write or copy is tried plainly first and retried
 * under impersonation if any exception occurs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Export2CSV.Properties;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Manager.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Impersonation = Welnovel.Chromatogram.Manager.Helpers.Impersonation;

namespace Export2CSV
{
	[PluginExport(Export2CSV.id)]
	public class Export2CSV : BaseProcess
	{
		public const string id = "Rennodex.Chromatogram.Export2CSV.Id";
		
		#region Params

		/// <summary>
		/// Set by Run just before the file name is built; the write, the retry and the directory
		/// check all read it.
		/// </summary>
		private string _outputFolder;
	    /// <summary>
	    /// Cell separator shared by every table builder, so Run must set it before calling
	    /// UserParams and the table methods.
	    /// </summary>
	    private string _separator;
	    /// <summary>
	    /// Static, so the filter from the most recent Run is the one PeaksTable passes to
	    /// GetFilteredPeaks.
	    /// </summary>
	    private static PeakFilter _peakFilter;

		#endregion

		public Export2CSV()
			: base(Resources.ProcessName)
		{
			Order = -1000;
			Use = PluginUse.Analysis;
			Icon = Resources.Plugin_Icon;
			Group = Resources.ProcessGroup;
			Id = id;
		}
		
		public override void Init(PluginData data, Extras settings)
		{
			// The settings object is built from the plugin data and extras and then discarded;
			// nothing is kept in this instance.
			new Export2CSVSettings(Id, data, settings);
		}

		/// <summary>
		/// True when the package holds more than one Analysis-purpose chromatogram; GetParamValue
		/// then averages permanent peaks over their parallel peaks.
		/// </summary>
		private bool _isAverage;

		protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
		{
		    var set = new Export2CSVSettings(Id, data, settings);

            _peakFilter = set.PeakFilterCsv;

            // ExportFormat.Csv gives ";"; any other format gives a tab. The same enum name,
            // lowercased, becomes the file extension below (Csv gives ".csv").
            _separator = set.ExportFormatCsv == ExportFormat.Csv ? ";" : "\t";

            _isAverage = data.Package.AllChromatograms.Where(c => c.Purpose == ChromatogramPurpose.Analysis).ToList().Count > 1;

            var instrumentId = set.InstrumentIdCsv;
            
            // Header of three lines: analysis date with dashes in the time part, sample name, and
            // instrument id.
            var input_data = string.Format("{0:yyyy-MM-dd HH-mm-ss}\n{1}\n{2}\n",
				data.Package.Chromatogram.AnalyseDate,
				data.Package.Chromatogram.Sample.Name,
                instrumentId);
			input_data += UserParams(data);
            // PeaksTable and PointsTable are mutually exclusive on IsExportPointsCsv, so exactly
            // one of them adds rows.
            input_data += PeaksTable(data, set);
            input_data += PointsTable(data, set);
            // GroupsTable fills empty peak groups with the peak name, so it must stay after
            // PeaksTable for the Group column to show the original values.
            input_data += GroupsTable(data, set);
            
            _outputFolder = set.OutputFolderCsv;
            var fname = GetFileOutput(data, set);
			// An empty template, or one that resolves to nothing, stops the run before any file is
			// written.
			if (string.IsNullOrEmpty(fname))
			{
				log.Error(Resources.ErrorEmptyFileName);
				return;
			}
			fname = Path.Combine(_outputFolder, fname + "." + set.ExportFormatCsv.ToString().ToLower());

	        try
	        {
                if (!Directory.Exists(_outputFolder))
                {
                    Directory.CreateDirectory(_outputFolder);
                }

				// On any exception, such as missing rights, the same directory creation and write
				// are retried inside SecureUser.TryImpersonate; a second failure is logged and
				// ends the run without the LIMS copy.
				File.WriteAllText(fname, input_data, Encoding.UTF8);
	        }
	        catch
	        {
				try
				{
					using (SecureUser.TryImpersonate()) 
					{
                        if (!Directory.Exists(_outputFolder))
                        {
                            Directory.CreateDirectory(_outputFolder);
                        }
						File.WriteAllText(fname, input_data, Encoding.UTF8);
					}
				}
				catch
				{
					log.Error(string.Format(Resources.ErrorSaveFile, fname));
					return;
				}
	        }

	        if (set.IsOpenFileCsv && File.Exists(fname))
	        {
                // Opens the written file with its associated application, and only when the
                // setting is on and the file exists.
                System.Diagnostics.Process.Start(fname);
	        }

	        var lims_folder = set.LimsFolderCsv;

			// No LIMS folder configured means the export ends after the local file.
			if (string.IsNullOrEmpty(lims_folder))
			{
				return;
			}

			var lims_user = set.LimsUserCsv;
			var lims_password = set.LimsUserPasswordCsv;

			try
			{
                if (!Directory.Exists(lims_folder))
                {
                    Directory.CreateDirectory(lims_folder);
                }
                // Copies under the same file name and overwrites an existing one; on failure the
                // copy is retried with the configured LIMS credentials, and only a second failure
                // is logged.
                File.Copy(fname, Path.Combine(lims_folder, Path.GetFileName(fname)), true);
			}
			catch
			{
				try
				{
					using (var impersonation = new Impersonation(lims_user, lims_password, null))
					{
						File.Copy(fname, Path.Combine(lims_folder, Path.GetFileName(fname)), true);
					}
				}
				catch
				{
					log.Error(String.Format(Resources.ErrorCopyToLims, fname, lims_folder));
				}
			}
		}

	    /// <summary>
	    /// Chooses and orders the peaks for the peaks table. The Permanent variants order by
	    /// retention time. The AllPeaks variants drop peaks without Points, because they order by
	    /// Points.Top.Time. Unlisted filters order by ordinal number and then by retention time.
	    /// </summary>
	    private static IEnumerable<Peak> GetFilteredPeaks(IEnumerable<Peak> peaks, PeakFilter peakFilter)
	    {
	        switch (peakFilter)
	        {
	            case PeakFilter.All:
                    return peaks.OrderBy(p => p.Retention.Time.Value);
                case PeakFilter.Permanent:
                    return peaks.Where(p => p.IsPermanent).OrderBy(p => p.Retention.Time.Value);
                case PeakFilter.PermanentConcNotZero:
                    return peaks.Where(p => p.IsPermanent && p.Calculation.Concentration.Value > 0).OrderBy(p => p.Retention.Time.Value);
                case PeakFilter.AllPeaks:
                    return peaks.Where(p => p.Points != null).OrderBy(p => p.Points.Top.Time);
                case PeakFilter.PeaksConcNotZero:
                    return peaks.Where(p => p.Points != null && p.Calculation.Concentration.Value > 0).OrderBy(p => p.Points.Top.Time);
	            default:
                    return peaks.OrderBy(p => p.OrdinalNumber).ThenBy(p => p.Retention.Time.Value);
	        }
	    }

	    /// <summary>
	    /// One "name, separator, value" line per extra in the Input group of the chromatogram. The
	    /// extra named somePassportField is left out.
	    /// </summary>
	    private string UserParams(PluginData data)
		{
			var res = string.Empty;
			foreach (var e in data.Package.Chromatogram.Extras.Where(e => e.Group == "Input"))
			{
                if (e.Name == "somePassportField")
                {
                    continue;
                }
                res += e.Name + _separator + e.Value + "\n"; 
			}
            
            return res;
		}

		/// <summary>
		/// Returns nothing when points export is chosen. Otherwise it writes one header row of
		/// exported parameter names, then one row per filtered peak of each integrable channel.
		/// Every cell, including the last, is followed by the separator.
		/// </summary>
		private string PeaksTable(PluginData data, Export2CSVSettings set)
		{
            if (set.IsExportPointsCsv)
            {
                return string.Empty;
            }

			var res = string.Empty;
			
			// If deserialization fails, this is an empty list, which gives a header and rows that
			// are only line breaks.
			var headerParams = LoadFromString(set.PeakParamsCsv);

			foreach (var param in headerParams.Where(peakParam => peakParam.IsExport))
			{
                res += param.Name + _separator;
			}

		    res += Environment.NewLine;
						
			foreach (var channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
			{
				string res2 = string.Empty;
				var filteredPeaks = GetFilteredPeaks(channel.Peaks, _peakFilter);
				foreach (var peak in filteredPeaks)
				{
					foreach (var param in headerParams.Where(p => p.IsExport))
					{
						string value = GetParam(param, channel, peak, data.Package.Chromatogram.Purpose);
					    
						res2 += value + _separator;
					}
					res2 += Environment.NewLine;
				}
				res += res2;
			}

			return res;
		}

        /// <summary>
        /// Returns nothing unless group export is enabled. Otherwise it lists, per integrable
        /// channel, each group with the sum of concentration and area of its peaks. A group name
        /// found in two channels therefore gives two rows.
        /// </summary>
        private string GroupsTable(PluginData data, Export2CSVSettings set)
        {
            if (!set.IsExportGroupsCsv)
            {
                return string.Empty;
            }

            var res = Resources.ParamGroup + _separator + Resources.ParamConcentration + _separator + Resources.ParamArea + Environment.NewLine;

            foreach (var channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                // Writes back into the model: a peak with no group becomes a group of its own,
                // keyed by its name.
                foreach (var peak in channel.Peaks.Where(p => String.IsNullOrEmpty(p.Group)))
                {
                    peak.Group = peak.Name;
                }
            }

            foreach (var channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                foreach (var grouppedPeaks in channel.Peaks.GroupBy(p => p.Group).ToList())
                {
                    var group = grouppedPeaks.Key;
                    var conc = grouppedPeaks.Sum(g => g.Calculation.Concentration.Value);
                    var area = grouppedPeaks.Sum(g => g.Calculation.Area);

                    // Concentration and area use the default ToString, so they follow the current
                    // culture rather than a configured format.
                    res += group + _separator + conc.ToString() + _separator + area.ToString() + Environment.NewLine;
                }
            }

            return res;
        }

        /// <summary>
        /// Returns nothing unless points export is enabled. For each integrable channel it writes
        /// name and frequency lines, one "time, value" line per sample, and a dashed divider.
        /// </summary>
        private string PointsTable(PluginData data, Export2CSVSettings set)
        {
            if (!set.IsExportPointsCsv)
            {
                return string.Empty;
            }

		    var res = string.Empty;
            foreach (var channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                var i = 1;
                var freq = channel.Samples.Frequency;
                res += Resources.ParamChannel + _separator + channel.Name + Environment.NewLine;
                res += Resources.ParamFreq + _separator + freq.ToString() + Environment.NewLine;

                foreach (var p in channel.Samples.Data)
                {
                    // Time of sample i is (i-1)/(freq*60), so the first sample is at 0; with freq
                    // 10, sample 601 gives 600/600 = 1.
                    var time = (i - 1) / (freq * 60);
                    res += time.ToString() + _separator + p.ToString() + Environment.NewLine;
                    i++;
                }

                res += "--------------------" + Environment.NewLine;
            }

            return res;
        }

		/// <summary>
		/// Maps a parameter id to one text cell. Text fields are read directly from the peak,
		/// channel or concentration. Numeric calculation fields go through GetParamValue, which
		/// uses the parameter's format string. Unknown ids give an empty cell.
		/// </summary>
		private string GetParam(PeakParam peakParam, Channel channel, Peak peak, ChromatogramPurpose purpose)
		{
			var core = peak.CalibrationFunc as ICalibrationStatistics;
			// RSD and R2 come from the calibration statistics only when the calibration function
			// exposes them; otherwise they are 0. A NaN determination also becomes 0.
			double rsd = core != null ? core.Statistics.RelativeStandardDeviation : 0;
			double r2 = core != null && !Double.IsNaN(core.Statistics.Determination)
							? core.Statistics.Determination
							: 0;
			
			var id = peakParam.Id;
			
			switch (id)
			{
				case "OrdinalNumber":
					return peak.OrdinalNumber.ToString(CultureInfo.CurrentCulture);

				case "Name":
					return peak.Name;

				case "Group":
					return peak.Group;

				case "Detector":
					return channel.Name;

				case "Time":
					// Empty when the peak has no Points, because the top time is read from them.
					return peak.Points != null ? peak.Points.Top.Time.ToString(peakParam.Format) : string.Empty;

				case "Index":
					return GetParamValue("Index", peak, peakParam.Format, purpose);

				case "Area":
                    return GetParamValue("Area", peak, peakParam.Format, purpose);
				
                case "AreaPercent":
                    return GetParamValue("AreaPercent", peak, peakParam.Format, purpose);
				
                case "Height":
                    return GetParamValue("Height", peak, peakParam.Format, purpose);
				
                case "HeightPercent":
				    return GetParamValue("HeightPercent", peak, peakParam.Format, purpose);
				
                case "Function":
					var r = PluginHelper.Convert(peak.CalibrationFunc);

					return (string)r;
				
                case "Multiplier":
					// Multiplier uses the invariant culture, while OrdinalNumber above uses the
					// current culture.
					return peak.Concentration.Multiplier.ToString(CultureInfo.InvariantCulture);
				
                case "ConcentrationStandard":
					// Reads the concentration through a DeltaValue cast and formats its Value with
					// the parameter's format.
					return ((DeltaValue)peak.Concentration).Value.ToString(peakParam.Format);
				
                case "Concentration":
					return GetParamValue("Concentration", peak, peakParam.Format, purpose);

                case "Unit":
					return peak.Concentration.Unit;
			
                case "Plates":
					return GetParamValue("Plates", peak, peakParam.Format, purpose);

                case "PlatesPerMeter":
					return GetParamValue("PlatesPerMeter", peak, peakParam.Format, purpose);

                case "Resolution":
					return GetParamValue("Resolution", peak, peakParam.Format, purpose);

				case "Asymmetry":
					return GetParamValue("Asymmetry", peak, peakParam.Format, purpose);

				case "Width":
					return GetParamValue("Width", peak, peakParam.Format, purpose);

				case "RSD":
					return rsd.ToString(peakParam.Format);

				case "R2":
					return r2.ToString(peakParam.Format);

                case "CalcAccuracy":
                    return GetParamValue("CalcAccuracy", peak, peakParam.Format, purpose);

                case "CalcAccuracyPercent":
                    return GetParamValue("CalcAccuracyPercent", peak, peakParam.Format, purpose);

                case "CalcRange":
                    return GetParamValue("CalcRange", peak, peakParam.Format, purpose);

                case "CalcRangePercent":
                    return GetParamValue("CalcRangePercent", peak, peakParam.Format, purpose);

				case "Number0":
					return GetParamValue("Number0", peak, peakParam.Format, purpose);
						
				case "Number1":
					return GetParamValue("Number1", peak, peakParam.Format, purpose);
						
				case "Number2":
					return GetParamValue("Number2", peak, peakParam.Format, purpose);
						
				case "Number3":
					return GetParamValue("Number3", peak, peakParam.Format, purpose);
						
				case "Number4":
					return GetParamValue("Number4", peak, peakParam.Format, purpose);
						
				case "Number5":
					return GetParamValue("Number5", peak, peakParam.Format, purpose);
						
				case "Number6":
					return GetParamValue("Number6", peak, peakParam.Format, purpose);
						
				case "Number7":
					return GetParamValue("Number7", peak, peakParam.Format, purpose);
						
				case "Number8":
					return GetParamValue("Number8", peak, peakParam.Format, purpose);
						
				case "Number9":
					return GetParamValue("Number9", peak, peakParam.Format, purpose);
						
				default:
					return String.Empty;
			}
		}
		
		/// <summary>
		/// Adds the chosen field over the selected peaks and divides by how many were counted.
		/// Example: averaging two parallel peaks with areas 10 and 20 gives 30 / 2 = 15. With no
		/// peak counted, the result is 0.
		/// </summary>
		private string GetParamValue(string key, Peak peak, string format, ChromatogramPurpose purpose)
		{
			var parallelPeaks = GetParallelPeaks(peak, purpose);
			
			int count = 0;
			double value = 0d;
		    
            // Without averaging, a calibration (permanent) peak is read from the first parallel
            // peak, which the ordering in GetParallelPeaks makes this analysis's own match; with
            // averaging, every parallel peak of a permanent peak, including other runs, is summed
            // and divided by the count; a non-permanent peak is always read from itself.
            var peaksResult = !_isAverage || !peak.IsPermanent
                ? new List<Peak> {!peak.IsPermanent ? peak : parallelPeaks.Select(parallelPeak => parallelPeak.Peak).FirstOrDefault()}
                : parallelPeaks.Select(parallelPeak => parallelPeak.Peak).ToList();

            foreach (var p in peaksResult)
			{
				// Null entries, such as a parallel slot with no peak or no parallel peaks at all,
				// are skipped and not counted.
				if (p == null) continue;
				try
				{
					switch (key)
					{
						case "Index":
							value += p.Calculation.Index;
							break;

						case "Area":
							value += p.Calculation.Area;
							break;

						case "AreaPercent":
							value += p.Calculation.AreaPercent;
							break;

						case "Height":
							value += p.Calculation.Height;
							break;

						case "HeightPercent":
							value += p.Calculation.HeightPercent;
							break;

						case "Concentration":
							value += p.Calculation.Concentration.Value;
							break;

						case "Plates":
							value += p.Calculation.Plates;
							break;

						case "PlatesPerMeter":
							value += p.Calculation.PlatesPerMeter;
							break;

						case "Resolution":
							value += p.Calculation.Resolution;
							break;

						case "Asymmetry":
							value += p.Calculation.Asymmetry;
							break;

						case "Width":
							value += p.Calculation.Width;
							break;

						case "SignalNoise":
							value += p.Calculation.SignalNoise;
							break;

						case "Number0":
							value += p.Doubles.Value0;
							break;

						case "Number1":
							value += p.Doubles.Value1;
							break;

						case "Number2":
							value += p.Doubles.Value2;
							break;

						case "Number3":
							value += p.Doubles.Value3;
							break;

						case "Number4":
							value += p.Doubles.Value4;
							break;

						case "Number5":
							value += p.Doubles.Value5;
							break;

						case "Number6":
							value += p.Doubles.Value6;
							break;

						case "Number7":
							value += p.Doubles.Value7;
							break;

						case "Number8":
							value += p.Doubles.Value8;
							break;

						case "Number9":
							value += p.Doubles.Value9;
							break;
					}
				}
				catch
				{
					value += 0;
				}
				// Counted even when reading the field threw or the key matched no case, so such a
				// peak adds 0 but still lowers the average.
				count++;
			}
			var finalValue = count == 0 ? value : (value / count);
			
			return finalValue.ToString(format);

		}
		
		private static IEnumerable<PeakTuple> GetParallelPeaks(Peak peak, ChromatogramPurpose purpose, Channel chan = null, ChromatogramPackage pack = null)
		{
			// Peaks that are not permanent have no parallel counterparts, so an empty set is
			// returned.
			if (peak == null || !peak.IsPermanent) return new PeakTuple[0];
			
			// Owner channel and package are looked up from the peak unless passed in; without
			// both, there are no parallel peaks.
			var channel = chan ?? peak.FindOwner<Channel>();
			var package = pack ?? peak.FindOwner<ChromatogramPackage>();
			if (package == null || channel == null) return new PeakTuple[0];
            // Sort order: the package's current chromatogram first (false sorts before true), then
            // entries that have a peak, then newer analysis dates.
            return PeakTuple.ParallelPeaks(peak, channel, package, purpose)
                .OrderBy(a => a.Chromatogram != package.Chromatogram)
                .ThenBy(a => a.Peak == null)
                .ThenByDescending(a => a.Chromatogram.AnalyseDate)
                .ToArray();
		}
		
		/// <summary>
		/// Fills the placeholders in the configured file name. Invalid file-name characters in user
		/// and sample name are replaced by "_" (for example "A/B" becomes "A_B"), and a null user
		/// or sample name becomes empty. The extension and folder are added by Run.
		/// </summary>
		private static string GetFileOutput(PluginData data, Export2CSVSettings set)
		{
			return set.OutputFileCsv
				.Replace("%AnalysisDate%", string.Format("{0:yyyy-MM-dd HH-mm-ss}", data.Package.Chromatogram.AnalyseDate))
				.Replace("%User%", string.Join("_", (data.Package.Chromatogram.User ?? "").Split(Path.GetInvalidFileNameChars())))
				.Replace("%SampleName%", string.Join("_", (data.Package.Chromatogram.Sample.Name ?? "").Split(Path.GetInvalidFileNameChars())))
				.Replace("%Number%", data.Package.Chromatogram.Number.ToString());
		}
		
		/// <summary>
		/// Settings store the peak parameter list as a Base64 serialized string. Any
		/// deserialization error yields an empty list instead of failing the export.
		/// </summary>
		private static ObservableCollection<PeakParam> LoadFromString(string value)
		{			
			try
			{
				var settings = Serializer.DeserializeFromBase64String<ObservableCollection<PeakParam>>(value);
				
				return settings;
			}
			catch (Exception)
			{
				return new ObservableCollection<PeakParam>();
			}
		}
	}
}
