/*
 * Writes a chromatogram package to a compressed binary file next to the given file name, and reads
 * it back. SavePackageEx serializes the package into memory through a tree of private Save*
 * methods, compresses the bytes with Zipper and writes the result to disk. LoadPackageEx
 * decompresses the file and walks the matching Load* methods. The format stores no field names,
 * tags or version, only values in sequence. Each Load* method must read exactly what its Save*
 * partner wrote, in the same order and width, with the same full flag. Only the package's main
 * chromatogram is stored in full form; the others leave out instrument data, process settings,
 * markers and the heavier peak data.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic3
{
    /// <summary>
    /// Every member is static and keeps no state between calls. The only thing shared along a call
    /// chain is the stream passed down, and every write or read advances its position.
    /// </summary>
    public static class BinPackage
    {
        #region Public methods
        /// <summary>
        /// Swaps the extension with Path.ChangeExtension, so "run.chr" gives "run.fhrx" and a name
        /// with no extension, such as "run", gives "run.fhrx". Both public methods pass their
        /// argument through here, so callers supply the main file name, not the .fhrx one.
        /// </summary>
        public static string GetFastFileName( string fileName )
        {
            return System.IO.Path.ChangeExtension( fileName, "fhrx" );
        }
        #region SaveFast
        /// <summary>
        /// The whole package is serialized into memory before the target file is opened. If
        /// serialization throws, an existing .fhrx file is left untouched.
        /// </summary>
        public static void SavePackageEx( ChromatogramPackage chromatogramPackage, string fileName )
        {
            using( System.IO.MemoryStream stream = new MemoryStream() )
            {
                // Fills the memory stream with the uncompressed image of the package, main
                // chromatogram first.
                SavePackage( chromatogramPackage, stream );
                // SavePackage leaves the position at the end of the written data. Rewinding to
                // zero puts it back at the first byte so the stream can be read from the start.
                stream.Position = 0;
                // MemoryStream.WriteTo copies the whole buffer regardless of the current Position,
                // so the compressed stream needs no rewind before it is written out.
                MemoryStream memStream = Zipper.CompressStream(stream) as MemoryStream;
                // FileShare.Read lets other handles open the file for reading while this write is
                // in progress.
                using( System.IO.FileStream fstream = new System.IO.FileStream( GetFastFileName( fileName ), FileMode.Create, FileAccess.Write, FileShare.Read ) )
                {
                    // FileMode.Create already truncates an existing file; setting the length to
                    // zero makes the empty start explicit before the compressed bytes are copied
                    // in.
                    fstream.SetLength( 0 );
                    memStream.WriteTo( fstream );
                }
            }
        }
        #endregion
        #region LoadFast
        /// <summary>
        /// Returns null instead of throwing in every failure case. A missing .fhrx file returns
        /// null directly. A read or decompression error, an unknown extra or function tag, or a
        /// coefficient index mismatch all end in the catch below. Callers must treat null as "no
        /// usable copy".
        /// </summary>
        public static ChromatogramPackage LoadPackageEx( string fileName )
        {
            try
            {
                // The argument is replaced by the .fhrx name before the existence check, so the
                // check looks at the binary file, not the main one.
                fileName = GetFastFileName( fileName );
                if( !System.IO.File.Exists( fileName ) )
                {
                    return null;
                }
                // FileShare.ReadWrite lets the file open even while another handle, such as the
                // one SavePackageEx holds for writing, is still open.
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The decompressed data is passed on as a MemoryStream. LoadPackage parses it
                    // in the exact order SavePackage produced.
                    Stream memStream = Zipper.DecompressStream( stream );
                    return LoadPackage( memStream as MemoryStream );
                }
            }
            catch( Exception )
            {
                return null;
            }
        }
        #endregion
        #endregion

        #region Private methods
        /// <summary>
        /// Top-level layout: the main chromatogram in full form, then the number of secondary
        /// chromatograms, then each of them in short form. LoadPackage depends on this exact order.
        /// </summary>
        private static void SavePackage( ChromatogramPackage package, System.IO.Stream stream )
        {
            // Passing true writes the main chromatogram's instrument, process and marker data,
            // which secondary chromatograms do not carry.
            SaveChromatrogram( package.Chromatogram, stream, true );
            // The count goes before the list so the loader knows how many short records follow; an
            // empty list writes just the count.
            stream.WriteCount( package.Chromatograms.Count );
            foreach( var chromatogram in package.Chromatograms )
            {
                // Secondary chromatograms are saved with full = false, so the loader must read
                // them with false as well.
                SaveChromatrogram( chromatogram, stream, false );
            }
        }

        /// <summary>
        /// Builds a new package and fills the Chromatogram object it already holds instead of
        /// replacing it. Each secondary chromatogram is created fresh, read in short form and
        /// appended, so a stored count of 3 appends three entries in file order.
        /// </summary>
        private static ChromatogramPackage LoadPackage( System.IO.Stream stream )
        {
            var package = new ChromatogramPackage();
            var chromatogram = package.Chromatogram;
            LoadChromatogram( ref chromatogram, stream, true );
            // The count is read right after the main chromatogram, at the same point SavePackage
            // wrote it.
            int count = stream.ReadCount();
            for( int i = 0; i < count; i++ )
            {
                // A new object per iteration keeps each appended entry separate. Reusing one
                // instance would add the same object to the list several times.
                chromatogram = new Chromatogram.Model.Chromatogram();
                LoadChromatogram( ref chromatogram, stream, false );
                package.Chromatograms.Add( chromatogram );
            }
            return package;
        }

        /// <summary>
        /// Writes the header fields in a fixed order, then the sample block, then the full-only
        /// block, then extras and channels. The full flag is also passed to SaveChannels, so a
        /// short chromatogram stays short down to its peaks.
        /// </summary>
        private static void SaveChromatrogram( Chromatogram.Model.Chromatogram chromatogram, System.IO.Stream stream, bool full )
        {
            // Each enum is stored as one byte, so only values from 0 to 255 survive the round
            // trip; the cast keeps just the low eight bits.
            stream.WriteUByte( (byte) chromatogram.Purpose );
            stream.WriteDouble( chromatogram.AmbientPressure );
            stream.WriteDouble( chromatogram.AmbientTemperature );
            // Dates are stored as a tick count only. The loader rebuilds them with new
            // DateTime(ticks), which always has DateTimeKind.Unspecified, whatever Kind the saved
            // value had.
            stream.WriteLong( chromatogram.AnalyseDate.Ticks );
            stream.WriteString( chromatogram.Comment );
            stream.WriteString( chromatogram.Name );
            stream.WriteInt( chromatogram.Number );
            stream.WriteString( chromatogram.Parent );
            stream.WriteBool( chromatogram.IsMethod );
            stream.WriteBool( chromatogram.IsReject );
            stream.WriteString( chromatogram.User );
            stream.WriteInt( chromatogram.Revision );
            // The sample block sits between Revision and the full-only block, and LoadChromatogram
            // reads it at the same point.
            SaveChromatogramSample( chromatogram.Sample, stream );
            // The instrument strings, the four process settings and the process list exist only in
            // the full form, written for the package's main chromatogram.
            if( full )
            {
                stream.WriteString( chromatogram.Instrument );
                stream.WriteString( chromatogram.InstrumentXml );

                // The four process settings are written in the order calibration, identification,
                // integration, quantitation, followed by the process list. The loader calls its
                // methods in the same sequence.
                SaveProcessCalibration( chromatogram.ProcessCalibration, stream );
                SaveProcessIdentification( chromatogram.ProcessIdentification, stream );
                SaveProcessIntegration( chromatogram.ProcessIntegration, stream );
                SaveProcessQuantitation( chromatogram.ProcessQuantitation, stream );
                SaveProcesses( chromatogram.Processes, stream );
            }
            SaveExtras( chromatogram.Extras, stream );
            SaveChannels( chromatogram.Channels, stream, full );
        }

        /// <summary>
        /// Mirror of SaveChromatrogram. It assigns properties on the object it receives and does
        /// not reassign the ref parameter. Every value must be read in the same position it was
        /// written, or all later fields shift.
        /// </summary>
        private static void LoadChromatogram( ref Chromatogram.Model.Chromatogram chromatogram, System.IO.Stream stream, bool full )
        {
            // The byte is cast straight back to the enum without a range check, so an undefined
            // value becomes an enum value with no name.
            chromatogram.Purpose = (ChromatogramPurpose)stream.ReadUByte();
            chromatogram.AmbientPressure = stream.ReadDouble();
            chromatogram.AmbientTemperature = stream.ReadDouble();
            // Rebuilds the analysis date from its stored ticks, with Kind set to Unspecified.
            chromatogram.AnalyseDate = new DateTime( stream.ReadLong() );
            chromatogram.Comment = stream.ReadString();
            chromatogram.Name = stream.ReadString();
            chromatogram.Number = stream.ReadInt();
            chromatogram.Parent = stream.ReadString();
            chromatogram.IsMethod = stream.ReadBool();
            chromatogram.IsReject = stream.ReadBool();
            chromatogram.User = stream.ReadString();
            chromatogram.Revision = stream.ReadInt();
            // A property cannot be passed by ref, so the current Sample is copied into a local and
            // the local is passed. The same pattern repeats for every nested part below.
            var sample = chromatogram.Sample;
            LoadChromatogramSample( ref sample, stream );
            // Must match the full value used when saving. Reading a short record with full = true
            // would read channel data as instrument strings and put everything after it out of
            // step.
            if( full )
            {
                chromatogram.Instrument = stream.ReadString();
                chromatogram.InstrumentXml = stream.ReadString();

                var calibration = chromatogram.ProcessCalibration;
                var ident = chromatogram.ProcessIdentification;
                var integ = chromatogram.ProcessIntegration;
                var quant = chromatogram.ProcessQuantitation;
                var pp = chromatogram.Processes;
                LoadProcessCalibration( ref calibration, stream );
                LoadProcessIdentification( ref ident, stream );
                LoadProcessIntegration( ref integ, stream );
                LoadProcessQuantitation( ref quant, stream );
                LoadProcesses( ref pp, stream );
            }
            // Extras and channels come last in both forms, after the full-only block.
            var extras = chromatogram.Extras;
            LoadExtras( ref extras, stream );

            var channels = chromatogram.Channels;
            LoadChannels( ref channels, stream, full );
        }

        #region ProcessCalibration
        /// <summary>
        /// Two enum settings, one byte each: SignificanceCheck first, then Type.
        /// </summary>
        private static void SaveProcessCalibration( ProcessCalibration processCalibration, System.IO.Stream stream )
        {
            stream.WriteUByte( (byte) processCalibration.SignificanceCheck );
            stream.WriteUByte( (byte) processCalibration.Type );
        }

        private static void LoadProcessCalibration( ref ProcessCalibration processCalibration, System.IO.Stream stream )
        {
            processCalibration.SignificanceCheck = (SignificanceCheck) stream.ReadUByte();
            processCalibration.Type = (CalibrationType) stream.ReadUByte();
        }
        #endregion
        #region ProcessIdentification
        /// <summary>
        /// Layout: DeadTime as a double, then the Index byte, the RemoveUnknowns flag and two
        /// IdentificationWindow bytes, Reper before Usual. Swapping the last two in only one method
        /// would silently exchange the two settings on load.
        /// </summary>
        private static void SaveProcessIdentification( ProcessIdentification processIdentification, System.IO.Stream stream )
        {
            stream.WriteDouble( processIdentification.DeadTime );
            stream.WriteUByte( (byte) processIdentification.Index );
            stream.WriteBool( processIdentification.RemoveUnknowns );
            stream.WriteUByte( (byte) processIdentification.Reper );
            stream.WriteUByte( (byte) processIdentification.Usual );
        }

        private static void LoadProcessIdentification( ref ProcessIdentification processIdentification, System.IO.Stream stream )
        {
            processIdentification.DeadTime = stream.ReadDouble();
            processIdentification.Index = (IdentificationIndex) stream.ReadUByte();
            processIdentification.RemoveUnknowns = stream.ReadBool();
            processIdentification.Reper = (IdentificationWindow) stream.ReadUByte();
            processIdentification.Usual = (IdentificationWindow) stream.ReadUByte();
        }
        #endregion
        #region ProcessIntegration
        /// <summary>
        /// Ten doubles followed by a flag and an enum byte. The loader relies only on position, so
        /// reordering any two doubles here without the same change in LoadProcessIntegration swaps
        /// their values with no error.
        /// </summary>
        private static void SaveProcessIntegration( ProcessIntegration processIntegration, System.IO.Stream stream )
        {
            stream.WriteDouble( processIntegration.Width1 );
            stream.WriteDouble( processIntegration.Width2 );
            stream.WriteDouble( processIntegration.Threshold );
            stream.WriteDouble( processIntegration.Asymmetry );
            stream.WriteDouble( processIntegration.Plateau );
            stream.WriteDouble( processIntegration.Base );
            stream.WriteDouble( processIntegration.Rider );
            stream.WriteDouble( processIntegration.MinArea );
            stream.WriteDouble( processIntegration.MinHeight );
            stream.WriteDouble( processIntegration.MinWidth );
            stream.WriteBool( processIntegration.DisableEvents );
            stream.WriteUByte( (byte) processIntegration.Template );
        }

        private static void LoadProcessIntegration( ref ProcessIntegration processIntegration, System.IO.Stream stream )
        {
            processIntegration.Width1 = stream.ReadDouble();
            processIntegration.Width2 = stream.ReadDouble();
            processIntegration.Threshold = stream.ReadDouble();
            processIntegration.Asymmetry = stream.ReadDouble();
            processIntegration.Plateau = stream.ReadDouble();
            processIntegration.Base = stream.ReadDouble();
            processIntegration.Rider = stream.ReadDouble();
            processIntegration.MinArea = stream.ReadDouble();
            processIntegration.MinHeight = stream.ReadDouble();
            processIntegration.MinWidth = stream.ReadDouble();
            processIntegration.DisableEvents = stream.ReadBool();
            processIntegration.Template = (IntegrationTemplate) stream.ReadUByte();
        }
        #endregion
        #region ProcessQuantitation
        /// <summary>
        /// Two enum bytes, the Norm double and the Basic string, in that order.
        /// </summary>
        private static void SaveProcessQuantitation( ProcessQuantitation processQuantitation, System.IO.Stream stream )
        {
            stream.WriteUByte( (byte) processQuantitation.Average );
            stream.WriteUByte( (byte) processQuantitation.Unknowns );
            stream.WriteDouble( processQuantitation.Norm );
            stream.WriteString( processQuantitation.Basic );
        }

        private static void LoadProcessQuantitation( ref ProcessQuantitation processQuantitation, System.IO.Stream stream )
        {
            processQuantitation.Average = (ConcentrationAverage) stream.ReadUByte();
            processQuantitation.Unknowns = (DefaultResponse) stream.ReadUByte();
            processQuantitation.Norm = stream.ReadDouble();
            processQuantitation.Basic = stream.ReadString();
        }
        #endregion
        #region ChromatogramSample
        /// <summary>
        /// The sampling date follows the same tick-only rule as the chromatogram header. Volume is
        /// written as a DeltaValue pair, Delta before Value.
        /// </summary>
        private static void SaveChromatogramSample( ChromatogramSample sample, System.IO.Stream stream )
        {
            stream.WriteDouble( sample.Dilution );
            stream.WriteString( sample.Name );
            stream.WriteLong( sample.SamplingDate.Ticks );
            stream.WriteString( sample.SamplingPlace );
            stream.WriteString( sample.Vial );
            SaveDeltaValue( sample.Volume, stream );
        }

        /// <summary>
        /// Reads the same six parts in the same order. Volume is filled through a local because a
        /// property cannot be a ref argument.
        /// </summary>
        private static void LoadChromatogramSample( ref ChromatogramSample sample, System.IO.Stream stream )
        {
            sample.Dilution = stream.ReadDouble();
            sample.Name = stream.ReadString();
            sample.SamplingDate = new DateTime( stream.ReadLong() );
            sample.SamplingPlace = stream.ReadString();
            sample.Vial = stream.ReadString();
            var volume = sample.Volume;
            LoadDeltaValue( ref volume, stream );
        }
        #endregion
        #region Processes
        /// <summary>
        /// Writes a count, then each process's flag, id and extras. An empty list writes just the
        /// count, and the loader then adds nothing.
        /// </summary>
        private static void SaveProcesses( Processes processes, System.IO.Stream stream )
        {
            stream.WriteCount( processes.Count );
            foreach( var process in processes )
            {
                SaveProcess( process, stream );
            }
        }

        /// <summary>
        /// Appends to the list it is given without clearing it, so loaded processes come after any
        /// entries the list already holds.
        /// </summary>
        private static void LoadProcesses( ref Processes processes, System.IO.Stream stream )
        {
            int count = stream.ReadCount();
            for( int i = 0; i < count; i++ )
            {
                // A new Process per entry keeps each list element a separate object.
                Process process = new Process();
                LoadProcess( ref process, stream );
                processes.Add( process );
            }
        }
        #region Process
        /// <summary>
        /// Each process carries its own extras block, encoded exactly like chromatogram and channel
        /// extras.
        /// </summary>
        private static void SaveProcess( Process process, System.IO.Stream stream )
        {
            stream.WriteBool( process.IsEnabled );
            stream.WriteString( process.Id );
            SaveExtras( process.Extras, stream );
        }

        private static void LoadProcess( ref Process process, System.IO.Stream stream )
        {
            process.IsEnabled = stream.ReadBool();
            process.Id = stream.ReadString();
            var extras = process.Extras;
            LoadExtras( ref extras, stream );
        }
        #endregion
        #endregion
        /// <summary>
        /// Tag byte written before each extra value. Members are numbered implicitly from Null = 0
        /// upward, so DateTime is 13. Inserting or reordering members renumbers every later tag and
        /// breaks reading of existing files; adding at the end keeps them readable.
        /// </summary>
        private enum TypeValue
        {
            Null = 0, Bool, String, Char, Byte, Short, UShort, Int32, UInt32, Int64, UInt64, Double, Float, DateTime
        }
        #region Extras
        /// <summary>
        /// Each extra is written as Key, Name, Group, a TypeValue tag byte, then the value in the
        /// form that tag implies. The is checks match exact runtime types, so a boxed enum matches
        /// none of them and falls through to the final branch.
        /// </summary>
        private static void SaveExtras( Extras extras, System.IO.Stream stream )
        {
            stream.WriteCount( extras.Count );
            foreach( var extraHandler in extras )
            {
                // The three strings come before the tag so LoadExtras can read them before
                // deciding how to read the value.
                stream.WriteString( extraHandler.Key );
                stream.WriteString( extraHandler.Name );
                stream.WriteString( extraHandler.Group );
                var value = extraHandler.Value;
                // A null value gets only the tag and no payload, and LoadExtras reads nothing more
                // for it.
                if( value == null ) stream.WriteUByte( (byte)TypeValue.Null );
                else if( value is bool )
                {
                    stream.WriteUByte( (byte) TypeValue.Bool );
                    stream.WriteBool( (bool) value );
                }
                else if( value is string )
                {
                    stream.WriteUByte( (byte) TypeValue.String );
                    stream.WriteString( (string) value );
                }
                else if( value is char )
                {
                    stream.WriteUByte( (byte) TypeValue.Char );
                    stream.WriteChar( (char) value );
                }
                else if( value is byte )
                {
                    stream.WriteUByte( (byte) TypeValue.Byte );
                    stream.WriteByte( (byte) value );
                }
                else if( value is short )
                {
                    stream.WriteUByte( (byte) TypeValue.Short );
                    stream.WriteShort( (short) value );
                }
                else if( value is ushort )
                {
                    stream.WriteUByte( (byte) TypeValue.UShort );
                    stream.WriteUShort( (ushort) value );
                }
                else if( value is int )
                {
                    stream.WriteUByte( (byte) TypeValue.Int32 );
                    stream.WriteInt( (int) value );
                }
                else if( value is uint )
                {
                    stream.WriteUByte( (byte) TypeValue.UInt32 );
                    stream.WriteUInt( (uint) value );
                }
                else if( value is long )
                {
                    stream.WriteUByte( (byte) TypeValue.Int64 );
                    stream.WriteLong( (long) value );
                }
                else if( value is ulong )
                {
                    stream.WriteUByte( (byte) TypeValue.UInt64 );
                    stream.WriteULong( (ulong) value );
                }
                else if( value is double )
                {
                    stream.WriteUByte( (byte) TypeValue.Double );
                    stream.WriteDouble( (double) value );
                }
                else if( value is float )
                {
                    stream.WriteUByte( (byte) TypeValue.Float );
                    stream.WriteFloat( (float) value );
                }
                else if( value is DateTime )
                {
                    stream.WriteUByte( (byte) TypeValue.DateTime );
                    // DateTime values keep only their ticks, as elsewhere in the file.
                    stream.WriteLong( ( (DateTime) value ).Ticks );
                }
                else
                {
                    // Values of any other type are tried as a boxed int. Unboxing works for an
                    // enum whose underlying type is int, so such a value is stored as Int32 and
                    // comes back from LoadExtras as a plain int, not as the enum. Any other type
                    // throws the cast exception and is stored with a Null tag, so its value is
                    // dropped.
                    try
                    {
                        int r = (int)value;
                        stream.WriteUByte((byte) TypeValue.Int32);
                        stream.WriteInt(r);
                    }
                    catch(Exception)
                    {
                        stream.WriteUByte((byte) TypeValue.Null);
                        Thread.Sleep(0);
                    }
                }
            }
        }

        /// <summary>
        /// Reads count entries, each as three strings and a tag, and appends one new Extra per
        /// entry to the given collection. The tag decides how the value is read. A tag that is not
        /// a TypeValue member throws, because no length is stored and the start of the next entry
        /// could not be found anyway.
        /// </summary>
        private static void LoadExtras( ref Extras extras, System.IO.Stream stream )
        {
            int count = stream.ReadCount();
            for( int i = 0; i < count; i++ )
            {
                string key = stream.ReadString();
                string name = stream.ReadString();
                string group = stream.ReadString();
                // The tag is read after the three strings, matching the write order in SaveExtras.
                switch( (TypeValue) stream.ReadUByte() )
                {
                    case TypeValue.Null:
                        // A Null tag carries no payload, so nothing more is read before the next
                        // entry.
                        extras.Add( new Extra
                            {
                                Group = group,
                                Key = key,
                                Name = name,
                                Value = null
                            } );
                        break;
                    case TypeValue.Bool:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = stream.ReadBool()
                        } );
                        break;
                    case TypeValue.String:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = stream.ReadString()
                        } );
                        break;
                    case TypeValue.Char:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = stream.ReadChar()
                        } );
                        break;
                    case TypeValue.Byte:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = stream.ReadByte()
                        } );
                        break;
                    case TypeValue.Short:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = stream.ReadShort()
                        } );
                        break;
                    case TypeValue.UShort:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = stream.ReadUShort()
                        } );
                        break;
                    case TypeValue.Int32:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = stream.ReadInt()
                        } );
                        break;
                    case TypeValue.UInt32:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = stream.ReadUInt()
                        } );
                        break;
                    case TypeValue.Int64:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = stream.ReadLong()
                        } );
                        break;
                    case TypeValue.UInt64:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = stream.ReadULong()
                        } );
                        break;
                    case TypeValue.Double:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = stream.ReadDouble()
                        } );
                        break;
                    case TypeValue.Float:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = stream.ReadFloat()
                        } );
                        break;
                    case TypeValue.DateTime:
                        extras.Add( new Extra
                        {
                            Group = group,
                            Key = key,
                            Name = name,
                            Value = new DateTime( stream.ReadLong() )
                        } );
                        break;
                    // An unknown tag stops loading here, and LoadPackageEx turns the exception
                    // into a null result.
                    default: throw new Exception( "Тип не найден" );
                }
            }
        }
        #endregion

        #region Channels
        /// <summary>
        /// The full flag goes to every channel and controls whether peaks get their extra data and
        /// whether markers are written.
        /// </summary>
        private static void SaveChannels( Channels channels, System.IO.Stream stream, bool full )
        {
            stream.WriteCount( channels.Count );
            foreach( var channel in channels )
            {
                SaveChannel( channel, stream, full );
            }
        }

        /// <summary>
        /// Each stored channel becomes a new Channel appended to the given collection, read with
        /// the same full flag that was used to save it.
        /// </summary>
        private static void LoadChannels( ref Channels channels, System.IO.Stream stream, bool full )
        {
            int count = stream.ReadCount();
            for( int i = 0; i < count; i++ )
            {
                Channel channel = new Channel();
                LoadChannel( ref channel, stream, full );
                channels.Add( channel );
            }
        }
        #region Channel
        /// <summary>
        /// Channel layout: name, response unit, samples, peaks, extras, and in full form the
        /// markers last. Because markers come after extras, a short channel simply ends earlier.
        /// </summary>
        private static void SaveChannel( Channel channel, System.IO.Stream stream, bool full )
        {
            stream.WriteString( channel.Name );
            stream.WriteString( channel.ResponseUnit );
            SaveSamples( channel.Samples, stream );
            SavePeaks( channel.Peaks, stream, full );
            SaveExtras( channel.Extras, stream );
            if( full )
            {
                SaveMarkers( channel.Markers, stream );
            }
        }

        /// <summary>
        /// Reads in SaveChannel's order. Each nested collection is filled through a local because
        /// properties cannot be ref arguments.
        /// </summary>
        private static void LoadChannel( ref Channel channel, System.IO.Stream stream, bool full )
        {
            channel.Name = stream.ReadString();
            channel.ResponseUnit = stream.ReadString();
            var samples = channel.Samples;
            LoadSamples( ref samples, stream );
            var peaks = channel.Peaks;
            LoadPeaks( ref peaks, stream, full );
            var extras = channel.Extras;
            LoadExtras( ref extras, stream );
            if( full )
            {
                var markers = channel.Markers;
                LoadMarkers( ref markers, stream );
            }
        }
        #region Samples
        /// <summary>
        /// The calculation block comes first, then StartTime and Frequency, then the raw data as a
        /// count followed by one double per point in stored order.
        /// </summary>
        private static void SaveSamples( Samples samples, System.IO.Stream stream )
        {
            SaveSamplesCalculation( samples.Calculation, stream );
            stream.WriteDouble( samples.StartTime );
            stream.WriteDouble( samples.Frequency );
            // Writing the count first lets the loader size its array before reading any point.
            stream.WriteCount( samples.Data.Count );
            foreach( var sample in samples.Data )
            {
                stream.WriteDouble( sample );
            }
        }

        /// <summary>
        /// Reads the points into a new array sized from the stored count and assigns it whole to
        /// Data, replacing whatever data was there. A count of zero gives an empty array.
        /// </summary>
        private static void LoadSamples( ref Samples samples, System.IO.Stream stream )
        {
            var calculation = samples.Calculation;
            LoadSamplesCalculation( ref calculation, stream );
            samples.StartTime = stream.ReadDouble();
            samples.Frequency = stream.ReadDouble();
            int count = stream.ReadCount();
            double[] data = new double[count];
            for( int i = 0; i < count; i++ )
            {
                data[ i ] = stream.ReadDouble();
            }
            samples.Data = data;
        }
        #region SamplesCalculation
        /// <summary>
        /// Six doubles: drift and noise for amperage and voltage, then the StartTime and EndTime
        /// pair.
        /// </summary>
        private static void SaveSamplesCalculation( SamplesCalculation calculation, System.IO.Stream stream )
        {
            stream.WriteDouble( calculation.DriftAmperage );
            stream.WriteDouble( calculation.DriftVoltage );
            stream.WriteDouble( calculation.NoiseAmperage );
            stream.WriteDouble( calculation.NoiseVoltage );
            stream.WriteDouble( calculation.StartTime );
            stream.WriteDouble( calculation.EndTime );
        }

        private static void LoadSamplesCalculation( ref SamplesCalculation calculation, System.IO.Stream stream )
        {
            calculation.DriftAmperage = stream.ReadDouble();
            calculation.DriftVoltage = stream.ReadDouble();
            calculation.NoiseAmperage = stream.ReadDouble();
            calculation.NoiseVoltage = stream.ReadDouble();
            calculation.StartTime = stream.ReadDouble();
            calculation.EndTime = stream.ReadDouble();
        }
        #endregion
        #endregion
        #region Markers
        /// <summary>
        /// A count followed by each marker. Markers appear only in full-form channels.
        /// </summary>
        private static void SaveMarkers( Markers markers, System.IO.Stream stream )
        {
            stream.WriteCount( markers.Count );
            foreach( var marker in markers )
            {
                SaveMarker( marker, stream );
            }
        }

        /// <summary>
        /// Appends one new Marker per stored entry to the collection it is given, without clearing
        /// it first.
        /// </summary>
        private static void LoadMarkers( ref Markers markers, System.IO.Stream stream )
        {
            int count = stream.ReadCount();
            for( int i = 0; i < count; i++ )
            {
                Marker marker = new Marker();
                LoadMarker( ref marker, stream );
                markers.Add( marker );
            }
        }
        #region Marker
        /// <summary>
        /// Each marker is Group, Time, Type, Value, alternating string and double. The loader reads
        /// them back in the same alternation.
        /// </summary>
        private static void SaveMarker( Marker marker, System.IO.Stream stream )
        {
            stream.WriteString( marker.Group );
            stream.WriteDouble( marker.Time );
            stream.WriteString( marker.Type );
            stream.WriteDouble( marker.Value );
        }

        private static void LoadMarker( ref Marker marker, System.IO.Stream stream )
        {
            marker.Group = stream.ReadString();
            marker.Time = stream.ReadDouble();
            marker.Type = stream.ReadString();
            marker.Value = stream.ReadDouble();
        }
        #endregion
        #endregion
        #region Peaks
        /// <summary>
        /// Every peak is saved with the same full flag as its channel.
        /// </summary>
        private static void SavePeaks( Peaks peaks, System.IO.Stream stream, bool full )
        {
            stream.WriteCount( peaks.Count );
            foreach( var peak in peaks )
            {
                SavePeak( peak, stream, full );
            }
        }

        /// <summary>
        /// Appends one new Peak per stored entry. The full flag must match the one used in
        /// SavePeaks, or the full-only fields are skipped or read from the wrong place.
        /// </summary>
        private static void LoadPeaks( ref Peaks peaks, System.IO.Stream stream, bool full )
        {
            int count = stream.ReadCount();
            for( int i = 0; i < count; i++ )
            {
                Peak peak = new Peak();
                LoadPeak( ref peak, stream, full );
                peaks.Add( peak );
            }
        }
        #region Peak
        /// <summary>
        /// The short form stores identity fields, concentration, retention and the basic
        /// calculation. The full form adds Calculation2, the calibration function and the peak
        /// points, in that order.
        /// </summary>
        private static void SavePeak( Peak peak, System.IO.Stream stream, bool full )
        {
            stream.WriteString( peak.Group );
            stream.WriteUByte( (byte) peak.Identification );
            stream.WriteString( peak.Name );
            stream.WriteString( peak.Standard );
            stream.WriteUByte( (byte) peak.Response );
            SavePeakConcentration( peak.Concentration, stream );
            SavePeakRetention( peak.Retention, stream );
            SaveCalculation( peak.Calculation, stream );
            if( full )
            {
                SaveCalculation2( peak.Calculation2, stream );
                SavePeakFunction( peak.CalibrationFunc, stream );
                SavePoints( peak.Points, stream );
            }
        }

        /// <summary>
        /// Reads a peak in SavePeak's order. In full form, CalibrationFunc is replaced by a newly
        /// built function object, and Points is replaced only when the stored presence flag is
        /// true.
        /// </summary>
        private static void LoadPeak( ref Peak peak, System.IO.Stream stream, bool full )
        {
            peak.Group = stream.ReadString();
            peak.Identification = (PeakIdentification) stream.ReadUByte();
            peak.Name = stream.ReadString();
            peak.Standard = stream.ReadString();
            peak.Response = (PeakResponse) stream.ReadUByte();
            var concentratrion = peak.Concentration;
            LoadPeakConcentration( ref concentratrion, stream );
            var retention = peak.Retention;
            LoadPeakRetention( ref retention, stream );
            var calculation = peak.Calculation;
            LoadCalculation( ref calculation, stream );
            if( full )
            {
                var calculation2 = peak.Calculation2;
                LoadCalculation2( ref calculation2, stream );
                peak.CalibrationFunc = LoadPeakFunction( stream );
                // The peak is passed by ref because LoadPoints assigns peak.Points itself, and
                // only when points were stored.
                LoadPoints( ref peak, stream );
            }
        }
        /// <summary>
        /// Tag byte for the kind of calibration function. The values are explicit, so the order of
        /// checks in SavePeakFunction can differ from the numbering: Average is tested before
        /// Tabular but still writes 3.
        /// </summary>
        enum TypeFunction
        {
            PolynomialCalibrationFunction = 0, PiecewiseCalibrationFunction = 1, TabularCalibrationFunction = 2, AverageCalibrationFunction = 3
        }
        #region CalibrationFunction
        private static void SavePeakFunction( CalibrationFunction function, System.IO.Stream stream )
        {
            // Polynomial layout: Degree, then statistics values mixed with four flags, three
            // deviation doubles, and finally the Delta and K coefficient lists.
            if( function is PolynomialCalibrationFunction ) // 0 = PolynomialCalibrationFunction
            {
                stream.WriteUByte( (byte) TypeFunction.PolynomialCalibrationFunction);
                var func = (PolynomialCalibrationFunction)function;
                var stat = func.Statistics;
                stream.WriteInt( func.Degree );
                stream.WriteDouble( stat.Determination );
                stream.WriteInt( stat.Freedom );
                stream.WriteBool( func.IsAddition );
                // This slot always holds false. LoadPeakFunction reads the byte back into a local
                // so that IsK0Zero and every field after it stay at the right position.
                stream.WriteBool( false );//isSignificant
                stream.WriteBool( func.IsK0Zero );
                stream.WriteBool( func.IsLogarithmic );
                stream.WriteDouble( stat.RelativeStandardDeviation );
                stream.WriteDouble( stat.ResidualStandardDeviation );
                stream.WriteDouble( stat.StandardDeviation );

                // Delta comes before K, and the loader fills the lists in that order.
                SaveDoubles( func.Delta, stream );
                SaveDoubles( func.K, stream );
            }
            else if( function is PiecewiseCalibrationFunction ) // 1 = PiecewiseCalibrationFunction
            {
                stream.WriteUByte( (byte)TypeFunction.PiecewiseCalibrationFunction );
                SaveCalibrationPoints( ( (PiecewiseCalibrationFunction) function ).Points, stream );
            }
            else if( function is AverageCalibrationFunction ) // 3 = AverageCalibrationFunction
            {
                stream.WriteUByte( (byte) TypeFunction.AverageCalibrationFunction);
                var func = (AverageCalibrationFunction) function;
                stream.WriteDouble( func.K );
            }
            else if( function is TabularCalibrationFunction ) // 2 = TabularCalibrationFunction
            {
                stream.WriteUByte( (byte) TypeFunction.TabularCalibrationFunction);
                var func = (TabularCalibrationFunction) function;
                stream.WriteDouble( func.K );
            }
        }

        /// <summary>
        /// Reads the tag byte and builds a new function of that kind. The Polynomial case fills the
        /// Statistics, Delta and K objects that the new instance already holds. The Piecewise case
        /// sets Points to a new array. Tabular and Average each read a single double K.
        /// </summary>
        private static CalibrationFunction LoadPeakFunction( System.IO.Stream stream )
        {
            TypeFunction typeFunction = (TypeFunction)stream.ReadUByte();
            switch( typeFunction )
            {
                case TypeFunction.PolynomialCalibrationFunction: // 0 = PolynomialCalibrationFunction
                    {
                        var func = new PolynomialCalibrationFunction();
                        var stat = func.Statistics;
                        // The read order here repeats the write order in SavePeakFunction field
                        // for field: Degree, Determination, Freedom, then the four flags.
                        func.Degree = stream.ReadInt();
                        stat.Determination = stream.ReadDouble();
                        stat.Freedom = stream.ReadInt();
                        func.IsAddition = stream.ReadBool();
                        // Reads the slot SavePeakFunction fills with a fixed false, keeping the
                        // following fields aligned.
                        bool isSignificant = stream.ReadBool();
                        func.IsK0Zero = stream.ReadBool();
                        func.IsLogarithmic = stream.ReadBool();
                        stat.RelativeStandardDeviation = stream.ReadDouble();
                        stat.ResidualStandardDeviation = stream.ReadDouble();
                        stat.StandardDeviation = stream.ReadDouble();

                        var delta = func.Delta;
                        LoadDoubles( ref delta, stream );
                        var k = func.K;
                        LoadDoubles( ref k, stream );
                        return func;
                    }
                case TypeFunction.PiecewiseCalibrationFunction: // 1 = PiecewiseCalibrationFunction
                    {
                        return new PiecewiseCalibrationFunction() { Points = LoadCalibrationPoints( stream ) };
                    }
                case TypeFunction.TabularCalibrationFunction: // 2 = TabularCalibrationFunction
                    {
                        return new TabularCalibrationFunction() { K = stream.ReadDouble() };
                    }
                case TypeFunction.AverageCalibrationFunction: // 3 = AverageCalibrationFunction
                    {
                        return new AverageCalibrationFunction() { K = stream.ReadDouble() };
                    }
                // Any other tag throws, and LoadPackageEx turns the exception into a null result.
                default: throw new Exception( "Неизвестная функция" );
            }
        }
        #region CalibrationPoint[]
        /// <summary>
        /// Writes the number of points, then Quantity followed by Response for each point.
        /// </summary>
        private static void SaveCalibrationPoints( CalibrationPoint[] points, System.IO.Stream stream )
        {
            stream.WriteCount( points.Length );
            foreach( var point in points )
            {
                stream.WriteDouble( point.Quantity );
                stream.WriteDouble( point.Response );
            }
        }

        /// <summary>
        /// Sizes the array from the stored count and fills both fields of each element in place. A
        /// count of zero returns an empty array.
        /// </summary>
        private static CalibrationPoint[] LoadCalibrationPoints( System.IO.Stream stream )
        {
            int count = stream.ReadCount();
            CalibrationPoint[] points = new CalibrationPoint[count];
            for( int i = 0; i < count; i++ )
            {
                points[ i ].Quantity = stream.ReadDouble();
                points[ i ].Response = stream.ReadDouble();
            }
            return points;
        }
        #endregion
        #endregion
        #region Doubles
        /// <summary>
        /// Each coefficient is preceded by its index as one raw byte. For the values 2.5 and 0.1,
        /// the stream holds the count, then 0 and 2.5, then 1 and 0.1. LoadDoubles uses the index
        /// bytes as a check.
        /// </summary>
        private static void SaveDoubles( Doubles values, System.IO.Stream stream )
        {
            stream.WriteCount( values.Count );
            for( int i = 0; i < values.Count; i++ )
            {
                stream.WriteByte( (byte) i ); //степень
                stream.WriteDouble( values[ i ] );
            }
        }

        /// <summary>
        /// Appends to the given list after checking that each index byte equals its position. A
        /// mismatch means the stream is out of step, and the method throws.
        /// </summary>
        private static void LoadDoubles( ref Doubles doubles, System.IO.Stream stream )
        {
            int count = stream.ReadCount();
            for( int i = 0; i < count; i++ )
            {
                // Stream.ReadByte returns an int and gives -1 at the end of the stream, so an
                // exhausted stream also fails the comparison below.
                var degree = stream.ReadByte();
                if( degree != i )
                {
                    throw new Exception();
                }
                doubles.Add( stream.ReadDouble() );
            }
        }
        #endregion
        #region PeakPoints
        /// <summary>
        /// A leading flag records whether points exist: false alone for null, or true followed by
        /// Begin, Top and End as time/response pairs.
        /// </summary>
        private static void SavePoints( PeakPoints peakPoints, System.IO.Stream stream )
        {
            if( peakPoints == null )
            {
                stream.WriteBool( false );
                return;
            }
            stream.WriteBool( true );
            SaveTimeResponse( peakPoints.Begin, stream );
            SaveTimeResponse( peakPoints.Top, stream );
            SaveTimeResponse( peakPoints.End, stream );
        }

        /// <summary>
        /// When the flag is false, the method returns at once and peak.Points keeps whatever it
        /// already held. Otherwise a new PeakPoints is filled and assigned.
        /// </summary>
        private static void LoadPoints( ref Peak peak, System.IO.Stream stream )
        {
            if( stream.ReadBool() == false )
            {
                return;
            }
            var peakPoints = new PeakPoints();
            // One local is reused for all three points. Each time it is taken from the new
            // object's property and then loaded.
            var peakPoit = peakPoints.Begin;
            LoadTimeResponse( ref peakPoit, stream );
            peakPoit = peakPoints.Top;
            LoadTimeResponse( ref peakPoit, stream );
            peakPoit = peakPoints.End;
            LoadTimeResponse( ref peakPoit, stream );
            // Points is assigned only after all three pairs have been read, so an exception
            // partway through leaves the peak's previous Points in place.
            peak.Points = peakPoints;
        }

        #endregion
        #region PeakConcentration
        /// <summary>
        /// Six fields in fixed order: five doubles, Delta first, then the Unit string.
        /// </summary>
        private static void SavePeakConcentration( PeakConcentration peakConcentration, System.IO.Stream stream )
        {
            stream.WriteDouble( peakConcentration.Delta );
            stream.WriteDouble( peakConcentration.Value );
            stream.WriteDouble( peakConcentration.MinLimit );
            stream.WriteDouble( peakConcentration.MaxLimit );
            stream.WriteDouble( peakConcentration.Multiplier );
            stream.WriteString( peakConcentration.Unit );
        }

        private static void LoadPeakConcentration( ref PeakConcentration peakConcentration, System.IO.Stream stream )
        {
            peakConcentration.Delta = stream.ReadDouble();
            peakConcentration.Value = stream.ReadDouble();
            peakConcentration.MinLimit = stream.ReadDouble();
            peakConcentration.MaxLimit = stream.ReadDouble();
            peakConcentration.Multiplier = stream.ReadDouble();
            peakConcentration.Unit = stream.ReadString();
        }
        #endregion
        #region PeakRetention
        /// <summary>
        /// Retention stores the time window first, then two PercentValue pairs, Index before Time.
        /// </summary>
        private static void SavePeakRetention( PeakRetention peakRetention, System.IO.Stream stream )
        {
            stream.WriteDouble( peakRetention.BeginTime );
            stream.WriteDouble( peakRetention.EndTime );
            SavePercentValue( peakRetention.Index, stream );
            SavePercentValue( peakRetention.Time, stream );
        }

        private static void LoadPeakRetention( ref PeakRetention peakRetention, System.IO.Stream stream )
        {
            peakRetention.BeginTime = stream.ReadDouble();
            peakRetention.EndTime = stream.ReadDouble();
            var value = peakRetention.Index;
            LoadPercentValue( ref value, stream );
            value = peakRetention.Time;
            LoadPercentValue( ref value, stream );
        }

        /// <summary>
        /// Percent comes before Value in both this method and LoadPercentValue.
        /// </summary>
        private static void SavePercentValue( PercentValue percentValue, System.IO.Stream stream )
        {
            stream.WriteDouble( percentValue.Percent );
            stream.WriteDouble( percentValue.Value );
        }

        private static void LoadPercentValue( ref PercentValue percentValue, System.IO.Stream stream )
        {
            percentValue.Percent = stream.ReadDouble();
            percentValue.Value = stream.ReadDouble();
        }
        #endregion
        #region TimeResponse
        /// <summary>
        /// One time/response pair, Time first. Each of the three peak points uses this layout.
        /// </summary>
        private static void SaveTimeResponse( TimeResponse timeResponse, System.IO.Stream stream )
        {
            stream.WriteDouble( timeResponse.Time );
            stream.WriteDouble( timeResponse.Response );
        }

        private static void LoadTimeResponse( ref TimeResponse timeResponse, System.IO.Stream stream )
        {
            timeResponse.Time = stream.ReadDouble();
            timeResponse.Response = stream.ReadDouble();
        }
        #endregion

        #region PeakCalculation2
        /// <summary>
        /// Writes the base PeakCalculation fields first through SaveCalculation, then Amplitude,
        /// AmplitudePercent and Count. LoadCalculation2 follows the same split.
        /// </summary>
        private static void SaveCalculation2( PeakCalculation2 calculation2, System.IO.Stream stream )
        {
            SaveCalculation( calculation2, stream );
            stream.WriteDouble( calculation2.Amplitude );
            stream.WriteDouble( calculation2.AmplitudePercent );
            stream.WriteInt( calculation2.Count );
        }

        private static void LoadCalculation2( ref PeakCalculation2 calculation2, System.IO.Stream stream )
        {
            // This call resolves to the PeakCalculation2 overload of LoadCalculation, since a ref
            // argument's type must match the parameter exactly.
            LoadCalculation( ref calculation2, stream );
            calculation2.Amplitude = stream.ReadDouble();
            calculation2.AmplitudePercent = stream.ReadDouble();
            calculation2.Count = stream.ReadInt();
        }
        #endregion
        #region PeakCalculation
        /// <summary>
        /// Fixed order of the basic calculation: seven doubles, the Concentration pair, seven more
        /// doubles, the Volume pair, then Width. The same layout is used for Calculation and as the
        /// first part of Calculation2.
        /// </summary>
        private static void SaveCalculation( PeakCalculation calculation, System.IO.Stream stream )
        {
            stream.WriteDouble( calculation.Accuracy );
            stream.WriteDouble( calculation.AccuracyPercent );
            stream.WriteDouble( calculation.CalibrationAccuracy );
            stream.WriteDouble( calculation.CalibrationAccuracyPercent );
            stream.WriteDouble( calculation.Area );
            stream.WriteDouble( calculation.AreaPercent );
            stream.WriteDouble( calculation.Asymmetry );
            SaveDeltaValue( calculation.Concentration, stream );
            stream.WriteDouble( calculation.Height );
            stream.WriteDouble( calculation.HeightPercent );
            stream.WriteDouble( calculation.Index );
            stream.WriteDouble( calculation.Plates );
            stream.WriteDouble( calculation.PlatesPerMeter );
            stream.WriteDouble( calculation.Resolution );
            stream.WriteDouble( calculation.Time );
            SaveDeltaValue( calculation.Volume, stream );
            stream.WriteDouble( calculation.Width );
        }

        /// <summary>
        /// A separate overload is needed because a ref argument must match the parameter type
        /// exactly, so a PeakCalculation2 variable cannot be passed to the PeakCalculation version.
        /// Its body repeats that version field for field, so a field added to SaveCalculation must
        /// be read in both overloads.
        /// </summary>
        private static void LoadCalculation( ref PeakCalculation2 calculation, System.IO.Stream stream )
        {
            calculation.Accuracy = stream.ReadDouble();
            calculation.AccuracyPercent = stream.ReadDouble();
            calculation.CalibrationAccuracy = stream.ReadDouble();
            calculation.CalibrationAccuracyPercent = stream.ReadDouble();
            calculation.Area = stream.ReadDouble();
            calculation.AreaPercent = stream.ReadDouble();
            calculation.Asymmetry = stream.ReadDouble();
            var concentration = calculation.Concentration;
            LoadDeltaValue( ref concentration, stream );
            calculation.Height = stream.ReadDouble();
            calculation.HeightPercent = stream.ReadDouble();
            calculation.Index = stream.ReadDouble();
            calculation.Plates = stream.ReadDouble();
            calculation.PlatesPerMeter = stream.ReadDouble();
            calculation.Resolution = stream.ReadDouble();
            calculation.Time = stream.ReadDouble();
            var volume = calculation.Volume;
            LoadDeltaValue( ref volume, stream );
            calculation.Width = stream.ReadDouble();
        }

        /// <summary>
        /// Reads the basic calculation of a short- or full-form peak in SaveCalculation's order.
        /// </summary>
        private static void LoadCalculation( ref PeakCalculation calculation, System.IO.Stream stream )
        {
            calculation.Accuracy = stream.ReadDouble();
            calculation.AccuracyPercent = stream.ReadDouble();
            calculation.CalibrationAccuracy = stream.ReadDouble();
            calculation.CalibrationAccuracyPercent = stream.ReadDouble();
            calculation.Area = stream.ReadDouble();
            calculation.AreaPercent = stream.ReadDouble();
            calculation.Asymmetry = stream.ReadDouble();
            var concentration = calculation.Concentration;
            LoadDeltaValue( ref concentration, stream );
            calculation.Height = stream.ReadDouble();
            calculation.HeightPercent = stream.ReadDouble();
            calculation.Index = stream.ReadDouble();
            calculation.Plates = stream.ReadDouble();
            calculation.PlatesPerMeter = stream.ReadDouble();
            calculation.Resolution = stream.ReadDouble();
            calculation.Time = stream.ReadDouble();
            var volume = calculation.Volume;
            LoadDeltaValue( ref volume, stream );
            calculation.Width = stream.ReadDouble();
        }
        #endregion
        #region DeltaValue
        /// <summary>
        /// Delta comes before Value, and the loader reads them in the same order. The pair is used
        /// for sample volume and for the peak calculation's concentration and volume.
        /// </summary>
        private static void SaveDeltaValue( DeltaValue deltaValue, System.IO.Stream stream )
        {
            stream.WriteDouble( deltaValue.Delta );
            stream.WriteDouble( deltaValue.Value );
        }

        private static void LoadDeltaValue( ref DeltaValue deltaValue, System.IO.Stream stream )
        {
            deltaValue.Delta = stream.ReadDouble();
            deltaValue.Value = stream.ReadDouble();
        }
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion
    }
}
