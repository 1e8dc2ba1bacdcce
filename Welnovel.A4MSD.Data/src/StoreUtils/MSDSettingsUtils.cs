/*
 * Serializes A4MSDSettings to a marked, versioned binary layout, reads it back, and derives an
 * MSConfig from the settings. Every entry point writes or reads the same sequence: the settings
 * mark, the version, the scalar fields, then the DirectInput, ClassicMode and TSimChinaMode
 * blocks. Each block is handled by a private Load/Save pair that must mirror the other field for
 * field. The BinStream variants wrap the caller's stream in GZip, while the Reader/Writer variants
 * work on a reader or writer the caller already owns. Clone is a save-then-load round trip, and
 * LoadFromUnknownVersionStream falls back to MSDSettingsUtilsOld when the current format cannot be
 * read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.Data.StoreUtils
{
	public static class MSDSettingsUtils
	{
		/// <summary>
		/// Makes a deep copy by writing the settings into an in-memory compressed stream and
		/// reading them back, so the nested mode, segment and scan objects are newly built.
		/// OldVersion is not part of the binary layout, so it is copied by hand afterwards.
		/// </summary>
		public static A4MSDSettings Clone(A4MSDSettings settings)
		{
			var memoryStream = new MemoryStream();
			SaveToBinStream(settings, memoryStream);
			// Rewinds to the mark that was just written; without this the reader would start at
			// the end of the stream and fail.
			memoryStream.Position = 0;
			var a4MSDSettings = LoadFromBinStream(memoryStream);
			a4MSDSettings.OldVersion = settings.OldVersion;
			return a4MSDSettings;
		}

		/// <summary>
		/// Reads GZip-compressed data in the layout written by SaveToBinStream, starting at the
		/// stream's current position. leaveOpen true keeps the caller's stream usable after the
		/// decompressor is disposed.
		/// </summary>
		public static A4MSDSettings LoadFromBinStream(Stream stream)
		{
			var settings = new A4MSDSettings();
			using (var gZipStream = new GZipStream(stream, CompressionMode.Decompress, true))
			using (var buffer = gZipStream.GetBuffer())
			using (var binaryReader = new BinaryReader(buffer, Encoding.UTF8))
			{
				binaryReader.CheckMark(MarkSettings);
				var version = binaryReader.ReadEnum();

				// Only newer versions are rejected. A stored version equal to or below Version is
				// read with the current field layout, because older layouts are not told apart
				// here.
				if (version > Version)
					throw new MSDataException($"Версия сохранённых настроек = {version} максимальная поддерживаемая версия = {Version}");

				// The stream carries no field names, so this read order must match SaveToBinStream
				// exactly; a reordered or skipped read shifts every later value.
				settings.IsFastScan = binaryReader.ReadBoolean();
				settings.AnalysisLengthType = (int) binaryReader.ReadEnum();
				settings.UserAnalysisLength = binaryReader.ReadDouble();
				settings.IonSourceTemp = binaryReader.ReadDouble();
				settings.TransferLineTemp = binaryReader.ReadDouble();
				settings.IonizationType = (int) binaryReader.ReadEnum();
				settings.GasReagentType = (int) binaryReader.ReadEnum();
				settings.GasReagentFlow = binaryReader.ReadDouble();
				settings.GasReagentInlet = (int) binaryReader.ReadEnum();
				settings.CalibrationGasType = (int) binaryReader.ReadEnum();
				settings.ModeType = (int) binaryReader.ReadEnum();
				settings.DirectInput = LoadDirectInput(binaryReader);
				settings.ClassicMode = LoadClassicMode(binaryReader);
				settings.TSimChinaMode = LoadTSimChinaMode(binaryReader);
			}

			return settings;
		}

		/// <summary>
		/// Same layout as LoadFromBinStream, but uncompressed and read from a caller-owned reader.
		/// The reader is left just after the TSimChinaMode block, so further data may follow in the
		/// same stream.
		/// </summary>
		public static A4MSDSettings LoadFromReader(BinaryReader binReader)
		{
			var settings = new A4MSDSettings();
			
			binReader.CheckMark(MarkSettings);
			var version = binReader.ReadEnum();

			if (version > Version)
				throw new MSDataException($"Версия сохранённых настроек = {version} максимальная поддерживаемая версия = {Version}");

			settings.IsFastScan = binReader.ReadBoolean();
			settings.AnalysisLengthType = (int)binReader.ReadEnum();
			settings.UserAnalysisLength = binReader.ReadDouble();
			settings.IonSourceTemp = binReader.ReadDouble();
			settings.TransferLineTemp = binReader.ReadDouble();
			settings.IonizationType = (int)binReader.ReadEnum();
			settings.GasReagentType = (int)binReader.ReadEnum();
			settings.GasReagentFlow = binReader.ReadDouble();
			settings.GasReagentInlet = (int)binReader.ReadEnum();
			settings.CalibrationGasType = (int)binReader.ReadEnum();
			settings.ModeType = (int)binReader.ReadEnum();
			settings.DirectInput = LoadDirectInput(binReader);
			settings.ClassicMode = LoadClassicMode(binReader);
			settings.TSimChinaMode = LoadTSimChinaMode(binReader);
						
			return settings;
		}


		/// <summary>
		/// Tries the current format first; on any exception it rewinds to the starting position and
		/// hands the stream to MSDSettingsUtilsOld. The stream must therefore allow setting
		/// Position.
		/// </summary>
		public static A4MSDSettings LoadFromUnknownVersionStream(Stream stream)
		{
			var startPos = stream.Position;

			try
			{
				return LoadFromBinStream(stream);
			}
			catch (Exception)
			{
				stream.Position = startPos;
				// Settings loaded by the older reader get ClassicMode.RegistrationType forced to
				// 2. A null result from the old reader is returned as is.
				var settings = MSDSettingsUtilsOld.LoadFromStream(stream, null);

				if (settings?.ClassicMode != null)
				{
					settings.ClassicMode.RegistrationType = 2;
				}

				return settings;
			}
		}

		/// <summary>
		/// Writes the compressed form that LoadFromBinStream reads. Disposing the GZip stream at
		/// the end of the using block completes the compressed data, while leaveOpen keeps the
		/// caller's stream open.
		/// </summary>
		public static void SaveToBinStream(A4MSDSettings settings, Stream stream)
		{
			var source = settings;
			using (var gZipStream = new GZipStream(stream, CompressionMode.Compress, true))
			using (var buffer = gZipStream.GetBuffer())
			using (var binWriter = new BinaryWriter(buffer, Encoding.UTF8))
			{
				binWriter.WriteMark(MarkSettings);
				binWriter.WriteEnum(Version);
				binWriter.Write(source.IsFastScan);
				binWriter.WriteEnum(source.AnalysisLengthType);
				binWriter.Write(source.UserAnalysisLength);
				binWriter.Write(source.IonSourceTemp);
				binWriter.Write(source.TransferLineTemp);
				binWriter.WriteEnum(source.IonizationType);
				binWriter.WriteEnum(source.GasReagentType);
				binWriter.Write(source.GasReagentFlow);
				binWriter.WriteEnum(source.GasReagentInlet);
				binWriter.WriteEnum(source.CalibrationGasType);
				binWriter.WriteEnum(source.ModeType);
				SaveDirectInput(binWriter, source.DirectInput);
				SaveClassicMode(binWriter, source.ClassicMode);
				SaveTSimChinaMode(binWriter, source.TSimChinaMode);
			}
		}

		/// <summary>
		/// Writes the same field sequence without compression through MSBinaryWriter. The output
		/// suits LoadFromReader, not LoadFromBinStream, which expects GZip data.
		/// </summary>
		public static void SaveToBinStreamUncompressed(A4MSDSettings settings, Stream stream)
		{
			var source = settings;
			using (var binWriter = new MSBinaryWriter(stream))
			{
				binWriter.WriteMark(MarkSettings);
				binWriter.WriteEnum(Version);
				binWriter.Write(source.IsFastScan);
				binWriter.WriteEnum(source.AnalysisLengthType);
				binWriter.Write(source.UserAnalysisLength);
				binWriter.Write(source.IonSourceTemp);
				binWriter.Write(source.TransferLineTemp);
				binWriter.WriteEnum(source.IonizationType);
				binWriter.WriteEnum(source.GasReagentType);
				binWriter.Write(source.GasReagentFlow);
				binWriter.WriteEnum(source.GasReagentInlet);
				binWriter.WriteEnum(source.CalibrationGasType);
				binWriter.WriteEnum(source.ModeType);
				SaveDirectInput(binWriter, source.DirectInput);
				SaveClassicMode(binWriter, source.ClassicMode);
				SaveTSimChinaMode(binWriter, source.TSimChinaMode);
			}
		}

		/// <summary>
		/// Writes into a caller-owned writer without wrapping or disposing it; this is the
		/// counterpart of LoadFromReader.
		/// </summary>
		public static void SaveToWriter(A4MSDSettings settings, BinaryWriter binWriter)
		{
			var source = settings;
			
			binWriter.WriteMark(MarkSettings);
			binWriter.WriteEnum(Version);
			binWriter.Write(source.IsFastScan);
			binWriter.WriteEnum(source.AnalysisLengthType);
			binWriter.Write(source.UserAnalysisLength);
			binWriter.Write(source.IonSourceTemp);
			binWriter.Write(source.TransferLineTemp);
			binWriter.WriteEnum(source.IonizationType);
			binWriter.WriteEnum(source.GasReagentType);
			binWriter.Write(source.GasReagentFlow);
			binWriter.WriteEnum(source.GasReagentInlet);
			binWriter.WriteEnum(source.CalibrationGasType);
			binWriter.WriteEnum(source.ModeType);
			SaveDirectInput(binWriter, source.DirectInput);
			SaveClassicMode(binWriter, source.ClassicMode);
			SaveTSimChinaMode(binWriter, source.TSimChinaMode);			
		}

		/// <summary>
		/// The DirectInput block holds a mark, Type and IsUse, then the Isoterms array with three
		/// doubles per entry in Speed, Value, Time order.
		/// </summary>
		private static DirectInput LoadDirectInput(BinaryReader binReader)
		{
			binReader.CheckMark(MarkDirectInput);
			var settings = new DirectInput();
			settings.Type = (int) binReader.ReadEnum();
			settings.IsUse = binReader.ReadBoolean();
			settings.Isoterms = binReader.ReadArray(() =>
			{
				var isoterm = new Isoterm();
				isoterm.Speed = binReader.ReadDouble();
				isoterm.Value = binReader.ReadDouble();
				isoterm.Time = binReader.ReadDouble();
				return isoterm;
			});
			return settings;
		}

		/// <summary>
		/// Writes Type, IsUse and the isoterm triples in the same order LoadDirectInput reads them,
		/// after the block's mark value.
		/// </summary>
		private static void SaveDirectInput(BinaryWriter binWriter, DirectInput input)
		{
			binWriter.Write(MarkDirectInput);
			binWriter.WriteEnum(input.Type);
			binWriter.Write(input.IsUse);
			binWriter.WriteArray(input.Isoterms, isoterm =>
			{
				binWriter.Write(isoterm.Speed);
				binWriter.Write(isoterm.Value);
				binWriter.Write(isoterm.Time);
			});
		}

		/// <summary>
		/// Each segment is stored as its BaseSegment fields, then Name and BeginTime, then its own
		/// nested scan array, mirroring SaveClassicMode.
		/// </summary>
		private static ClassicMode LoadClassicMode(BinaryReader binReader)
		{
			binReader.CheckMark(MarkClassicMode);
			var setting = new ClassicMode();
			setting.RegistrationType = (int) binReader.ReadEnum();
			setting.Segments = binReader.ReadArray(() =>
			{
				var segment = new Segment();
				LoadBaseSegment(binReader, segment);
				segment.Name = binReader.ReadString();
				segment.BeginTime = binReader.ReadDouble();
				segment.Scans = binReader.ReadArray(() => LoadSetupScan(binReader));
				return segment;
			});
			return setting;
		}
		
		private static void SaveClassicMode(BinaryWriter binWriter, ClassicMode classicMode)
		{
			binWriter.WriteMark(MarkClassicMode);
			binWriter.WriteEnum(classicMode.RegistrationType);
			binWriter.WriteArray(classicMode.Segments, segment =>
			{
				SaveBaseSegment(binWriter, segment);
				binWriter.WriteString(segment.Name);
				binWriter.Write(segment.BeginTime);
				binWriter.WriteArray(segment.Scans, scan => SaveSetupScan(binWriter, scan));
			});
		}

		/// <summary>
		/// A SetupScan is the BaseSetupScan fields followed by Type. The same shape is used for
		/// ClassicMode scans and Tik scans.
		/// </summary>
		private static SetupScan LoadSetupScan(BinaryReader binReader)
		{
			var res = new SetupScan();
			LoadBaseSetupScan(binReader, res);
			res.Type = (int) binReader.ReadEnum();
			return res;
		}

		private static void SaveSetupScan(BinaryWriter binWriter, SetupScan scan)
		{
			SaveBaseSetupScan(binWriter, scan);
			binWriter.WriteEnum(scan.Type);
		}

		/// <summary>
		/// Shared by SetupScan and TSimScan, so changing this order alters both layouts.
		/// </summary>
		private static void LoadBaseSetupScan(BinaryReader binReader, BaseSetupScan scan)
		{
			scan.Name = binReader.ReadString();
			scan.PolarityType = (int) binReader.ReadEnum();
			scan.SettingsId = binReader.ReadString();
			scan.ElementaryScans = LoadElementaryScans(binReader);
		}

		private static void SaveBaseSetupScan(BinaryWriter binWriter, BaseSetupScan scan)
		{
			binWriter.WriteString(scan.Name);
			binWriter.WriteEnum(scan.PolarityType);
			binWriter.WriteString(scan.SettingsId);
			SaveElementaryScans(binWriter, scan.ElementaryScans);
		}

		/// <summary>
		/// Each elementary scan is stored as three doubles: Mass, MassOrSimWidth, ScanLength.
		/// </summary>
		private static ElementaryScan[] LoadElementaryScans(BinaryReader binReader)
		{
			return binReader.ReadArray(() =>
			{
				var scan = new ElementaryScan();
				scan.Mass = binReader.ReadDouble();
				scan.MassOrSimWidth = binReader.ReadDouble();
				scan.ScanLength = binReader.ReadDouble();
				return scan;
			});
		}

		private static void SaveElementaryScans(BinaryWriter binWriter, ElementaryScan[] scans)
		{
			binWriter.WriteArray(scans, scan =>
			{
				binWriter.Write(scan.Mass);
				binWriter.Write(scan.MassOrSimWidth);
				binWriter.Write(scan.ScanLength);
			});
		}

		/// <summary>
		/// Common segment header used by ClassicMode segments and both SIM mode blocks. It holds
		/// five values, with booleans interleaved with doubles.
		/// </summary>
		private static void LoadBaseSegment(BinaryReader binReader, BaseSegment segment)
		{		
			segment.IsCatodeOn = binReader.ReadBoolean();
			segment.IsCustomEmissionCurrent = binReader.ReadBoolean();
			segment.EmissionCurrent = binReader.ReadDouble();
			segment.IsCustomGain = binReader.ReadBoolean();
			segment.Gain = binReader.ReadDouble();
		}

		private static void SaveBaseSegment(BinaryWriter binWriter, BaseSegment segment)
		{
			binWriter.Write(segment.IsCatodeOn);
			binWriter.Write(segment.IsCustomEmissionCurrent);
			binWriter.Write(segment.EmissionCurrent);
			binWriter.Write(segment.IsCustomGain);
			binWriter.Write(segment.Gain);
		}

		/// <summary>
		/// TikTime goes through ReadDoubleQ, paired with WriteDoubleQ on save. The Tik scans use
		/// the SetupScan layout.
		/// </summary>
		private static void LoadBaseTikMode(BinaryReader binReader, BaseTikMode baseTik)
		{
			baseTik.UseTik = binReader.ReadBoolean();
			baseTik.TikTime = binReader.ReadDoubleQ();
			baseTik.Tik = binReader.ReadArray(() => LoadSetupScan(binReader));
		}

		private static void SaveBaseTikMode(BinaryWriter binWriter, BaseTikMode baseTik)
		{
			binWriter.Write(baseTik.UseTik);
			binWriter.WriteDoubleQ(baseTik.TikTime);
			binWriter.WriteArray(baseTik.Tik, scan => SaveSetupScan(binWriter, scan));
		}

		/// <summary>
		/// The TSimMode block holds a mark, the BaseSegment header, the Tik fields and
		/// WishScanLength, then scans that each carry BaseSetupScan fields plus RetentionTime and
		/// WindowWidth.
		/// </summary>
		private static TSimMode LoadTSimMode(BinaryReader binReader)
		{
			binReader.CheckMark(MarkTSimMode);
			var tSim = new TSimMode();
			LoadBaseSegment(binReader, tSim);
			LoadBaseTikMode(binReader, tSim);
			tSim.WishScanLength = binReader.ReadDouble();
			tSim.Scans = binReader.ReadArray(() =>
			{
				var simScan = new TSimScan();
				LoadBaseSetupScan(binReader, simScan);
				simScan.RetentionTime = binReader.ReadDouble();
				simScan.WindowWidth = binReader.ReadDouble();
				return simScan;
			});
			return tSim;
		}
		
		private static void SaveTSimMode(BinaryWriter binWriter, TSimMode tSimMode)
		{
			binWriter.WriteMark(MarkTSimMode);
			SaveBaseSegment(binWriter, tSimMode);
			SaveBaseTikMode(binWriter, tSimMode);
			binWriter.Write(tSimMode.WishScanLength);
			binWriter.WriteArray(tSimMode.Scans, simScan =>
			{
				SaveBaseSetupScan(binWriter, simScan);
				binWriter.Write(simScan.RetentionTime);
				binWriter.Write(simScan.WindowWidth);
			});
		}

		/// <summary>
		/// The TSimChinaMode block stores one SettingsId and one PolarityType for the whole mode.
		/// Each scan holds only a name, a time window and a list of masses.
		/// </summary>
		private static TSimChinaMode LoadTSimChinaMode(BinaryReader binReader)
		{
			binReader.CheckMark(MarkTSimChinaMode);
			var tSimChina = new TSimChinaMode();
			LoadBaseSegment(binReader, tSimChina);
			LoadBaseTikMode(binReader, tSimChina);
			tSimChina.MinSegmentLength = binReader.ReadDouble();
			tSimChina.SimLength = binReader.ReadDouble();
			tSimChina.SettingsId = binReader.ReadString();
			tSimChina.PolarityType = (int) binReader.ReadEnum();
			tSimChina.Scans = binReader.ReadArray(() =>
			{
				var simChinaScan = new TSimChinaScan();
				simChinaScan.Name = binReader.ReadString();
				simChinaScan.RetentionTime = binReader.ReadDouble();
				simChinaScan.WindowWidth = binReader.ReadDouble();
				simChinaScan.Masses = binReader.ReadArray(() => binReader.ReadDouble());
				return simChinaScan;
			});
			return tSimChina;
		}
		
		private static void SaveTSimChinaMode(BinaryWriter binWriter, TSimChinaMode tSimChinaMode)
		{
			binWriter.WriteMark(MarkTSimChinaMode);
			SaveBaseSegment(binWriter, tSimChinaMode);
			SaveBaseTikMode(binWriter, tSimChinaMode);
			binWriter.Write(tSimChinaMode.MinSegmentLength);
			binWriter.Write(tSimChinaMode.SimLength);
			binWriter.WriteString(tSimChinaMode.SettingsId);
			binWriter.WriteEnum(tSimChinaMode.PolarityType);
			binWriter.WriteArray(tSimChinaMode.Scans, simChinaScan =>
			{
				binWriter.WriteString(simChinaScan.Name);
				binWriter.Write(simChinaScan.RetentionTime);
				binWriter.Write(simChinaScan.WindowWidth);
				binWriter.WriteArray(simChinaScan.Masses, value => binWriter.Write(value));
			});
		}

		/// <summary>
		/// Builds an MSConfig by collecting the distinct SettingsId values of the active mode,
		/// grouped by polarity. It also stretches the session time so it covers every segment start
		/// or SIM window.
		/// </summary>
		public static MSConfig CreateConfig(A4MSDSettings settings)
		{
			var msConfig = new MSConfig();
			msConfig.ChemicalIonisationPresent = settings.IonizationType == 2;
			msConfig.DirectInputPresent = settings.DirectInput.IsUse;
			msConfig.DirectInputType = settings.DirectInput.Type;
			// The starting session time comes from MSDSettingsHelper.GetAnalysisTime; the mode
			// loops below can only raise it.
			var sessionTime = MSDSettingsHelper.GetAnalysisTime(settings, -1);
			var posSettings = new List<string>();
			var negSettings = new List<string>();
			var uncSettings = new List<string>();
			// unknownPoalarity stays null and is passed to FillSettings as null.
			List<string> unknownPoalarity = null;
			// With IonizationType 2, IDs are split by polarity: 1 is positive and anything else
			// negative. Otherwise both aliases point at uncSettings, so all IDs land in one list
			// and duplicates across polarities collapse.
			var eiPosSettings = settings.IonizationType == 2 ? posSettings : uncSettings;
			var eiNegSettings = settings.IonizationType == 2 ? negSettings : uncSettings;

			// Any other ModeType leaves all lists empty and keeps the computed analysis time.
			switch (settings.ModeType)
			{
				case 1:
					var segs = settings.ClassicMode.Segments;
					foreach (var seg in segs)
					{
						// Each segment makes the session last at least one unit past its
						// BeginTime. For example, an analysis time of 10 and a segment beginning
						// at 12 give a sessionTime of 13.
						var segEnd = seg.BeginTime + 1;
						if (sessionTime < segEnd)
							sessionTime = segEnd;
						foreach (var ss in seg.Scans)
						{
							AddUnique(ss.PolarityType == 1 ? eiPosSettings : eiNegSettings, ss.SettingsId);
						}
					}
					break;
				// Mode 3 collects the mode-wide SettingsId plus each Tik scan's own ID;
				// TSimChinaScan entries carry no SettingsId.
				case 3:
					var tSimChinaMode = settings.TSimChinaMode;
					var tSimChinaSettings = tSimChinaMode.PolarityType == 1 ? eiPosSettings : eiNegSettings;
					AddUnique(tSimChinaSettings, tSimChinaMode.SettingsId);
					
					foreach (var tik in tSimChinaMode.Tik)
					{
						AddUnique(tik.PolarityType == 1 ? eiPosSettings : eiNegSettings, tik.SettingsId);
					}
					
					foreach (var tSimScan in tSimChinaMode.Scans)
					{
						// A window ending after the current session time extends it. For example,
						// RetentionTime 20 plus WindowWidth 1.5 raises a session of 18 to 21.5.
						var scanEnd = tSimScan.RetentionTime + tSimScan.WindowWidth;
						if (scanEnd > sessionTime)
						{
							sessionTime = scanEnd;
						}
					}
					break;
			}

			msConfig.FillSettings(uncSettings, unknownPoalarity, posSettings, negSettings);
			// The converter returns zero for the default emission current and gain, whatever scan
			// parameter it receives.
			msConfig.Converter = scanParam => new ConverterResult { DefEmmissionCurrent = 0, DefGain = 0 };
			msConfig.AdminMode = true;
			msConfig.SessionTime = sessionTime;
			return msConfig;
		}

		/// <summary>
		/// List.Contains compares strings ordinally, so IDs that differ only in case are both kept.
		/// A null item is added at most once.
		/// </summary>
		private static void AddUnique(List<string> list, string item)
		{
			if (!list.Contains(item))
			{
				list.Add(item);
			}
		}


		/// <summary>
		/// These marks and Version are part of the stored format. Changing any value makes
		/// previously saved data fail CheckMark or the version check.
		/// </summary>
		public const int MarkSettings = 25012021;
		public const int Version = 1;
		public const int MarkDirectInput = 1654;
		public const int MarkClassicMode = 67;
		public const int MarkTSimMode = 210125;
		public const int MarkTSimChinaMode = 2101251656;
	}
}
