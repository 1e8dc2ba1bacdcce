/*
 * Stores an injection's calculation queue, report queue and process list texts in the CalcQueue,
 * ReportQueue and Processes columns of Tbl_Injections, and reads them back. Exceptions in either
 * direction are logged and swallowed.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    class Analytic2Processing : ProcessingBase
    {
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                ((Analytic2ProjectDataPack) parentResult).Provider.UpdateRecord("Tbl_Injections",
                    "Id='" + (((Analytic2ProjectDataPack) parentResult).InjectionId ?? "").Replace("'", "''") + "'",
                    new[] {"CalcQueue", "ReportQueue", "Processes"},
                    new object[] {Calc.Text, Report.Text, Processes.Text});
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{99B2432D-7072-43D4-9CB6-DDEBC304AF7A}");
            }
            // Unlike the read path, the write path returns target rather than the parent result.
            return target;
        }
        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                var reader = parentResult as FbDataReader;
                if (reader == null) return parentResult;
                if (reader.HasRows)
                {
                    // Each column is read through ObjToStringDef with an empty-string default; a
                    // reader without rows leaves all three texts unchanged.
                    Calc.Text = ObjToStringDef(reader["CalcQueue"], "");
                    Report.Text = ObjToStringDef(reader["ReportQueue"], "");
                    Processes.Text = ObjToStringDef(reader["Processes"], "");
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{B6A77930-8A89-41BD-AFB9-10F7E9C294D7}");
            }
            return parentResult;
        }
    }
}
