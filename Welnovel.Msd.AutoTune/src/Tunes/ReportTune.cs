/*
 * Measures a configured list of report masses and a full spectrum, works out peak figures for each
 * mass, and turns them into a report. Run calls Run1, which resets Data to one entry per
 * configured mass and sets up the web display. It then sets the calibration gas, scans a narrow
 * window around each mass, scans the range 50 to 660, and lets Calc fill Data from the stored
 * spectrum before filling the table. Data.Masses, Settings.Masses and the scan indices of the
 * first method are used as parallel lists, so their counts and order must agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Msd.AutoTune.Tests;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;

namespace Welnovel.Msd.AutoTune.Tunes
{
	public class ReportTune : QueueItem
	{
		private readonly LeakTest _leakTest = new LeakTest();
		private readonly ReportData _data = new ReportData();

		public override string Name
		{
			get { return Resources.ReportTune; }
		}

		private ReportSettings _settings;


		public ReportSettings Settings
		{
			get { return _settings; }
			// Assigning null installs new ReportSettings(true), so the constructor's null
			// assignment leaves the settings at their defaults.
			set { SetProperty(ref _settings, value ?? new ReportSettings(true)); }
		}

		private string _result;

		public string Result
		{
			get { return _result; }
			private set { SetProperty(ref _result, value); }
		}

		private Welnovel.Msd.Communication.Scanning.ScanBuilded _scanBuilded;

		public Welnovel.Msd.Communication.Scanning.ScanBuilded ScanBuilded
		{
			get { return _scanBuilded; }
			private set { _scanBuilded = value; RaisePropertyChanged("ScanBuilded"); }
		}

		public ReportData Data
		{
			get { return _data; }
		}

		public ReportTune()
		{
			// set default value
			Settings = null;
		}

		/// <summary>
		/// Takes the strongest centroid in the window as the mass and the centroid nearest to that
		/// mass + 1 as its isotope. With a spectrum maximum of 2000 (normFactor 0.05), a peak of
		/// 1000 at 69 and 10 at 70, this gives RelIntensity 50 and an isotope RelIntensity of 1. An
		/// empty window leaves the mass unchanged.
		/// </summary>
		private static void CalcMass(Centroid[] centroids, double normFactor, ReportMass mass)
		{
			if (centroids.Length == 0)
			{
				return;
			}

			var maxCentroid = centroids.OrderBy(centroid => centroid.Value).Last();
			mass.Mass = maxCentroid.Mass;
			mass.AbsIntensity = maxCentroid.Value;
			mass.RelIntensity = maxCentroid.Value * normFactor; // gas intensity = 100%

			var isotopeMass = maxCentroid.Mass + 1;
			// If nothing lies closer to mass + 1, the main peak itself is chosen as the isotope.
			var isotopeCentroid = centroids.OrderBy(centroid => Math.Abs(isotopeMass - centroid.Mass)).First();
			mass.Isotope.Mass = isotopeCentroid.Mass;
			mass.Isotope.AbsIntensity = isotopeCentroid.Value;
			mass.Isotope.RelIntensity = isotopeCentroid.Value / mass.AbsIntensity * 100;
		}

		private void Calc()
		{
			if (ScanBuilded == null)
			{
				return;
			}

			var centroids = ScanBuilded.Centroids.ToArray();
			if (centroids.Length == 0)
			{
				return;
			}

			// Scales intensities against the strongest centroid of the whole spectrum; a maximum
			// of 4000 gives 0.025.
			var normFactor = 100f / centroids.Max(centroid => centroid.Value);
			for (var i = 0; i < Data.Masses.Count; i++)
			{
				var mass = Data.Masses[i];

				// Half-open window of 5 around each configured mass, matching the width used for
				// the per-mass scans in Run1.
				var minMass = Settings.Masses[i] - 2.5;
				var maxMass = Settings.Masses[i] + 2.5;
				CalcMass(
					centroids.Where(centroid => minMass <= centroid.Mass && centroid.Mass < maxMass).ToArray(),
					normFactor, mass);
				// Height and width come from the narrow per-mass scan kept during Run1, not from
				// the full spectrum.
				var partialScanBuilded = mass.ScanBuilded;
				if (partialScanBuilded != null)
				{
					var info = partialScanBuilded.CalcPeakInfo();
					mass.Height = info.Height;
					mass.Width = info.Width50;
				}
			}
		}

		public string GenerateReport(QueueState state)
		{
			return ReportGenerator.Generate(this, state);
		}

		internal bool Run1(QueueState state, Action checkCancellation, IEvent web)
		{
			Result = null;
			ScanBuilded = null;

			Data.Clear(Settings.Masses.Count);

			#region web.InitLayout, web.InitGraph, web.InitTable

			var numMasses = Settings.Masses.Count;
			// Builds 3n indices; for n = 3 this is 0,1,2,3,3,3,4,4,4, where n is the spectrum
			// graph and n + 1 the table set up below.
			var graphIndices = new List<int>(numMasses * 3);
			graphIndices.AddRange(Enumerable.Range(0, numMasses));
			graphIndices.AddRange(Enumerable.Repeat(numMasses, numMasses));
			graphIndices.AddRange(Enumerable.Repeat(numMasses + 1, numMasses));
			web.InitLayout((uint)numMasses, graphIndices.Select(i => (uint)i).ToArray());
			for (var i = 0; i < numMasses; i++)
			{
				web.InitGraph((uint)i, "m/z", "", string.Format("{0}", Settings.Masses[i]));
			}
			web.InitGraph((uint)numMasses, "m/z", "%", "");
			web.InitTable((uint)(numMasses + 1),
				"mass1", "absIntensity1", "relIntensity1",
				"mass2", "absIntensity2", "relIntensity2");

			#endregion

			// set calibration gas
			state.SetCalibrationGas(checkCancellation);

			#region Scanning for Each Mass

			{
				// Each window is 5 wide and centred on the mass; its duration is that width
				// divided by the slow scan rate.
				var methodMassWidth = 5d; // Procedure Method | Peak width
				var method = Method.Create(
					Settings.Masses.Select(mass => new MethodScan
						{
							MinMass = mass - methodMassWidth / 2,
							MaxMass = mass + methodMassWidth / 2,
							Duration = methodMassWidth * 1/*scan*/ / state.Tune.SlowScanRate
						})
				);
				Log.Instance.Info("METHOD:" + Environment.NewLine + method, new object[0]);

				// The method repeats 5 times; count drops each time scan index 0 arrives, so only
				// scans from the fifth pass are stored and shown.
				var count = 5;
				if (!state.Msd.SendMethodAndScan(method, state.Tune, state.Noise,
						writableMethod =>
						{
							foreach (var segment in writableMethod.Segments)
							{
								segment.NumRepeats = (uint)count;
							}
						},
						scanBuilded =>
						{
							if (scanBuilded.ScanIndex == 0)
							{
								--count;
							}
							if (count > 0)
							{
								return;
							}

							// The scan index selects the Data entry, which relies on the segments
							// following Settings.Masses order.
							Data.Masses[scanBuilded.ScanIndex].ScanBuilded = scanBuilded.Clone();
							web.UpdateGraph((uint)scanBuilded.ScanIndex, false,
								Render.Intensities(scanBuilded, 255u),
								Render.Info(scanBuilded.CalcPeakInfo().ToString(), 255u));
						}, 5000, false))
				{
					// On a failed scan Run1 stops, leaving Result null and Data only partly
					// filled.
					return false;
				}
			}
			Data.RaiseMassesChanged();
			#endregion

			#region Scanning for TIC

			{
				var method = Method.Create(new MethodScan
					{
						MinMass = 50,
						MaxMass = 660,
						Duration = 610 * 1/*scan*/ / state.Tune.SlowScanRate
					});

				// Decrementing before the test discards the first of the two scans and keeps the
				// second.
				var count = 2;
				if (!state.Msd.SendMethodAndScan(method, state.Tune, state.Noise,
						writableMethod =>
						{
							foreach (var segment in writableMethod.Segments)
							{
								segment.NumRepeats = (uint)count;
							}
						},
						scanBuilded =>
						{
							if (--count > 0)
							{
								return;
							}

							ScanBuilded = scanBuilded.Clone();
							var graph = Render.Centroids(scanBuilded.Centroids, 255u);

							if (graph.Ys.Length > 0)
							{
								graph.Labels = new string[graph.Ys.Length];
								// Rescales so the tallest centroid reads 100 and labels only those
								// above 1%; the other labels stay null.
								var norm = graph.Ys.Max() / 100;
								for (var i = 0; i < graph.Ys.Length; ++i)
								{
									graph.Ys[i] /= norm;
									if (graph.Ys[i] > 1)
									{
										graph.Labels[i] = graph.Ys[i].ToString("f0");
									}
								}
								web.UpdateGraph((uint)Settings.Masses.Count, false, graph);
							}
						}, 20000, false))
				{
					return false;
				}
			}
			#endregion

			#region Calc

			// Calc reads the full-range spectrum stored in ScanBuilded above.
			Calc();
			foreach (var mass in Data.Masses)
			{
				// Adds one table row per mass, with the main peak and its isotope side by side.
				web.UpdateTable((uint)(Settings.Masses.Count + 1), true,
					new TableCell { Value = mass.Mass.ToString("f2") },
					new TableCell { Value = mass.AbsIntensity.ToString("g3") },
					new TableCell { Value = mass.RelIntensity.ToString("f1") },
					new TableCell { Value = mass.Isotope.Mass.ToString("f2") },
					new TableCell { Value = mass.Isotope.AbsIntensity.ToString("g3") },
					new TableCell { Value = mass.Isotope.RelIntensity.ToString("f1") });
			}

			#endregion

			return true;
		}

		/// <summary>
		/// Scans the report masses and the spectrum, then writes the tune report; Result is its path.
		/// </summary>
		protected override bool Run(QueueState state, Action checkCancellation)
		{
			if (!Run1(state, checkCancellation, state.Msd.WebEvent))
				return false;
			// Result is set only after Run1 succeeds.
			Result = GenerateReport(state);
			return true;
		}
	}
}
