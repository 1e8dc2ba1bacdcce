/*
 * Converts one chromatogram peak between the object model and Firebird tables. SelfToNative writes
 * a Tbl_Peaks row through the data pack's Provider. Before that, it makes sure a Tbl_Components
 * row exists for the peak's component, and it takes the channel and passport ids from parent
 * objects found with GetParent. SelfFromNative fills the peak and its Analytic2PeakSpecific from
 * the current row of an FbDataReader. GetPeakSpecific supplies the Analytic2PeakSpecific that both
 * directions cast Specific to. A Specific of another type, and any other error, is caught and
 * logged, not rethrown.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    /// <summary>
    /// One peak row of Tbl_Peaks; times are held in days and stored in minutes.
    /// </summary>
    class Analytic2Peak : PeakBase
    {

        /// <summary>
        /// parentResult must be the project data pack; its Provider runs both the component lookup
        /// and the peak insert.
        /// </summary>
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                // A peak without all three times is not written at all.
                if (BeginTime != null && TopTime != null && EndTime != null)
                {
                    // A missing or wrong-typed pack throws inside the try, so it ends up logged
                    // and nothing is written.
                    var source = parentResult as Analytic2ProjectDataPack;
                    if (source == null)
                        throw new Exception("Источник не определен...");
                    // A component row is created on demand so the peak's ComponentId has a row to
                    // refer to; it gets retention time 0 and the passport's injection id.
                    if (
                        source.Provider.GetTable(string.Format("SELECT Id FROM Tbl_Components Where Id='{0}'",
                                                               (GuidPacker.Pack(ComponentIdRef) ?? "").Replace("'", "''"))).Rows.Count == 0)
                    {
                        // The new component's InjectionId comes from the parent chromatogram's
                        // passport id, not from the data pack, and its Id is the same packed
                        // ComponentIdRef that the lookup searched for.
                        source.Provider.InsertRecord("Tbl_Components"
                                                     , new[] {"Id", "InjectionId", "RetentionTime"}
                                                     , new object[] {GuidPacker.Pack(ComponentIdRef)
                                                         , GuidPacker.Pack(GetParent<Analytic2Chromatogram>().Passport.Id),0});
                    }

                    // The order of these column names must match the value array below one for
                    // one.
                    var columns = new[] {"Id","ComponentId","ChannelId","IsHand","IsNegative","BeginTime","EndTime","TopTime",
                        "BeginResponse","TopResponse","EndResponse","LineIndex","LogIndex","Area","Height","AreaPercent",
                        "HeightPercent","Concentration","Plates","PlatesPerMeter","Resolution","Asymmetry","Width50","RetentionCoeff",
                        "PDBL0","PDBL1","PDBL2","PDBL3","PDBL4","PDBL5","PDBL6","PDBL7","PDBL8","PDBL9", "PSTR"};

                    // The Specific check comes after the component insert, so a wrong Specific
                    // type can still leave a new Tbl_Components row without a peak.
                    var specific = Specific as Analytic2PeakSpecific;
                    if (specific == null)
                        throw new Exception("Specific of anotherType");
                    // Times are multiplied from days to minutes, so 0.5 days is written as 720.
                    // The HasValue tests always pass here because of the null check above.
                    var values = new object[] {
                        GuidPacker.Pack(Id),GuidPacker.Pack(ComponentIdRef),GuidPacker.Pack(GetParent<ChannelBase>().Id),IsHand,IsNegative,
                        BeginTime.HasValue?(60*24*BeginTime):null,EndTime.HasValue?(60*24*EndTime):null,TopTime.HasValue?(60*24*TopTime):null,
                        BeginResponse,TopResponse,EndResponse,LineIndex,LogIndex,Area,Height,AreaPercent,HeightPercent,Concentration,
                        specific.Plates,specific.PlatesPerMeter,specific.Resolution,specific.Asymmetry,specific.Width50,specific.RetentionCoeff,
                        specific.Extradouble0,specific.Extradouble1,specific.Extradouble2,specific.Extradouble3,specific.Extradouble4,specific.Extradouble5,specific.Extradouble6,specific.Extradouble7,specific.Extradouble8,specific.Extradouble9,
                        specific.ExtraString};
                    // InsertRecord gets the column names and values as two parallel arrays.
                    source.Provider.InsertRecord("Tbl_Peaks",columns,values);
                }
            }
            catch (Exception ex)
            {
                // After a logged failure the method still returns null, like on success.
                EventsLogger.Current.ErrorMessage(this, ex, "{9D506D0A-5227-4CB7-A0FD-9E51A3F4DA80}");
            }
            // Always returns null, so peaks hand nothing on to children.
            return null;
        }
        protected override object SelfFromNative(object source, object parentResult)
        {
            // A non-reader parentResult is returned unchanged and the peak is left untouched.
            var reader = parentResult as FbDataReader;
            if (reader == null)
                return parentResult;
            try
            {
                // The Specific type is checked before any field is set, so a wrong type leaves the
                // whole peak unchanged.
                var specific = Specific as Analytic2PeakSpecific;
                if (specific == null)
                    throw new Exception("Specific of anotherType");
                // Both ids are stored in packed form and unpacked here; a null column is passed on
                // as an empty string.
                Id = GuidPacker.Unpack(ObjToStringDef(reader["Id"], ""));
                ComponentIdRef = GuidPacker.Unpack(ObjToStringDef(reader["ComponentId"], ""));
                IsHand = ObjToBoolDef(reader["IsHand"], false);
                IsNegative = ObjToBoolDef(reader["IsNegative"], false);
                // Minutes to days: 18 minutes divided by 1440 gives 0.0125. A null time reads as
                // 0, not null.
                BeginTime = ObjToDoubleDef(reader["BeginTime"], 0) / 1440;
                EndTime = ObjToDoubleDef(reader["EndTime"], 0) / 1440;
                TopTime = ObjToDoubleDef(reader["TopTime"], 0) / 1440;
                // Every numeric column below reads as 0 when it is null.
                BeginResponse = ObjToDoubleDef(reader["BeginResponse"], 0);
                TopResponse = ObjToDoubleDef(reader["TopResponse"], 0);
                EndResponse = ObjToDoubleDef(reader["EndResponse"], 0);
                LineIndex = ObjToDoubleDef(reader["LineIndex"], 0);
                LogIndex = ObjToDoubleDef(reader["LogIndex"], 0);
                Area = ObjToDoubleDef(reader["Area"], 0);
                Height = ObjToDoubleDef(reader["Height"], 0);
                AreaPercent = ObjToDoubleDef(reader["AreaPercent"], 0);
                HeightPercent = ObjToDoubleDef(reader["HeightPercent"], 0);
                Concentration = ObjToDoubleDef(reader["Concentration"], 0);
                // Measures that belong only to this format go to the specific object, not to the
                // shared peak base.
                specific.Plates = ObjToDoubleDef(reader["Plates"], 0);
                specific.PlatesPerMeter = ObjToDoubleDef(reader["PlatesPerMeter"], 0);
                specific.Resolution = ObjToDoubleDef(reader["Resolution"], 0);
                specific.Asymmetry = ObjToDoubleDef(reader["Asymmetry"], 0);
                specific.Width50 = ObjToDoubleDef(reader["Width50"], 0);
                specific.RetentionCoeff = ObjToDoubleDef(reader["RetentionCoeff"], 0);
                // Columns are read by name, so the order of these reads does not matter.
                specific.ExtraString = ObjToStringDef(reader["PSTR"], "");
                specific.Extradouble0 = ObjToDoubleDef(reader["PDBL0"], 0);
                specific.Extradouble1 = ObjToDoubleDef(reader["PDBL1"], 0);
                specific.Extradouble2 = ObjToDoubleDef(reader["PDBL2"], 0);
                specific.Extradouble3 = ObjToDoubleDef(reader["PDBL3"], 0);
                specific.Extradouble4 = ObjToDoubleDef(reader["PDBL4"], 0);
                specific.Extradouble5 = ObjToDoubleDef(reader["PDBL5"], 0);
                specific.Extradouble6 = ObjToDoubleDef(reader["PDBL6"], 0);
                specific.Extradouble7 = ObjToDoubleDef(reader["PDBL7"], 0);
                specific.Extradouble8 = ObjToDoubleDef(reader["PDBL8"], 0);
                specific.Extradouble9 = ObjToDoubleDef(reader["PDBL9"], 0);
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{572739DA-45E4-4D7D-9909-3DEC905F7A5F}");
            }
            // The same reader is returned so the peak collection can keep advancing it.
            return reader;
        }

        /// <summary>
        /// Supplies the specific object that both conversion methods expect to find in Specific.
        /// </summary>
        protected override SpecificBase GetPeakSpecific()
        {
            return new Analytic2PeakSpecific();
        }
    }
}
