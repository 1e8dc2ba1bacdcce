/*
 * Converts A4MSDSettings into a DeviceMethod, computes analysis time, supplies default settings,
 * reports the mass range and checks a method against the instrument configuration. ToDeviceMethod
 * takes its segments from ModeConverter.GetClassicSegments, converts their scans through
 * MSDHelper.ToDeviceScans, then links original scan indexes to scan IDs. The check methods return
 * null when they find nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Properties;


namespace Welnovel.A4MSD.Model.Utils {
	public static class MSDSettingsHelper {
		/// <summary>
		/// Scan numbering restarts at 0 for each segment. One counter runs by ref through all setup
		/// scans, so setup scans with 2 and 3 elementary scans get group numbers 0–4. The
		/// classic-mode number is the 1-based position of the setup scan.
		/// </summary>
		static DeviceScan[] ToDeviceScans( Segment segment, ushort numSegment ) {
			int numScanInGroup = default( int );
			return segment.Scans.SelectMany( ( a, index ) => MSDHelper.ToDeviceScans( a, numSegment, (ushort)( index + 1 ), ref numScanInGroup ) ).ToArray();
		}

		public static DeviceMethod ToDeviceMethod( A4MSDSettings settings, double chromTime, bool haveDirectInput, Func<ScanConvertParam, double> scanLengthConverter ) {
			DeviceMethod result = new DeviceMethod();
			double analysisTime = GetAnalysisTime( settings, chromTime );
			result.AnalysisTime = analysisTime;
			if ( settings.OldVersion ) {
				result.IsCentroid = settings.ClassicMode.RegistrationType == 2; // Тип регистрации профиль или центроид
			} else {
				// The old format looks only at RegistrationType. The current format is also
				// centroid whenever ModeType is not 1.
				result.IsCentroid = settings.ModeType != 1 ||
									settings.ClassicMode.RegistrationType == 2; // Тип регистрации профиль или центроид
			}
			result.SamplesPerMass = 15;
			result.IonSourceTemperature = settings.IonSourceTemp; // Температура источника ионов, °C
			result.TransitionLineTemperature = settings.TransferLineTemp; // Температура переходной линии, °C
			result.CalibrationGas = settings.CalibrationGasType; // Тип калибровочного газа ППФК или Перфтортрибутиламин
			// ChemicalIonization is filled only for IonizationType 2 and stays null otherwise.
			if ( settings.IonizationType == 2 ) {
				result.ChemicalIonization = new DeviceChemicalIonization() {
					GasReagent = settings.GasReagentType,
					GasReagentInlet = settings.GasReagentInlet,
					GasReagentFlow = settings.GasReagentFlow
				};
			}
			// The isoterms are copied only when the caller reports direct input and the settings
			// enable it.
			if ( haveDirectInput && settings.DirectInput.IsUse ) {
				result.DirectInputIsoterms = settings.DirectInput.Isoterms.ToArray();
			}
			var segments = ModeConverter.GetClassicSegments( settings, analysisTime, scanLengthConverter );
			// Segment numbers are zero-based list positions. Emission current and gain stay null
			// unless the segment marks them as custom.
			result.Segments = segments.Select( ( a, numSegment ) =>
				new DeviceSegment() {
					BeginTime = a.BeginTime,
					EmissionCurrent = a.IsCustomEmissionCurrent ? (double?)a.EmissionCurrent : null,
					Gain = a.IsCustomGain ? (double?)a.Gain : null,
					IsCatodeOn = a.IsCatodeOn,
					Scans = ToDeviceScans( a, (ushort)numSegment )
				} ).ToArray();
			// This must run after Segments is assigned, because it reads every scan's indexes and
			// IDs.
			SetupMatchingIds( result );
			return result;
		}

		/// <summary>
		/// With AnalysisLengthType 1, the analysis time becomes double.MaxValue, and no isoterms
		/// are copied.
		/// </summary>
		public static DeviceMethod ToDeviceMethod( this A4MSDSettings settings ) {
			return ToDeviceMethod( settings, double.MaxValue, false, null );
		}

		/// <summary>
		/// Entry i of MatchingIds holds the sorted IDs of every device scan that lists original
		/// index i. A scan with no scans at all leaves the array empty.
		/// </summary>
		static void SetupMatchingIds( DeviceMethod deviceMethod ) {
			Dictionary<int, List<uint>> matchingIdsDict = new Dictionary<int, List<uint>>();
			foreach ( var scan in deviceMethod.Segments.SelectMany( a => a.Scans ) ) {
				foreach ( var index in scan.OriginalScanIndexes ) {
					List<uint> list;
					if ( !matchingIdsDict.TryGetValue( index, out list ) )
						matchingIdsDict[index] = list = new List<uint>();
					list.Add( MSDHelper.GetScanId( scan ) );
				}
			}
			var arr = matchingIdsDict.OrderBy( a => a.Key ).ToArray();
			// The fold starts at -1 and keeps each key only if it is one more than the previous
			// key. Keys 0, 1, 3 give 0, then 1, then -1, which throws the exception.
			if ( arr.Length > 0 )
				if ( arr.Select( a => a.Key ).Aggregate( -1, ( acc, c ) => c - acc == 1 ? c : -1 ) < 0 )
					throw new MSDException( "Ошибка в методике - индексы сканов имеют пропуск" );
			deviceMethod.MatchingIds = arr.Select( a => a.Value.OrderBy( b => b ).ToArray() ).ToArray();
		}

		/// <summary>
		/// Type 1 returns the chromatograph time passed in, type 3 the user length, and type 2 the
		/// direct-input program time. Any other value throws.
		/// </summary>
		public static double GetAnalysisTime( A4MSDSettings settings, double chromTime ) {
			switch ( settings.AnalysisLengthType ) {
			case 1:
				return chromTime;
			case 3:
				return settings.UserAnalysisLength;
			case 2:
				return GetDirectInputTime( settings.DirectInput );
			default:
				throw new MSDException( string.Format( "Неизвестный тип времени анализа {0}", settings.AnalysisLengthType ) );
			}
		}

		/// <summary>
		/// Adds the summed isoterm times divided by 60 to a ramp term. The ramp term is the sum of
		/// each |Value − previous Value| / Speed, with the first previous value set to 50, and it
		/// is divided by 60 only for Type 1. For Type 1 with Value 150, Speed 10, Time 120, the
		/// result is 120/60 + 10/60 ≈ 2.17. With no isoterms the result is 0.
		/// </summary>
		public static double GetDirectInputTime( DirectInput directInput ) {
			double time = 0;
			double pressureDelta = 0;
			bool isVacuum = directInput.Type == 1;
			double fromValue = isVacuum ? 50d : 50d;
			foreach ( Isoterm isoterm in directInput.Isoterms ) {
				pressureDelta += Math.Abs( isoterm.Value - fromValue ) / isoterm.Speed;
				fromValue = isoterm.Value;
				time += isoterm.Time;
			}
			return time / 60 + ( isVacuum ? pressureDelta / 60 : pressureDelta );
		}

		/// <summary>
		/// With these defaults, the time comes from chromTime, ToDeviceMethod marks the method as
		/// centroid, and there is one segment with no scans.
		/// </summary>
		public static A4MSDSettings DefaultSettings() {
			return new A4MSDSettings() {
				AnalysisLengthType = 1,
				UserAnalysisLength = 5,
				IonSourceTemp = 100,
				TransferLineTemp = 0,
				IonizationType = 1,
				GasReagentType = 0,
				GasReagentFlow = 0,
				GasReagentInlet = 1,
				CalibrationGasType = 3,
				ModeType = 1,
				DirectInput = DefaultDirectInput(),
				ClassicMode = DefaultClassicMode(),
				TSimChinaMode = DefaultTSimChinaMode()
			};
		}

		public static DirectInput DefaultDirectInput() {
			return new DirectInput {
				Type = 1,
				IsUse = false,
				Isoterms = new Isoterm[ 0 ]
			};
		}

		public static ClassicMode DefaultClassicMode() {
			return new ClassicMode() {
				RegistrationType = 2,
				Segments = new[] { DefaultSegment() }
			};
		}

		public static Segment DefaultSegment() {
			return new Segment() {
				Scans = new SetupScan[ 0 ]
			};
		}

		public static TSimMode DefaultTSimMode() {
			return new TSimMode() {
				Scans = new TSimScan[ 0 ],
				WishScanLength = 0.5
			};
		}

		public static TSimChinaMode DefaultTSimChinaMode() {
			return new TSimChinaMode() {
				MinSegmentLength = 0.008,
				SimLength = 0.5,
				PolarityType = 1,
				Tik = new SetupScan[ 0 ],
				Scans = new TSimChinaScan[ 0 ]
			};
		}

		/// <summary>
		/// Type 2 scans contribute Mass and MassOrSimWidth. Other scans contribute only Mass, and
		/// their SIM width is ignored.
		/// </summary>
		public static MethodInfo GetMethodInfo( A4MSDSettings settings ) {
			var segments = ModeConverter.GetClassicSegments( settings, double.MaxValue, null );
			double minMass = double.PositiveInfinity;
			double maxMass = double.NegativeInfinity;
			foreach ( var segment in segments ) {
				foreach ( var scan in segment.Scans ) {
					foreach ( var elscan in scan.ElementaryScans ) {
						if ( scan.Type == 2 ) {
							if ( elscan.Mass < minMass )
								minMass = elscan.Mass;
							if ( elscan.MassOrSimWidth > maxMass )
								maxMass = elscan.MassOrSimWidth;
						} else {
							if ( elscan.Mass < minMass )
								minMass = elscan.Mass;
							if ( elscan.Mass > maxMass )
								maxMass = elscan.Mass;
						}
					}
				}
			}

			// With no elementary scans the result is StartMass −∞ and EndMass +∞.
			return new MethodInfo(
				Math.Min( minMass, maxMass ),
				Math.Max( minMass, maxMass ) );
		}

		/// <summary>
		/// Проверяет методику на соответствие настрокам прибора
		/// </summary>
		/// <param name="deviceMethod">устройство методики</param>
		/// <param name="settings">текущие настройки шаблона</param>
		/// <param name="config">текущие настройки прибора</param>
		/// <returns>сообщение об ошибке</returns>
		public static string CheckDeviceMethod( DeviceMethod deviceMethod, A4MSDSettings settings, MSConfig config ) {
			// The length message comes first. An empty string means no problem was found.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			AddToStringBuilder( sb, CheckMethodLength( deviceMethod, settings, config ) );
			AddToStringBuilder( sb, CheckChinaScanLength( settings, config ) );
			return sb.ToString();
		}

		/// <summary>
		/// Applies only to ModeType 3. Each type 1 scan must match SimLength within 1e-6, and the
		/// first mismatch is returned.
		/// </summary>
		static string CheckChinaScanLength( A4MSDSettings settings, MSConfig config ) {
			if ( settings.ModeType != 3 )
				return null;
			Segment[] segments = ModeConverter.GetClassicSegments( settings, config.SessionTime, config.ScanConverter );
			foreach ( Segment segment in segments ) {
				foreach ( SetupScan scan in segment.Scans.Where( a => a.Type == 1 ) ) {
					double scanLength = ModeConverter.GetSetupScanLength( scan, settings.IsFastScan, config.ScanConverter );
					if ( Math.Abs( scanLength - settings.TSimChinaMode.SimLength ) > 1e-6 ) {
						return string.Format( Properties.Resources.MSDSettingsHelper_CheckChinaScanLength, segment.BeginTime, scanLength, settings.TSimChinaMode.SimLength );
					}
				}
			}
			return null;
		}

		static string CheckMethodLength( DeviceMethod deviceMethod, A4MSDSettings settings, MSConfig config ) {
			double analysisTime = GetAnalysisTime( settings, config.SessionTime );
			// An empty segment list returns null.
			DeviceSegment lastDeviceSegment = deviceMethod.Segments.LastOrDefault();
			if ( lastDeviceSegment == null )
				return null;
			if ( lastDeviceSegment.BeginTime > analysisTime ) {
				return string.Format( Properties.Resources.MSDSettingsHelper_CheckMethodLength_Время_последнего_сегмента__0__больше_чем_время_анализа_хроматографа__1_, lastDeviceSegment.BeginTime, config.SessionTime );
			}
			return null;
		}

		/// <summary>
		/// Skipping empty messages keeps blank lines out of the result.
		/// </summary>
		private static void AddToStringBuilder( System.Text.StringBuilder sb, string value ) {
			if ( string.IsNullOrEmpty( value ) )
				return;
			sb.AppendLine( value );
		}
	}
}
