/*
 * Maps an analytic component between its in-memory properties and a row of the Tbl_Components
 * table in a Firebird database. The write path receives the parent's Analytic2ProjectDataPack,
 * takes its provider and InjectionId, and inserts or updates the row keyed by the packed Id. The
 * read path takes an FbDataReader positioned on a component row and fills the properties back. Any
 * exception in either path is logged and swallowed, so callers still get a result.
 */
using System;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;
using FirebirdSql.Data.FirebirdClient;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    internal class Analytic2Component : ComponentBase
    {
        protected override SpecificBase GetSpecific()
        {
            return new Analytic2ComponentSpeceific();
        }

        /// <summary>
        /// Returns a new pack with this component's packed Id and the parent's provider. It is
        /// returned even when the write failed, so child objects still get a provider.
        /// </summary>
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                var provider = ((Analytic2ProjectDataPack)parentResult).Provider;
                // The column names here and fieldsValue are matched by index. All 22 positions
                // must stay aligned when a column is added or moved.
                var fields = new[] { "Id", "InjectionId", "Name", "SumGroup", "RetentionTime",
                                     "TimeWindow", "LineIndex","LogIndex", "IndexWindow", "CalFuncTypeID",
                                     "K2", "K1", "K0", "ResponseTypeID", "IdentifyTypeID", "RMS",
                                     "SensorId", "Concentration", "ConcentrationUnit", "Multiplier", "AbsStdError", "K3" };
                var fieldsValue = new object[22];
                fieldsValue[0] = GuidPacker.Pack(Id);
                fieldsValue[1] = ((Analytic2ProjectDataPack)parentResult).InjectionId;
                fieldsValue[2] = Name;
                fieldsValue[3] = Group;
                // Time is multiplied by 1440 (60 * 24) for storage, and SelfFromNative divides it
                // back. For example, 0.5 is stored as 720, and a null Time becomes 0.
                fieldsValue[4] = (Time * 1440) ?? 0;
                fieldsValue[5] = TimeWindow ?? 0;
                fieldsValue[6] = LineIndex;
                fieldsValue[7] = LogIndex;
                fieldsValue[8] = IndexWindow ?? 0;
                fieldsValue[9] = CalcFuncType;
                // Coefficients go out as K[2]→K2, K[1]→K1, K[0]→K0 and K[3]→K3. Any index beyond
                // the array's length is written as null, so a two-coefficient component has null
                // K2 and K3.
                fieldsValue[10] = K.Length > 2 ? (object)K[2] : null;
                fieldsValue[11] = K.Length > 1 ? (object)K[1] : null;
                fieldsValue[12] = K.Length > 0 ? (object)K[0] : null;
                fieldsValue[13] = ResponseType;
                fieldsValue[14] = IdentifyType;
                fieldsValue[15] = Rms;
                fieldsValue[16] = GuidPacker.Pack(DetectorIdRef);
                fieldsValue[17] = Concentration;
                fieldsValue[18] = ConcentrationUnit;
                // A Multiplier of 0 is stored as null. Reading treats a null Multiplier as 1, so a
                // stored 0 comes back as 1.
                fieldsValue[19] = Multiplier == 0 ? (Double?)null : Multiplier;
                fieldsValue[20] = AbsStdError;
                fieldsValue[21] = K.Length > 3 ? (object)K[3] : null;
                // Upsert: if no row with this packed Id exists, the row is inserted; otherwise the
                // same field set overwrites the existing row.
                var tbl = provider.GetTable(String.Format("SELECT Id FROM Tbl_Components Where Id='{0}'", 
                                                        GuidPacker.Pack(Id)));
                if (tbl.Rows.Count == 0)
                {
                    provider.InsertRecord("Tbl_Components", fields, fieldsValue);
                }
                else
                {
                    provider.UpdateRecord("Tbl_Components", String.Format("Id='{0}'",GuidPacker.Pack(Id)), fields, fieldsValue);
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{C574CEFC-C05C-407D-820C-8EB215C2F9CA}");
            }
            return new Analytic2ProjectDataPack(GuidPacker.Pack(Id), ((Analytic2ProjectDataPack)parentResult).Provider);
        }

        /// <summary>
        /// Expects parentResult to be the reader for one component row. It returns parentResult
        /// unchanged, both when it is not a reader and after filling.
        /// </summary>
        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                var a2Source = source as Analytic2ProjectDataPack;
                var reader = parentResult as FbDataReader;
                if (reader == null)
                {
                    return parentResult;
                }
                Id = GuidPacker.Unpack(ObjToStringDef(reader["Id"], ""));
                Name = ObjToStringDef(reader["Name"], "");
                Group = ObjToStringDef(reader["SumGroup"], "");
                Double? time = ObjToDoubleDef(reader["RetentionTime"], 0);
                // Reverses the 1440 scaling from SelfToNative; for example, a stored 720 gives
                // 0.5.
                Time = time / 1440;     //60 * 24;
                TimeWindow = ObjToDoubleDef(reader["TimeWindow"], 0);
                LineIndex = ObjToDoubleDef(reader["LineIndex"], 0);
                LogIndex = ObjToDoubleDef(reader["LogIndex"], 0);
                IndexWindow = ObjToDoubleDef(reader["IndexWindow"], 0);
                CalcFuncType = ObjToIntDef(reader["CalFuncTypeId"], 0);
                // The number of coefficients to read depends on CalcFuncType, so CalcFuncType must
                // be read before K.
                var kLength = GetKLength(CalcFuncType);
                var k = new double[kLength];
                for (var i = 0; i < kLength; i++)
                {
                    Double? tmpA;
                    try
                    {
                        tmpA = ObjToDoubleDef(reader["K" + i], 0);
                    }
                    catch { continue; }
                    if (tmpA == null)
                    {
                        k[i] = 0;
                        continue;
                    }
                    k[i] = (double)tmpA;

                }
                K = k;
                ResponseType = ObjToIntDef(reader["ResponseTypeID"], 0);
                IdentifyType = ObjToIntDef(reader["IdentifyTypeID"], 0);
                Rms = ObjToDoubleDef(reader["Rms"], 0);
                StandardIdRef = ObjToStringDef(reader["StandardId"], "");
                // The standard's name is looked up only when there is a StandardId and the source
                // pack supplies a provider. Otherwise StandardName is left as it was.
                if (!string.IsNullOrEmpty(StandardIdRef) && a2Source != null)
                {
                    var standardReader = a2Source.Provider.GetReader(
                            "SELECT Name FROM Tbl_Components WHERE Id=@id", this,
                            new[] { new FbParameter("@id", StandardIdRef) });
                    if (standardReader != null && standardReader.Read())
                    {
                        StandardName = Convert.ToString(standardReader["Name"]);
                    }

                }
                // A missing SensorId is replaced by "Undetected" before unpacking.
                DetectorIdRef = GuidPacker.Unpack(ObjToStringDef(reader["SensorId"], "Undetected"));
                Concentration = ObjToDoubleDef(reader["Concentration"], 0);
                ConcentrationUnit = ObjToStringDef(reader["ConcentrationUnit"], "");
                Multiplier = ObjToDoubleDef(reader["Multiplier"], 1);
                AbsStdError = ObjToDoubleDef(reader["AbsStdError"], 0);
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{C7F206D3-AF2A-4040-B6B0-698836DACE6F}");
            }
            return parentResult;
        }

        /// <summary>
        /// Maps a calculation-function type to how many K coefficients it uses. For example, type 2
        /// gives 3, so K0..K2 are read. Types 6 to 8 give 4, and any unlisted type gives 0, which
        /// yields an empty K.
        /// </summary>
        private int GetKLength(int calcFuncType)
        {
            var res = 0;
            switch (calcFuncType)
            {
                case 0:     /*Linear3*/
                    res = 2;
                    break;
                case 1:     /*Linear*/
                    res = 2;
                    break;
                case 2:     /*Linear3P*/
                    res = 3;
                    break;
                case 3:     /*Linear2P*/
                    res = 3;
                    break;
                case 4:     /*Hyperbolic*/
                    res = 2;
                    break;
                case 5:     /*Maladin7P*/
                    res = 2;
                    break;
                case 6:     /*Maladin8P*/
                    res = 4;
                    break;
                case 7:     /*Maladin11P*/
                    res = 4;
                    break;
                case 8:     /*Maladin5P*/
                    res = 4;
                    break;
                case 9:     /*Power*/
                    res = 2;
                    break;
            }
            return res;
        }
    }
}
