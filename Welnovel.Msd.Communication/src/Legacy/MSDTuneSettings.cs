/*
 * Loads the latest tune saved for an instrument serial number from an XML file and turns it into a
 * Tune. MSDTuneSettings is the deserialized form: a list of named string parameters with typed
 * read and write helpers. MSDTuneSettingsStorage finds the file, deserializes it, reads each known
 * parameter with a fallback default, and refits three-coefficient detector data as a log-log
 * polynomial.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Logger;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.Communication.Legacy
{
	public class MSDTuneSettings
	{
		private MSDTuneInfo _info;

		private List<MSDTuneParameter> _parameters;

		public MSDTuneInfo Info
		{
			get
			{
				return _info;
			}

			set
			{
				// A null assignment, including the constructor's, becomes an empty instance, so
				// Info is never null after construction.
				_info = value ?? new MSDTuneInfo();
			}
		}

		public MSDTuneType Type { get; set; }

		[XmlArrayItem("SimplePersistentParameter")]
		public List<MSDTuneParameter> Parameters
		{
			get
			{
				return _parameters;
			}

			set
			{
				// Same null substitution as Info, so the Find calls in the helpers never run on a
				// null list.
				_parameters = value ?? new List<MSDTuneParameter>();
			}
		}

		public string Comment { get; set; }

		/// <summary>
		/// Uses the first exact name match; a missing name or a value that fails invariant parsing
		/// yields defaultValue, so "1.5" gives 1.5 but "1,5" gives the default.
		/// </summary>
		public double GetParameterAsDouble(string name, double defaultValue)
		{
			var parameter = Parameters.Find(p => p.Name == name);
			if (parameter == null)
			{
				return defaultValue;
			}

			double value;
			if (!Double.TryParse(parameter.Val, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return defaultValue;
			}

			return value;
		}

		public void SetParameterAsDouble(string name, double value)
		{
			var parameter = Parameters.Find(p => p.Name == name);
			if (parameter == null)
			{
				// Unknown names are rejected rather than added, so only parameters already present
				// can be written.
				throw new ArgumentOutOfRangeException("name");
			}

			parameter.Val = value.ToString(CultureInfo.InvariantCulture);
		}

		public double[] GetParameterAsDoubles(string name, double[] defaultValues)
		{
			var parameter = Parameters.Find(p => p.Name == name);
			if (parameter == null)
			{
				return defaultValues;
			}

			if (parameter.Val == null)
			{
				return defaultValues;
			}

			// Splitting on single spaces turns doubled spaces or an empty Val into empty entries,
			// which fail to parse and end in the defaults.
			var values = parameter.Val.Split(' ');
			var result = new double[values.Length];
			int i = 0;
			for (; i < values.Length; i++)
			{
				if (!Double.TryParse(values[i], NumberStyles.Float, CultureInfo.InvariantCulture, out result[i]))
				{
					break;
				}
			}

			if (i >= values.Length)
			{
				return result;
			}

			// The second pass reparses every entry with ru-RU, whose decimal separator is a comma,
			// overwriting result; "1,5 2,5" fails the first pass and gives {1.5, 2.5} here.
			i = 0;
			for (; i < values.Length; i++)
			{
				if (!Double.TryParse(values[i], NumberStyles.Float, CultureInfo.GetCultureInfo("ru-RU"), out result[i]))
				{
					break;
				}
			}

			if (i < values.Length)
			{
				return defaultValues;
			}

			return result;
		}

		public void SetParameterAsDoubles(string name, IEnumerable<double> values)
		{
			var parameter = Parameters.Find(p => p.Name == name);
			if (parameter == null)
			{
				throw new ArgumentOutOfRangeException("name");
			}

			// Writes the invariant single-space form that the first pass of GetParameterAsDoubles
			// reads back.
			parameter.Val = String.Join(" ", values.Select(item => item.ToString(CultureInfo.InvariantCulture)));
		}

		internal MSDTuneSettings()
		{
			// Goes through the setters so both start as empty objects.
			Info = null;
			Parameters = null;
		}
	}

	internal static class MSDTuneSettingsStorage
	{
		private static double[] Convert(double[] coeffs)
		{
			// Input of any other length, including the empty default, passes through unchanged.
			if (coeffs.Length != 3)
				return coeffs;

			List<KeyValuePair<Double, Double>> values = new List<KeyValuePair<Double, Double>>(1000);
			// The step is read from Capacity, which stays 1000 because i runs 10000, 14990, ...
			// 4995010, exactly 1000 points; changing the initial capacity changes the sampling.
			for (double i = 10000; i < 5000000; i += 4990000.0 / values.Capacity)
			{
				// Each point pairs ln(i) with ln(c0 * i^c1 + c2), sampling the power curve in
				// log-log space before the fit.
				values.Add(new KeyValuePair<Double, Double>(Math.Log(i), Math.Log(coeffs[0] * Math.Pow(i, coeffs[1]) + coeffs[2])));
			}
			return Polynomial.CalcCoeffs(values, 2, false);
		}

		private static Tune Convert(MSDTuneSettings tune)
		{
			// Each field takes its listed default when the parameter is missing or unparsable;
			// polarity is cast to SByte.
			return new Tune
			{
				IonizationPolarity = (SByte)tune.GetParameterAsDouble("IonisationPolarity", 1),

				FastResolutionIntercept = tune.GetParameterAsDouble("FastResolutionIntercept", 0),
				SlowResolutionIntercept = tune.GetParameterAsDouble("SlowResolutionIntercept", 0),

				FastMassIntercept = tune.GetParameterAsDouble("FastMassIntercept", 0),
				SlowMassIntercept = tune.GetParameterAsDouble("SlowMassIntercept", 0),

				ResolutionSlope = tune.GetParameterAsDouble("ResolutionSlope", 0),
				MassSlope = tune.GetParameterAsDouble("MassSlope", 1),

				FastScanRate = tune.GetParameterAsDouble("FastTuneScanRate", 3000),
				SlowScanRate = tune.GetParameterAsDouble("SlowTuneScanRate", 100),

				IonOffsetMax = tune.GetParameterAsDouble("IonOffset_1050", -3),
				IonOffsetMin = tune.GetParameterAsDouble("IonOffset_1", -3),

				MaxMass = tune.GetParameterAsDouble("MaxMass", 1200),

				DetectorGain = tune.GetParameterAsDouble("DetectorGain", 100000),
				DetectorCoeffs = Convert(tune.GetParameterAsDoubles("MultiplierCoeffs_Voltage_Gain", new Double[0])),

				TransferLineTemperature = tune.GetParameterAsDouble("TransferlineTemperature", 125),
				IonSourceTemperature = tune.GetParameterAsDouble("SourceTemperature", 125),
				PrefilterOffset = tune.GetParameterAsDouble("PrefilterOffset", 0),

				Lens3Voltage = tune.GetParameterAsDouble("Lens3Voltage", -25),
				Lens2Voltage = tune.GetParameterAsDouble("Lens2Voltage", -8),
				Lens1Voltage = tune.GetParameterAsDouble("Lens1Voltage", -25),
				ElectronLensVoltage = tune.GetParameterAsDouble("ElecLensVoltage", 15),

				EmissionCurrent = tune.GetParameterAsDouble("EmissionCurrent", 100),
				ElectronEnergy = tune.GetParameterAsDouble("ElectronEnergy", 70)
			};
		}

		public static Tune GetLastTune(string serialId, ILogWriter log)
		{
			// Checked outside the try block, so a null serial number throws instead of being
			// logged.
			if (serialId == null)
			{
				throw new ArgumentNullException("serialId");
			}

			var rootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnovel\\Tuner\\TuneSettings", serialId);
			try
			{
				// Names are probed in this order and the first existing file wins.
				var filenames = new[] { "Текущая настройка", "Current tune" };
				var filepaths = filenames.Select(filename => Path.Combine(rootPath, filename + ".xml"));
				var fullPath = filepaths.Where(File.Exists).FirstOrDefault();
				if (fullPath == null)
				{
					return null;
				}

				var model = Serializer.DeserializeFromXml<MSDTuneSettings>(fullPath);
				return Convert(model);
			}
			catch (Exception ex)
			{
				// Any read or deserialization failure is logged and returned as null, like a
				// missing file.
				log.Error(ex);
			}

			return null;
		}
	}
}
