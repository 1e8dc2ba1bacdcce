/*
 * Reads a settings record in an older binary layout from a stream and builds an A4MSDSettings
 * object from it. LoadFromStream checks the header, then reads a fixed block of global fields, a
 * classic mode made of segments, scans and elementary scans, and then, depending on a version
 * byte, a direct-input block and a TSim or China mode. Every nested block starts with two ints: a
 * total length and a smaller size for its fixed fields. The reader seeks past any unread bytes of
 * each part, so a block may carry extra trailing data. Any structural mismatch makes a loader
 * return null or false, and LoadFromStream turns that into the one exception.
 */
using System;
using System.IO;
using System.Linq;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.Data.StoreUtils
{
	public static class MSDSettingsUtilsOld
	{
		/// <summary>
		/// Expected leading bytes, compared one by one by CheckHeader.
		/// </summary>
		internal static byte[] Header = new byte[]{86, 86, 45, 70, 73};
		/// <summary>
		/// Thresholds for the optional version byte: at least 39 adds a direct-input block and at
		/// least 40 adds a TSim block, with the value 85 excluded from both.
		/// </summary>
		internal const byte VersionInputTag = 39; 	
		internal const byte VersionTSim = 40;
		/// <summary>
		/// Thresholds for the version byte inside a China mode block, read in LoadTSimChinaMode.
		/// </summary>
		internal const byte VersionV2 = 2; 
		internal const byte VersionV3 = 3;

		/// <summary>
		/// Consumes the header bytes. All stops at the first mismatch, so after a failure the
		/// stream has only partly advanced.
		/// </summary>
		public static bool CheckHeader(Stream stream) 
		{
			return Header.All(b => stream.ReadUByte() == b);
		}

		/// <summary>
		/// Rejects a negative count or one larger than the bytes left, so a damaged count cannot
		/// allocate an array bigger than the remaining data could fill at one byte per item.
		/// </summary>
		private static bool FitsInStream(Stream stream, long count)
		{
			return count >= 0 && count <= stream.Length - stream.Position;
		}

		/// <summary>
		/// Every failure throws the same exception instance, either the caller's or a default
		/// MSDataException, so callers see one error type for any malformed input.
		/// </summary>
		public static A4MSDSettings LoadFromStream(Stream stream, Exception ex = null)
		{
			ex = ex ?? new MSDataException("Неудалось загрузить старую методику");
			if (!CheckHeader(stream)) throw ex;
			// All record offsets are measured from here, just after the header and before the
			// length int.
			long posStart = stream.Position;
			int ver = 1;
			var length = stream.ReadInt();
			// The +4 counts the length int already read, because length is measured from posStart.
			// With 100 bytes left after that int, length may be at most 104.
			if (!length.In(8, stream.Length - stream.Position + 4)) throw ex;
			var realSize = stream.ReadInt();
			if (!realSize.In(8, length)) throw ex;
			// The size of the fixed part identifies the record version: a realSize of 83 gives
			// version 2, and any size other than 82, 83 or 84 gives 0.
			switch (realSize)
			{
				case 82:
					ver = 1;
					break;
				case 83:
					ver = 2;
					break;
				case 84:
					ver = 3;
					break;
				default:
					ver = 0;
					break;
			}
			
			var settings = new A4MSDSettings { OldVersion = true };

			// These reads must follow the exact field order of the layout. Values kept only in
			// locals are still read so the position moves past them.
			settings.AnalysisLengthType = stream.ReadByte();
			settings.UserAnalysisLength = stream.ReadDouble();
			var registrationType = stream.ReadByte();
			var massCalibrationMass = stream.ReadDouble();
			settings.IonSourceTemp = stream.ReadDouble();
			settings.TransferLineTemp = stream.ReadDouble();
			settings.IonizationType = stream.ReadByte();
			settings.GasReagentType = stream.ReadByte();
			settings.GasReagentFlow = stream.ReadDouble();
			settings.GasReagentInlet = stream.ReadInt();
			settings.CalibrationGasType = stream.ReadByte();
			var productDetectionPulseType = stream.ReadByte();
			var productDetectionPulseStart = stream.ReadDoubleQ();
			var productDetectionPulseValue = stream.ReadDouble();
			var scanType = stream.ReadByte();
			var totalIonChromatogramSaveType = stream.ReadBoolQ();
			bool useDirectInput = stream.ReadBoolQ() ?? false;
			var directInputType = stream.ReadByte();
			var modeCount = stream.ReadInt();

			var posNow = stream.Position;

			byte readedVersion = 0;
			bool fastScan = false;
			// If the fixed part is longer than the fields read so far, it also holds a version
			// byte and possibly a fast-scan flag. Otherwise both keep their defaults of 0 and
			// false.
			if (posNow != posStart + realSize)
			{
				readedVersion = stream.ReadUByte();
				if (stream.Position != posStart + realSize)
				{
					fastScan = stream.ReadBool();
				}
				// Seeking to posStart + realSize skips any further fixed fields, so the classic
				// mode is read from the right offset.
				stream.Position = posStart + realSize;
			}

			settings.IsFastScan = fastScan;

			settings.ClassicMode = new ClassicMode
				{RegistrationType = registrationType};

			if (LoadClassicMode(stream, settings.ClassicMode))
			{
				if (ver > 1)
				{
					// Records of version 2 or 3 place an extra string after the segments. It must
					// be read to reach the blocks that follow.
					var multiScanParameter = stream.ReadString();
				}

				// Direct input starts from defaults and keeps only the IsUse flag when the record
				// has no direct-input block.
				settings.DirectInput = MSDSettingsHelper.DefaultDirectInput();
				settings.DirectInput.IsUse = useDirectInput;
				if (readedVersion >= VersionInputTag && readedVersion != 85)
				{
					LoadDirectInput(stream, settings.DirectInput);
				}

				if  (readedVersion >= VersionTSim && readedVersion != 85)
				{
					if (!LoadTSim(stream, settings)) throw ex;
				}
				else
				{
					// Records without a TSim block get mode type 1 and a default China mode, the
					// same result as a Normal scan type.
					settings.ModeType = 1;
					settings.TSimChinaMode = MSDSettingsHelper.DefaultTSimChinaMode();
				}

						
				// Moves to the end of the whole record so a caller reading further data starts at
				// the next record, even if this one had trailing bytes.
				if (!(stream.Position ==  posStart + length))
				{
					stream.Position =  posStart + length;
				}
			}
			else throw ex;

			return settings;
		}

		private static void  LoadDirectInput(Stream stream, DirectInput directInput)
		{
			directInput.Type = stream.ReadByte();

			ushort directInputCount = stream.ReadUShort();
			directInput.Isoterms = new Isoterm[directInputCount]; 

			for (int j = 0; j < directInputCount; j++)
			{
				directInput.Isoterms[j] = new Isoterm
				{
					Value = stream.ReadDouble(),
					Time = stream.ReadDouble(),
					Speed = stream.ReadDouble()
				};
			}
		}

		private static bool LoadClassicMode(Stream stream, ClassicMode classicMode)
		{
			int segmentsCount = stream.ReadInt();

			// A classic mode needs at least one segment. A count of zero or less, or one too large
			// for the remaining data, fails the whole load.
			if (segmentsCount <= 0 || !FitsInStream(stream, segmentsCount)) return false;

			classicMode.Segments = new Segment[segmentsCount];

			for (int i = 0; i < segmentsCount; i++)
			{
				// The bytes left in the stream are passed as the upper bound for the segment's
				// length field.
				var segment = LoadSegment(stream, (int)(stream.Length - stream.Position));
				if (segment == null) return false;
				classicMode.Segments[i] = segment;
			}
			return true;
		}

		/// <summary>
		/// Returns null on any inconsistency. The fixed part holds the scan count, begin time,
		/// optional emission current and gain, cathode flag and a scan time. Name and scans follow
		/// it.
		/// </summary>
		private static Segment LoadSegment(Stream stream, int maxSize = Int32.MaxValue)
		{
			var startPos = stream.Position;
			var length = stream.ReadInt();
			if (!length.In(8, maxSize)) return null;
			var realSize = stream.ReadInt();
			if (!realSize.In(8, length)) return null;
			
			var segment = new Segment();
			int scanCount = stream.ReadInt();
			segment.BeginTime = stream.ReadDouble();
			// Missing emission current or gain means the default is used: the custom flag is false
			// and the value is 0.
			var emissionCurrent = stream.ReadIntQ();
			if (emissionCurrent.HasValue)
			{
				segment.IsCustomEmissionCurrent = true;
				segment.EmissionCurrent = emissionCurrent.Value;
			}
			else
			{
				segment.IsCustomEmissionCurrent = false;
				segment.EmissionCurrent = 0;
			}
			var gain = stream.ReadDoubleQ();
			if (gain.HasValue)
			{
				segment.IsCustomGain = true;
				segment.Gain = gain.Value;
			}
			else
			{
				segment.IsCustomGain = false;
				segment.Gain = 0;
			}
			segment.IsCatodeOn = stream.ReadBool();
			var singleScanTime = stream.ReadDoubleQ();

			if (!(stream.Position == startPos + realSize))
			{
				stream.Position = startPos + realSize;
			}

			segment.Name = stream.ReadString();

			// The scan count is stored twice, once in the fixed part and once before the scan
			// list. If they differ, the segment is rejected.
			if (scanCount != stream.ReadInt()) return null;

			if (!FitsInStream(stream, scanCount)) return null;

			segment.Scans = new SetupScan[scanCount];

			for (int i = 0; i < scanCount; i++)
			{
			    var setupScan = LoadScan(stream, (int)(stream.Length - stream.Position));
                if (setupScan == null) return null;
                segment.Scans[i] = setupScan;
			}

			return segment;
		}

		/// <summary>
		/// After the fixed part come the name, the settings id and an elementary-scan block. An
		/// unknown block type makes the whole scan null.
		/// </summary>
		private static SetupScan LoadScan(Stream stream, int maxSize = Int32.MaxValue)
		{
			var startPos = stream.Position;
			var length = stream.ReadInt();
			if (!length.In(8, maxSize)) return null;
			var realSize = stream.ReadInt();
			if (!realSize.In(8, length)) return null;

			var setupScan = new SetupScan();
			setupScan.PolarityType = stream.ReadByte();

			if (!(stream.Position == startPos + realSize))
			{
				stream.Position = startPos + realSize;
			}

            setupScan.Name = stream.ReadString();
            setupScan.SettingsId = stream.ReadString();

			OldElementaryScanType type;
			setupScan.ElementaryScans = LoadElementaryScans(stream, out type, (int)(stream.Length - stream.Position));
			if (type == OldElementaryScanType.Unknown || setupScan.ElementaryScans == null) return null;

			setupScan.Type = (int)type;

			return setupScan;
		}

		/// <summary>
		/// Reads a length-prefixed block whose tag byte, after the fixed part, selects how the
		/// masses are stored. Single and list tags produce a Sim scan type and range tags produce a
		/// Range type. An unrecognised tag leaves type Unknown and returns null.
		/// </summary>
		private static ElementaryScan[] LoadElementaryScans(Stream stream, out OldElementaryScanType type, int maxSize = Int32.MaxValue)
		{
			type = OldElementaryScanType.Unknown;

			var startPos = stream.Position;
			var length = stream.ReadInt();
			if (!length.In(8, maxSize)) return null;
			var realSize = stream.ReadInt();
			if (!realSize.In(8, length)) return null;

			if (!(stream.Position == startPos + realSize))
			{
				stream.Position = startPos + realSize;
			}


			var readType = (OldTypeRangeParameter)stream.ReadUByte();

			switch (readType)
			{
					case OldTypeRangeParameter.SingleValue:
					type = OldElementaryScanType.Sim;
					return new[] { LoadSingleValue(stream) };
					case OldTypeRangeParameter.RangeValue:
					type = OldElementaryScanType.Range;
					return LoadRangeValue(stream);
					case OldTypeRangeParameter.ListValue:
					type = OldElementaryScanType.Sim;
					return LoadListValue(stream, (int)(stream.Length - stream.Position));
					case OldTypeRangeParameter.SingleDoubleValue:
					type = OldElementaryScanType.Sim;
					return new[] { LoadSingleDoubleValue(stream) };
					case OldTypeRangeParameter.RangeDoubleValue:
					type = OldElementaryScanType.Range;
					return LoadRangeDoubleValue(stream);
					case OldTypeRangeParameter.ListDoubleValue:
					type = OldElementaryScanType.Sim;
					return LoadListDoubleValue(stream, (int)(stream.Length - stream.Position));
			}

			type = OldElementaryScanType.Unknown;

			return null;
		}

		/// <summary>
		/// Int-mass variant. Field order is mass, scan length, width, unlike the range readers,
		/// which store width before scan length.
		/// </summary>
		private static ElementaryScan  LoadSingleValue(Stream stream)
		{
			var scan = new ElementaryScan();
			scan.Mass = stream.ReadInt();
			scan.ScanLength = stream.ReadDouble();
			scan.MassOrSimWidth = stream.ReadDouble();
			return scan;
		}

		private static ElementaryScan LoadSingleDoubleValue(Stream stream)
		{
			var scan = new ElementaryScan();
			scan.Mass = stream.ReadDouble();
			scan.ScanLength = stream.ReadDouble();
			scan.MassOrSimWidth = stream.ReadDouble();
			return scan;
		}

		/// <summary>
		/// Range records store the range end or width second and the scan length last, so the field
		/// order differs from the single-value readers.
		/// </summary>
		private static ElementaryScan[] LoadRangeDoubleValue(Stream stream)
		{
			var scan = new ElementaryScan();
			scan.Mass = stream.ReadDouble();
			scan.MassOrSimWidth = stream.ReadDouble();
			scan.ScanLength = stream.ReadDouble();
			return new[] { scan };
		}

		private static ElementaryScan[] LoadRangeValue(Stream stream)
		{
			var scan = new ElementaryScan();
			scan.Mass = stream.ReadInt();
			scan.MassOrSimWidth = stream.ReadInt();
			scan.ScanLength = stream.ReadDouble();
			return new[] { scan };
		}

		private static ElementaryScan[] LoadListDoubleValue(Stream stream, int maxSize = Int32.MaxValue)
		{
			// The offset base is one byte back, so the list block's sizes include the tag byte
			// that LoadElementaryScans has just read.
			long beginPos = stream.Position - 1;
			var lenght = stream.ReadInt();
			if (!lenght.In(8, maxSize)) return null;
			var realSize = stream.ReadInt();
			if (!realSize.In(8, lenght)) return null;

			var count = stream.ReadInt();

			if (!(stream.Position == beginPos + realSize))
			{
				stream.Position = beginPos + realSize;
			}

			if (!FitsInStream(stream, count)) return null;

			var scans = new ElementaryScan[count];

			for (int i = 0; i < count; i++)
			{
				// Every list entry carries its own tag byte. Only the matching single-value tag is
				// accepted, and any other tag rejects the whole list.
				var type = (OldTypeRangeParameter)stream.ReadUByte();
				if (type != OldTypeRangeParameter.SingleDoubleValue)
						return null;
				scans[i] = LoadSingleDoubleValue(stream);
			}

			return scans;
		}

		private static ElementaryScan[] LoadListValue(Stream stream, int maxSize = Int32.MaxValue)
		{
			long beginPos = stream.Position - 1;
			var lenght = stream.ReadInt();
			if (!lenght.In(8, maxSize)) return null;
			var realSize = stream.ReadInt();
			if (!realSize.In(8, lenght)) return null;

			var count = stream.ReadInt();

			if (!(stream.Position == beginPos + realSize))
			{
				stream.Position = beginPos + realSize;
			}

			if (!FitsInStream(stream, count)) return null;

			var scans = new ElementaryScan[count];

			for (int i = 0; i < count; i++)
			{
				// Same rule as the double list: each entry must be tagged SingleValue.
				var type = (OldTypeRangeParameter)stream.ReadUByte();
				if (type != OldTypeRangeParameter.SingleValue)
					return null;
				scans[i] = LoadSingleValue(stream);
			}

			return scans;
		}

		/// <summary>
		/// The scan-type byte selects the mode. Normal and tSim both give mode type 1 with a
		/// default China mode. China gives mode type 3 and reads its block. Any other value returns
		/// false, and LoadFromStream then throws.
		/// </summary>
		private static bool LoadTSim(Stream stream, A4MSDSettings settings)
		{
			OldScanType ver = (OldScanType)stream.ReadByte();

			switch (ver)
			{
				case OldScanType.Normal: { 
					settings.ModeType = 1;
					settings.TSimChinaMode = MSDSettingsHelper.DefaultTSimChinaMode();
					return true;
																 }
				case OldScanType.tSim:
						 {
							 settings.ModeType = 1;
					settings.TSimChinaMode = MSDSettingsHelper.DefaultTSimChinaMode();
							 return true;
						 }
				case OldScanType.China:
						 {
					settings.ModeType = 3;
					settings.TSimChinaMode = LoadTSimChinaMode(stream);
					return settings.TSimChinaMode != null;
						 }
				default:
					return false;
			}
		}

		/// <summary>
		/// Reads the nested mode block used inside a China mode. The fixed part holds a version
		/// byte, a cathode flag, a scan time, and optional emission current and gain, followed by a
		/// list of TSim scans. The stream ends at startPos + length.
		/// </summary>
		private static TSimMode LoadTSimMode(Stream stream)
		{
			long startPos = stream.Position;
			int length = stream.ReadInt();
			if (!length.In(8, stream.Length - stream.Position + 4)) return null;
			int realSize = stream.ReadInt();
			if (!realSize.In(8, length)) return null;

			byte ver = stream.ReadUByte();

			// Tik scans are never read here, so they start as an empty array with Tik disabled.
			var currTSimMode = new TSimMode { IsCatodeOn = stream.ReadBool(), Tik = new SetupScan[0], TikTime = null, UseTik = false };

			var singleScanTime = stream.ReadDoubleQ();
			var emissionCurrent = stream.ReadIntQ();
			if (emissionCurrent.HasValue)
			{
				currTSimMode.IsCustomEmissionCurrent = true;
				currTSimMode.EmissionCurrent = emissionCurrent.Value;
			}
			else
			{
				currTSimMode.IsCustomEmissionCurrent = false;
				currTSimMode.EmissionCurrent = 0;
			}
			var gain = stream.ReadDoubleQ();
			if (gain.HasValue)
			{
				currTSimMode.IsCustomGain = true;
				currTSimMode.Gain = gain.Value;
			}
			else
			{
				currTSimMode.IsCustomGain = false;
				currTSimMode.Gain = 0;
			}

			if (!(stream.Position == (startPos + realSize)))
			{
				stream.Position = startPos + realSize;
			}

			int count = stream.ReadInt();

			if (!FitsInStream(stream, count)) return null;

			currTSimMode.Scans = new TSimScan[count];
			for (int i = 0; i < count; i++)
			{
				var scan = LoadSimScan(stream);
				if (scan == null) return null;
				currTSimMode.Scans[i] = scan;
			}

			// Skips any bytes left after the scans so the next reader starts at the end of this
			// block.
			if (!(stream.Position == startPos + length))
			{
				stream.Position = startPos + length;
			}

			return currTSimMode;
		}

		/// <summary>
		/// Each mass entry is two doubles, mass and scan length. The width is not stored and is
		/// fixed at 1.
		/// </summary>
		private static TSimScan LoadSimScan(Stream stream)
		{
			long startPos = stream.Position;
			int length = stream.ReadInt();
			if (!length.In(8, stream.Length - stream.Position + 4)) return null;
			int realSize = stream.ReadInt();
			if (!realSize.In(8, length)) return null;

			byte ver = stream.ReadUByte();

			var curr = new TSimScan();

			curr.Name = stream.ReadString();
			curr.RetentionTime = stream.ReadDouble();
			curr.WindowWidth = stream.ReadDouble();
			curr.PolarityType = stream.ReadByte();
		    curr.SettingsId = stream.ReadString();

			if (!(stream.Position == (startPos + realSize)))
			{
				stream.Position = startPos + realSize;
			}

			int massCount = stream.ReadInt();

			if (!FitsInStream(stream, massCount)) return null;

			curr.ElementaryScans = new ElementaryScan[massCount];

			for (int j = 0; j < massCount; j++)
			{
				var mass = new ElementaryScan { MassOrSimWidth = 1 };
				mass.Mass = stream.ReadDouble();
				mass.ScanLength = stream.ReadDouble();
				curr.ElementaryScans[j] = mass;
			}

			if (!(stream.Position == startPos + length))
			{
				stream.Position = startPos + length;
			}

			return curr;
		}

		/// <summary>
		/// Layout: fixed part, then Tik scans, then a nested TSim mode. The TSim mode's cathode,
		/// emission and gain settings are copied into the result, and each of its scans is
		/// converted to a China scan.
		/// </summary>
		private static TSimChinaMode LoadTSimChinaMode(Stream stream)
		{
			long startPos = stream.Position;
			int length = stream.ReadInt();
			if (!length.In(8, stream.Length - stream.Position + 4)) return null;
			int realSize = stream.ReadInt();
			if (!realSize.In(8, length)) return null;

			var currMode = new TSimChinaMode
				{ SimLength = 0.1, PolarityType = 1};

			var ver = stream.ReadByte();
			// A version byte of 2 gives a minimum segment length of 0.08, and 3 gives 0.008.
			currMode.MinSegmentLength = ver < VersionV3 ? 0.08 : 0.008;

			// Older blocks lack polarity, settings id and SIM length, so these keep the initial
			// values of 1 and 0.1, and the settings id is left unset.
			if (ver >= VersionV2)
			{
				currMode.PolarityType = stream.ReadByte();
                currMode.SettingsId = stream.ReadString();
				currMode.SimLength = stream.ReadDouble();
			}

			if (!(stream.Position == startPos + realSize))
			{
				stream.Position = startPos + realSize;
			}

			var scanCount = stream.ReadInt();

			if (!FitsInStream(stream, scanCount)) return null;

			// Tik is turned on only when at least one Tik scan is present.
			currMode.UseTik = scanCount > 0;
			currMode.Tik = new SetupScan[scanCount];

			for (int i = 0; i < scanCount; i++)
			{
				var setupScan = LoadScan(stream, (int)(stream.Length - stream.Position));
				if (setupScan == null) return null;

				currMode.Tik[i] = setupScan;
			}

			var ok = LoadTSimMode(stream);
			if (ok == null) return null;

			currMode.IsCatodeOn = ok.IsCatodeOn;
			currMode.IsCustomEmissionCurrent = ok.IsCustomEmissionCurrent;
			currMode.EmissionCurrent = ok.EmissionCurrent;
			currMode.IsCustomGain = ok.IsCustomGain;
			currMode.Gain = ok.Gain;

			scanCount = ok.Scans.Length;
			currMode.Scans = new TSimChinaScan[scanCount];

			// Only the masses are kept from each elementary scan, so their scan lengths are
			// dropped in the conversion.
			for (int j = 0; j < scanCount; j++)
			{
				var oldScan = ok.Scans[j];
				var scan = new TSimChinaScan
				{
					Masses = oldScan.ElementaryScans.Select(a=>a.Mass).ToArray(),
					Name = oldScan.Name,
					RetentionTime = oldScan.RetentionTime,
					WindowWidth = oldScan.WindowWidth
				};
				currMode.Scans[j] = scan;
			}

			return currMode;
		}
	}
}
