/*
 * Maps one recorded channel between the in-memory model and the Firebird project database.
 * SelfToNative writes the sample series and makes sure its sensor row exists. SelfFromNative fills
 * the channel from one row of a reader, and FromNative then hands each child element a data pack
 * keyed by the packed channel Id. Samples are stored as a compressed stream of 8-byte doubles, so
 * CompressSamples and DecompressSamples must stay mirror images. Each step logs and swallows its
 * exceptions, so a failed write or read leaves the channel partly filled rather than stopping the
 * conversion.
 */
using System;
using System.IO;
using System.Reflection;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.CommonTypes.Utils;
using Welnovel.Converter.Logger;
using File = System.IO.File;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    class Analytic2Channel : ChannelBase
    {
        protected override SpecificBase GetChannelSpecificInstance()
        {
            return new Analytic2ChannelSpecific();
        }

        protected override PeaksBase GetPeaksInstance()
        {
            return new Analytic2Peaks();
        }

        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                // NaN entries are overwritten in place in Samples itself, so they are stored as 0
                // and the channel's own array changes as well.
                NanToZero(Samples);

                // A channel with an empty name gets no sensor or channel rows; it only returns a
                // pack carrying its Id and the provider.
                if (string.IsNullOrEmpty(Name))
                    return new Analytic2ProjectDataPack(Id, ((Analytic2ProjectDataPack)parentResult).Provider);

                var provider = ((Analytic2ProjectDataPack)parentResult).Provider;

                // The sensor Id is resolved in this order: the existing DetectorIdRef, then a
                // sensor row matching both name and unit, then DetectorsHelper by name, and
                // finally a new Id from GetNewId.
                if (string.IsNullOrEmpty(DetectorIdRef))
                {
                    var dataTable = provider.GetTable("SELECT Id FROM Tbl_Sensors WHERE (Name = @name) AND (Unit = @unit)",
                                                      new FbParameter("@name", Name ?? ""), new FbParameter("@unit", Unit ?? ""));
                    if (dataTable.Rows.Count > 0)
                        DetectorIdRef = GuidPacker.Unpack(dataTable.Rows[0]["Id"].ToString());
                }
                
                if (string.IsNullOrEmpty(DetectorIdRef))
                    DetectorIdRef = DetectorsHelper.GetId(Name) ?? GetNewId();

                // The sensor row is inserted only when no row with this Id exists, so repeated
                // exports reuse one sensor.
                var sensorsTable = provider.GetTable("SELECT Id FROM Tbl_Sensors Where Id=@id", new FbParameter("@id", GuidPacker.Pack(DetectorIdRef)));
                if (sensorsTable.Rows.Count == 0)
                {
                    var columns = new[] { "Id", "Name", "Unit", "IsIntegrable" };
                    var values = new object[] { GuidPacker.Pack(DetectorIdRef), Name, Unit, IsIntegrable ? 1 : 0 };
                    provider.InsertRecord("Tbl_Sensors", columns, values);
                }

                // A channel row is written at most once per injection and sensor pair; if one
                // already exists, this channel's samples are not written.
                var channelsTable = provider.GetTable("Select Id FROM TBL_Channels WHERE InjectionId=@injectionId AND SensorId=@sensorId",
                                                      new FbParameter("@injectionId", ((Analytic2ProjectDataPack) parentResult).InjectionId),
                                                      new FbParameter("@sensorId", GuidPacker.Pack(DetectorIdRef)));
                if (channelsTable.Rows.Count == 0)
                {
                    var columns = new[] { "Id", "InjectionID", "SensorID", "Frequency", "SamplesCount", "Samples" };
                    var samples = CompressSamples(Samples);
                    var values = new object[] { GuidPacker.Pack(Id), ((Analytic2ProjectDataPack)parentResult).InjectionId, GuidPacker.Pack(DetectorIdRef), Frequency, SamplesCount, samples};
                    provider.InsertRecord("Tbl_Channels", columns, values);
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{B0D9B3DA-3A55-42A7-B6E8-8A99C049DC77}");
            }
            // The returned pack carries the packed channel Id, which child elements use as their
            // parent key.
            return new Analytic2ProjectDataPack(GuidPacker.Pack(Id), ((Analytic2ProjectDataPack) parentResult).Provider);
        }

        private static void NanToZero(double[] source)
        {
            for (int i = 0; i < source.Length; i++)
                if (double.IsNaN(source[i]))
                    source[i] = 0;
        }

        /// <summary>Декомпрессия образцов из массива типа Byte</summary>
        /// <param name="source">Исходные данные</param>
        protected double[] DecompressSamples(byte[] source)
        {
            try
            {
                using (var stream = new MemoryStream(source))
                using (var unzipStream = Zipper.DecompressStream(stream))
                {
                    unzipStream.Position = 0;
                    var reader = new BinaryReader(unzipStream);
                    var samples = new System.Collections.Generic.List<double>();

                    // Reads 8-byte doubles until the end of the decompressed stream; for example,
                    // 24 decompressed bytes give three samples.
                    while (unzipStream.Position < unzipStream.Length)
                        samples.Add(reader.ReadDouble());

                    return samples.ToArray();
                }
            }
            catch(Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{EA6FB282-D820-48AE-A1D9-5D1B3082927A}");
                // Any failure, including a corrupt blob, yields an empty series instead of an
                // exception.
                return new double[0];
            }
        }

        /// <summary>Компрессия образцов в массив типа Byte</summary>
        /// <param name="source">Исходные данные</param>
        protected byte[] CompressSamples(double[] source)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    // BinaryWriter writes each double as 8 little-endian bytes, which is the
                    // layout DecompressSamples reads back.
                    var writer = new BinaryWriter(stream);
                    foreach (var t in source)
                        writer.Write(t);
                    // Rewinds the stream so Zipper compresses from the first written byte.
                    stream.Position = 0;

                    using (var zipStream = Zipper.CompressStream(stream))
                    {
                        var result = new byte[zipStream.Length];
                        zipStream.Read(result, 0, result.Length);

                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{7A76AB73-A3E5-45B9-A294-68D4425F5787}");
            }
            // null is returned only when compression failed.
            return null;
        }

        /// <summary>Инициализация наследуемого класса</summary>
        /// <param name="source">Исходные данные для инициализации</param>
        /// <param name="parentResult">Результат обработки родительского класса</param>
        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                // parentResult is expected to be the reader opened by the collection, positioned
                // on one row of the channel view; any other value is passed through untouched.
                var reader = parentResult as FbDataReader;
                if (reader == null)
                    return parentResult;

                Id = GuidPacker.Unpack(ObjToStringDef(reader["Id"], ""));
                DetectorIdRef = GuidPacker.Unpack(ObjToStringDef(reader["SensorId"], ""));
                Name = ObjToStringDef(reader["NAME"], "");
                Unit = ObjToStringDef(reader["Unit"], "");
                // Missing column values fall back to defaults, with 25 used as the frequency.
                Frequency = ObjToDoubleDef(reader["Frequency"], 25);
                IsIntegrable = ObjToBoolDef(reader["IsIntegrable"], false);
                SamplesCount = ObjToIntDef(reader["SamplesCount"], 0);

                // A NULL Samples column becomes an empty byte array before decompression.
                var samples = reader["Samples"] is DBNull ? new byte[0] : (byte[]) reader["Samples"];
                Samples = DecompressSamples(samples);

            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{791312B9-E76A-4832-8AE0-F55842AC006D}");
            }
            return parentResult;
        }

        public override object FromNative(object source, object parentResult)
        {
            var res = SelfFromNative(source, parentResult);
            
            try
            {
                // Each public property holding a NativeElementBase is read back as a child. Each
                // child receives a new pack with the packed channel Id and the same provider and
                // project path, and gets the reader as its parent result.
                foreach (var nativeElement in GetType().GetProperties())
                {
                    var childElement = nativeElement.GetValue(this, null) as NativeElementBase;
                    if (childElement != null)
                        childElement.FromNative(new Analytic2ProjectDataPack(GuidPacker.Pack(Id), 
                                                                             ((Analytic2ProjectDataPack)source).Provider)
                                                                             {ProjectPath = ((Analytic2ProjectDataPack)source).ProjectPath}, res);

                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{9EE5CE03-4204-4542-805B-60DD5B4A450D}");
            }
            return res;
        }
    }
}
