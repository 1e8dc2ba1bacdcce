/*
 * Clamps mass-spectrometer method parameters into fixed limits in place, mostly as extension
 * methods over scans, settings, gas reagent flow, isotherms and TIC entries. The segment-level
 * MakeValid walks each segment's scans and, for each scan, first clamps its elementary scans and
 * then checks its settings file. The settings check first normalises polarity and then looks up
 * settings for that polarity.
 */
using System;

using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using System.Linq;

namespace Welnovel.A4MSD.Model.Utils
{
	public static class Validation
	{
		/// <summary>
		/// Returns false when min exceeds max, so an inverted range accepts nothing; both bounds
		/// are inclusive.
		/// </summary>
		public static bool InRange<T>(this T value, T min, T max) where T : IComparable
		{
			if (min.CompareTo(max) > 0)
				return false;

			if (value.CompareTo(min) < 0)
				return false;

			if (value.CompareTo(max) > 0)
				return false;

			return true;
		}

		public static bool InArrayRange(this int value, int arraySize)
		{
			return value >= 0 && value < arraySize;
		}

		/// <summary>
		/// Touching endpoints count as intersecting: [1,3] and [3,5] gives true. The third test
		/// catches the second range lying wholly inside the first, e.g. [0,10] and [4,5].
		/// </summary>
		public static bool IsIntersect(double min, double max, double min2, double max2)
		{
			return InRange(min, min2, max2) || InRange(max, min2, max2) || InRange(min2, min, max);
		}

		/// <summary>
		/// An inverted range leaves the value unchanged instead of clamping.
		/// </summary>
		public static T MakeInRange<T>(this T value, T min, T max) where T : IComparable
		{
			if (min.CompareTo(max) > 0)
				return value;

			if (value.CompareTo(min) < 0)
				return min;

			if (value.CompareTo(max) > 0)
				return max;

			return value;
		}

		public static double MakeInRange(this double value, MinMax minMax)
		{
			return MakeInRange(value, minMax.Min, minMax.Max);
		}

		/// <summary>
		/// Проверка и корректировка массового диапазона для сканов
		/// </summary>
		/// <param name="isFastScan">быстрый ли скан</param>
		/// <param name="scanType">тип скана (может быть 1 в случае селективного сканирования)</param>
		/// <param name="scans">список сканов</param>
		public static void MakeValid(this bool isFastScan, int scanType, params ElementaryScan[] scans)
		{
			// The lower bound of the scan length depends on the scan's width.
			double maxScanLength = isFastScan ? 1.2500E-03 : 300;

			foreach (var s in scans)
			{
				// The width is taken before Mass and MassOrSimWidth are clamped below. Example
				// with scanType 2, Mass 100 and MassOrSimWidth 500: width 400, minimum length
				// 0.02.
				var curMassOrSimWidth = (scanType == 1 ? s.MassOrSimWidth : Math.Abs(s.Mass - s.MassOrSimWidth));
				var temp = curMassOrSimWidth / 20000;
				s.ScanLength = MakeInRange(s.ScanLength, temp, maxScanLength);

				s.Mass = MakeInRange(s.Mass, 1.0E+00, 1200);

				if (scanType == 1)
				{
					s.MassOrSimWidth = MakeInRange(s.MassOrSimWidth, 1.0E-01, isFastScan ? 1 : 10);
				}
				else
				{
					s.MassOrSimWidth = MakeInRange(s.MassOrSimWidth, 1.0E+00, 1200);
					// Keeps the end mass above the start. Mass 1200 with end 1200 becomes Mass
					// 1199 and end 1200.
					if (s.MassOrSimWidth <= s.Mass)
					{
						if (s.Mass >= 1200) s.Mass = 1199;
						s.MassOrSimWidth = s.Mass + 1;
					}
				}
			}
		}

		/// <summary>
		/// Проверка файлов настроек
		/// </summary>
		public static void MakeValidSettings(this int ionizationType, MSConfig config, params BaseSetupScan[] scans)
		{
			foreach (var setScans in scans)
			{
				setScans.PolarityType = MSDHelper.GetPolarityType(ionizationType, setScans.PolarityType);
				var settings = config.GetSettings(setScans.PolarityType, ionizationType);
				// A SettingsId not found among the settings for this polarity and ionization type
				// is cleared to null.
				if (!settings.Any(a => a.FileName == setScans.SettingsId))
				{
					setScans.SettingsId = null;
				}
			}
		}

		/// <summary>
		/// Проверка файлов настроек
		/// </summary>
		public static void MakeValidSettings(int ionizationType, MSConfig config, TSimChinaMode tSimChinaMode)
		{
			tSimChinaMode.PolarityType = MSDHelper.GetPolarityType(ionizationType, tSimChinaMode.PolarityType);
			var settings = config.GetSettings(tSimChinaMode.PolarityType, ionizationType);
			if (!settings.Any(a => a.FileName == tSimChinaMode.SettingsId))
			{
				tSimChinaMode.SettingsId = null;
			}

		}

		public static void MakeValid(IScanSettings gs, MSConfig config, params Segment[] segments)
		{
			foreach (var segment in segments)
			{
				foreach (var by in segment.Scans)
				{
					MakeValid(gs.IsFastScan, by.Type, by.ElementaryScans);

					MakeValidSettings(gs.IonizationType, config, by);
				}
			}
		}

		public static void MakeValidGasReagent(A4MSDSettings settings)
		{
			// Only CI ionization is checked. Other types keep their flow unchanged.
			if (settings.IonizationType == IonizationType.CI)
			{
				Action<double, double> func = (min, max) => settings.GasReagentFlow = MakeInRange(settings.GasReagentFlow, min, max);

				switch (settings.GasReagentType)
				{
					case GasReagentType.Methan:
						func(0.05, 3);
						break;

					case GasReagentType.IsoButan:
						func(0.05, 4.7);
						break;

					case GasReagentType.CO2:
						func(0.05, 3);
						break;

					case GasReagentType.Not:
						// With no reagent gas, the flow is forced to exactly 0.
						func(0, 0);
						break;

					default:
						throw new MSDException(String.Format("Неизвестный тип газа реагента {0}", settings.GasReagentType));
				}
			}
		}

		public static void MakeValid(MSConfig config, params Isoterm[] isoterms)
		{
			// The limits come from the direct-input type, and nothing is clamped when no direct
			// input is present.
			if (config.DirectInputPresent)
			{
				int type = config.DirectInputType;

				foreach (var i in isoterms)
				{
					i.Value = MakeInRange(i.Value, DirectInputRestrictions.GetValue(type));
					i.Speed = MakeInRange(i.Speed, DirectInputRestrictions.GetSpeed(type));
					i.Time = MakeInRange(i.Time, DirectInputRestrictions.GetTime(type));
				}
			}
		}

		public static void MakeValidUseTik(this BaseTikMode tikMode)
		{
			// A TIC flag with a null or empty list is switched off.
			if (tikMode.UseTik && (tikMode.Tik == null || !tikMode.Tik.Any()))
			{
				tikMode.UseTik = false;
			}
			if (tikMode.Tik != null)
			{
				foreach (var item in tikMode.Tik)
				{
					// Every entry that remains is forced to the Range scan type.
					item.Type = ScanType.Range;
				}
			}
		}
	}
}
