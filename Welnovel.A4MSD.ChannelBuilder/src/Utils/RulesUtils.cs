/*
 * Reads and writes the current binary rules format: a gzip-compressed stream holding a mark, a
 * format version and three arrays of classic, ignore-segment and China rule definitions, in that
 * order. Each Read helper consumes fields in exactly the order its Write counterpart produces
 * them, so both sides must change together. Both public methods leave the caller's stream open
 * because the gzip wrapper is created with leaveOpen set to true.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.ChannelBuilder.RangeClasses;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Utils;
using Range = Welnovel.A4MSD.ChannelBuilder.RangeClasses.Range;

namespace Welnovel.A4MSD.ChannelBuilder.Utils
{
    public static class RulesUtils
    {
        /// <summary>
        /// Written first by SaveToStream and checked first by LoadFromStream.
        /// </summary>
        public const int MarkRuleDef = 8022021;
        /// <summary>
        /// Highest format version this reader accepts, and the version every save writes.
        /// </summary>
        public const int Version = 1;

        public static RulesDefinition LoadFromStream(Stream stream)
        {
            RulesDefinition rulesDefinition = new RulesDefinition();

            using (GZipStream gzipStream = new GZipStream(stream, CompressionMode.Decompress, true))
            {
                using (Stream buffStream = gzipStream.GetBuffer())
                {
                    using (var binReader = new BinaryReader(buffStream, Encoding.UTF8))
                    {
                        MSUtilsCommon.CheckMark(binReader, MarkRuleDef);

                        var version = MSUtilsCommon.ReadEnum(binReader);
                        // Streams from newer versions are rejected with a RulesException; equal or
                        // older versions are read with the same layout, since nothing below
                        // branches on the version.
                        if (version > Version)
                        {
                            throw new RulesException(string.Format("Версия правил = {0} максимальная поддерживаемая версия = {1}", version, Version));
                        }
                        // ReadClassicRuleDef fills the instance it is given, so classic
                        // definitions pass a fresh ClassicRuleDef while ignore-segment definitions
                        // pass their own subclass.
                        rulesDefinition.ClassicRules = MSUtilsCommon.ReadArray(binReader, () =>
                                                                                             ReadClassicRuleDef(
                                                                                                 binReader,
                                                                                                 new ClassicRuleDef()));
                        rulesDefinition.IgnoreSegments = MSUtilsCommon.ReadArray(binReader, () => ReadIgnoreSegmentRuleDef(binReader));
                        rulesDefinition.ChinaRules = MSUtilsCommon.ReadArray(binReader, () => ReadChinaRuleDef(binReader));
                    }
                }
            }


            return rulesDefinition;
        }

        /// <summary>
        /// Always stamps the current Version, whatever version the definition was loaded from.
        /// </summary>
        public static void SaveToStream(Stream stream, RulesDefinition rulesDefinition)
        {
            using (GZipStream gzipStream = new GZipStream(stream, CompressionMode.Compress, true))
            {
                using (Stream buffStream = gzipStream.GetBuffer())
                {
                    using (BinaryWriter binWriter = new BinaryWriter(buffStream, Encoding.UTF8))
                    {
                        MSUtilsCommon.WriteMark(binWriter, MarkRuleDef);
                        MSUtilsCommon.WriteEnum(binWriter, Version);
                        MSUtilsCommon.WriteArray(binWriter, rulesDefinition.ClassicRules,
                                                 cr => WriteClassicRuleDef(binWriter, cr));
                        MSUtilsCommon.WriteArray(binWriter, rulesDefinition.IgnoreSegments,
                                                 igs => WriteIgnoreSegmentRuleDef(binWriter, igs));
                        MSUtilsCommon.WriteArray(binWriter, rulesDefinition.ChinaRules,
                                                 chr => WriteChinaRuleDef(binWriter, chr));
                    }
                }
            }
        }

        private static ChinaRuleDef ReadChinaRuleDef(BinaryReader binReader)
        {
            // The mass is read as the constructor argument before the initializer reads the name,
            // which matches the write order of mass then name.
            var component = new ChinaComponent(binReader.ReadDouble()) {Name = binReader.ReadString()};
            component.RetentionTime = binReader.ReadDouble();
            component.WindowWidth = binReader.ReadDouble();
            component.SupportMass = MSUtilsCommon.ReadArray(binReader, binReader.ReadDouble);
            return new ChinaRuleDef()
            {Component = component, ScanIds = MSUtilsCommon.ReadArray(binReader, binReader.ReadUInt32)};
        }

        /// <summary>
        /// Writes mass, name, retention time, window width, support masses and scan ids, the order
        /// ReadChinaRuleDef expects.
        /// </summary>
        private static void WriteChinaRuleDef(BinaryWriter binWriter, ChinaRuleDef chrd)
        {
            ChinaComponent component = chrd.Component;
            binWriter.Write(component.Mass);
            MSUtilsCommon.WriteString(binWriter, component.Name);
            binWriter.Write(component.RetentionTime);
            binWriter.Write(component.WindowWidth);
            MSUtilsCommon.WriteArray(binWriter, component.SupportMass, binWriter.Write);
            MSUtilsCommon.WriteArray(binWriter, chrd.ScanIds, binWriter.Write);
        }


        private static IgnoreSegmentRuleDef ReadIgnoreSegmentRuleDef(BinaryReader binReader)
        {
            // ScanNumber comes before the shared classic fields; the cast holds because
            // ReadClassicRuleDef returns the instance it was given.
            return (IgnoreSegmentRuleDef) ReadClassicRuleDef(binReader, new IgnoreSegmentRuleDef { ScanNumber = binReader.ReadInt32()});
        }

        private static void WriteIgnoreSegmentRuleDef(BinaryWriter binWriter, IgnoreSegmentRuleDef isrd)
        {
            binWriter.Write(isrd.ScanNumber);
            WriteClassicRuleDef(binWriter, isrd);

        }

        /// <summary>
        /// Fills the given instance instead of creating one, so subclasses can set their own fields
        /// first; the order is operation, main ranges, addition ranges.
        /// </summary>
        private static ClassicRuleDef ReadClassicRuleDef(BinaryReader binReader, ClassicRuleDef ruleDef)
        {
            ruleDef.RangeOperation = MSUtilsCommon.ReadEnum(binReader);
            ruleDef.MainRanges = MSUtilsCommon.ReadArray(binReader, () => ReadRange(binReader));
            ruleDef.AdditionRanges = MSUtilsCommon.ReadArray(binReader, () => ReadRange(binReader));
            return ruleDef;
        }

        private static void WriteClassicRuleDef(BinaryWriter binWriter, ClassicRuleDef ruleDef)
        {
            MSUtilsCommon.WriteEnum(binWriter, ruleDef.RangeOperation);
            MSUtilsCommon.WriteArray(binWriter, ruleDef.MainRanges, mr => WriteRange(binWriter, mr));
            MSUtilsCommon.WriteArray(binWriter, ruleDef.AdditionRanges, mr => WriteRange(binWriter, mr));
        }

        private static Range ReadRange(BinaryReader binReader)
        {
            // A false flag marks a single mass stored as one double; true marks a range stored as
            // start then end.
            if (!binReader.ReadBoolean())
            {
                return new SingleMass(binReader.ReadDouble());
            }
            return new MassRange(binReader.ReadDouble(), binReader.ReadDouble());
        }

        private static void WriteRange(BinaryWriter binWriter, Range range)
        {
            // Any range that is not a SingleMass is written as start and end, so it always reads
            // back as a MassRange.
            var sMass = range as SingleMass;
            if (sMass == null)
            {
                binWriter.Write(true);
                binWriter.Write(range.Start);
                binWriter.Write(range.End);
            }
            else
            {
                binWriter.Write(false);
                binWriter.Write(sMass.Mass);
            }
        }
    }
}
