/*
 * Maps a chromatogram passport to and from a row of Tbl_Injections in an Analytic 2.x Firebird
 * database. Writing makes one UpdateRecord call through the data pack's provider, keyed by the
 * injection id. Reading copies columns from an FbDataReader that the caller has already
 * positioned. Both directions log any exception and return the incoming parent result.
 */
using System;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    class Analytic2Passport : PassportBase
    {
        public override SpecificBase GetPassportSpecificInstance()
        {
            return new Analytic2PassportSpecific();
        }

        /// <summary>
        /// Yields the purpose row only when the parent is a chromatogram, taking the display text
        /// for the numeric Purpose from its AvailablePurposes; under any other parent nothing is
        /// added.
        /// </summary>
        protected override IEnumerable<ListItem> GetAdditionalItems()
        {
            if (Parent is ChromatogramBase)
            {
                var purpose = ((ChromatogramBase) Parent).AvailablePurposes[Purpose];
                yield return new ListItem {PropertyName = "Назначение", PropertyValue = purpose};
            }
        }

        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                var owner = ((Analytic2ProjectDataPack) parentResult).Provider;
                // Single quotes in the injection id are doubled so it stays inside the SQL string
                // literal, and a null id becomes an empty literal. A zero Volume or Dilution is
                // written as 1, and IsCalibration is true only when Purpose equals 1, so Purpose 0
                // writes false.
                owner.UpdateRecord("Tbl_Injections", "Id='"+(((Analytic2ProjectDataPack)parentResult).InjectionId ?? "").Replace("'", "''")+"'",
                    new[] { "Name", "Analyst", "Volume", "Sample", "ColumnType", "Comments", "DateTime", "AnalysisNumber", "Number", "Dilution", "Vial", "DeadTime", "IsCalibration", "Props"},
                    new object[]
                    {
                        Name, Analyst, Volume==0 ? 1 : Volume, Sample, Column, Comment.Text, Date, Number, SubNumber, Dilution==0 ? 1 : Dilution, Vial, DeadTime, Purpose==1, Props
                    }
                );
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{75620ECC-7218-40D7-8E7D-E2D08F3FFCBB}");
            }

            return parentResult;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                var reader = parentResult as FbDataReader;
                // Anything other than a Firebird reader is passed through untouched; a reader
                // without rows changes no field.
                if (reader == null) return parentResult;
                if (reader.HasRows)
                {
                    // Id gets the braced upper-case form from GuidPacker.Unpack, while
                    // ChromatogramId keeps the raw column text.
                    Id = GuidPacker.Unpack(reader["InjectionId"].ToString());
                    ChromatogramId = reader["InjectionId"].ToString();
                    Name = reader["Name"].ToString();
                    Analyst = reader["Analyst"].ToString();
                    Volume = ObjToDoubleDef(reader["Volume"], 0);
                    Sample = reader["Sample"].ToString();
                    Column = reader["ColumnType"].ToString();
                    Comment.Text = reader["Comments"].ToString();
                    Date = ObjToDateTime(reader["DateTime"]);
                    Number = ObjToIntDef(reader["AnalysisNumber"], 0);
                    SubNumber = ObjToIntDef(reader["Number"], 0);
                    Dilution = ObjToDoubleDef(reader["Dilution"], 0);
                    Vial = reader["Vial"].ToString();
                    Props = reader["Props"].ToString();
                    // A NULL IsCalibration leaves Purpose as it was; otherwise true maps to 1 and
                    // false to 0, the inverse of the write path.
                    if (reader["IsCalibration"] !=DBNull.Value)
                        Purpose = Convert.ToBoolean(reader["IsCalibration"]) ? 1 : 0;
                    DeadTime = ObjToDoubleDef(reader["DeadTime"], 0);
                    IsReject = ObjToBoolDef(reader["IsDisabled"], false);
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{A9CD2F05-9B56-465A-97B7-0B93615DA8D7}");
            }
            return parentResult;
        }
    }
}
