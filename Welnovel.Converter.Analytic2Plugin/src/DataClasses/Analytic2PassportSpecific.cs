/*
 * Copies the format-specific passport fields between the object and one row of Tbl_Injections in a
 * Firebird database. SelfToNative takes the project data pack passed in as parentResult, builds
 * matching column and value collections, and updates the row whose Id is the pack's InjectionId.
 * SelfFromNative fills the same fields from an FbDataReader passed in as parentResult. Both
 * methods log errors with a fixed tag and carry on. GetQueryString builds the SELECT that fetches
 * one injection row by id, escaping quotes the same way as the update.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    class Analytic2PassportSpecific : PassportSpecificBase
    {
        /// <summary>
        /// Format label handed to the base class.
        /// </summary>
        protected override string GetId()
        {
            return "Analytic 2.x";
        }

        /// <summary>
        /// Writes the format-specific passport fields to the same injection row; returns the
        /// provider, not the data pack.
        /// </summary>
        protected override object SelfToNative(object target, object parentResult)
        {
            // The cast runs outside the try, so a parentResult that is not an
            // Analytic2ProjectDataPack throws InvalidCastException to the caller instead of being
            // logged.
            var owner = ((Analytic2ProjectDataPack)parentResult).Provider;
            try
            {
                // The first fourteen values must stay in the same order as these column names;
                // booleans are written as the integers 1 and 0.
                var columns = new Collection<string>{"IsMethod","IsStandard","IsDisabled","CalGroup","CalcMethod","Duration","SamplingPlace","SamplingDate","ColumnLength","ColumnDiameter","AmbientPressure","AmbientTemperature","Props","ISTR"};
                var values = new Collection<object>{IsMethod?1:0,IsStandard?1:0,IsDisabled?1:0,
                                                CalGroup,CalcMethod,Duration,SamplingPlace,SamplingDate,ColumnLength,ColumnDiameter,AmbientPressure,AmbientTemperature,
                                                                                Props.Text, ExtraString};
                // Column names IDBL0..IDBL9 are always added, but a value only when the matching
                // Extradouble property exists, so a missing property leaves the name and value
                // arrays different lengths.
                for (int i = 0; i < 10; i++)
                {
                    columns.Add("IDBL" + i);
                    var prop = GetType().GetProperty("Extradouble" + i);
                    if (prop != null) values.Add(prop.GetValue(this, null));
                }
                // The id is put in quotes and any single quote inside it is doubled, so ab'c
                // becomes 'ab''c'; a null InjectionId becomes an empty string and the condition
                // becomes Id=''.
                owner.UpdateRecord("Tbl_Injections", "Id='" + (((Analytic2ProjectDataPack)parentResult).InjectionId ?? "").Replace("'", "''") + "'", columns.ToArray(), values.ToArray());
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller still gets the provider after a
                // failure.
                EventsLogger.Current.ErrorMessage(this, ex, "{71D2A6B0-2085-4920-9819-FD90F9941AF3}");
            }
            return owner;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                // Only a reader is read; any other parentResult is passed through unchanged.
                var reader = parentResult as FbDataReader;
                if (reader == null) return parentResult;
                // The reader is not advanced here, so the caller must already have called Read for
                // the indexers to address the current row; an empty result leaves every property
                // unchanged.
                if (reader.HasRows)
                {
                    // The id column holds the packed form, which GuidPacker turns back into the
                    // in-memory id.
                    InjectionIdRef = GuidPacker.Unpack(ObjToStringDef(reader["InjectionID"], ""));
                    // A null flag column reads as false.
                    IsMethod = ObjToBoolDef(reader["IsMethod"], false);
                    IsStandard = ObjToBoolDef(reader["IsStandard"], false);
                    IsDisabled = ObjToBoolDef(reader["IsDisabled"], false);
                    CalGroup = ObjToStringDef(reader["CalGroup"], "");
                    CalcMethod = ObjToStringDef(reader["CalcMethod"], "");
                    // Null Duration or SamplingDate is read as the current time, not as a fixed
                    // default.
                    Duration = ObjToDateTime(reader["Duration"], DateTime.Now);
                    SamplingPlace = ObjToStringDef(reader["SamplingPlace"], "");
                    SamplingDate = ObjToDateTime(reader["SamplingDate"], DateTime.Now);
                    ColumnLength = ObjToDoubleDef(reader["ColumnLength"], 0);
                    ColumnDiameter = ObjToDoubleDef(reader["ColumnDiameter"], 0);
                    AmbientPressure = ObjToDoubleDef(reader["AmbientPressure"], 0);
                    AmbientTemperature = ObjToDoubleDef(reader["AmbientTemperature"], 0);
                    Props.Text = ObjToStringDef(reader["Props"], "");
                    ExtraString = ObjToStringDef(reader["ISTR"], "");
                    // Extra doubles are matched to columns by name through reflection; a column
                    // without a property is skipped on read.
                    for (int i = 0; i < 10; i++)
                    {
                        var prop = GetType().GetProperty("Extradouble" + i);
                        if (prop != null) prop.SetValue(this, ObjToDoubleDef(reader["IDBL" + i], 0), null);
                    }
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{ED1C7384-E99C-4816-8E7B-BA4416179E76}");
            }
            // The same parentResult is returned whether or not reading succeeded.
            return parentResult;
        }

        /// <summary>
        /// Quotes are doubled as in SelfToNative, and a null id gives a query for ID = ''.
        /// </summary>
        protected string GetQueryString(string injectionId)
        {
            return string.Format("SELECT * FROM TBL_Injections WHERE ID = '{0}'", (injectionId ?? "").Replace("'", "''"));
        }
    }
}
