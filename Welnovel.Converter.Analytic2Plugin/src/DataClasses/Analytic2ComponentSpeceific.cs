/*
 * Maps per-component settings of an Analytic 2.x injection between the converter's properties and
 * the Tbl_Components table. Reading takes values from a Firebird reader positioned on a component
 * row. Writing updates the row whose ID equals the data pack's InjectionId. Ten extra numeric
 * slots are matched to columns CDBL0 to CDBL9 through reflection on properties named Extradouble0
 * to Extradouble9.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    internal class Analytic2ComponentSpeceific : ComponentSpecificBase
    {
        protected override string GetId()
        {
            return "Analytic 2.x";
        }

        /// <summary>
        /// parentResult is cast directly, so anything other than an Analytic2ProjectDataPack throws
        /// into the catch, which logs it. parentResult is returned either way.
        /// </summary>
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                var provider = ((Analytic2ProjectDataPack)parentResult).Provider;
                var id = ((Analytic2ProjectDataPack)parentResult).InjectionId;
                // values holds column names and labels holds the matching values. Both lists must
                // stay in the same order, because UpdateRecord receives them as parallel arrays.
                var labels = new List<Object>();
                var values = new List<String>();

                values.Add("IsCalRej");
                // The flag is stored as 1 or 0 rather than as a Boolean.
                labels.Add(IsCalRej ? 1 : 0);
                values.Add("MinConcentration");
                labels.Add(MinConcentration);
                values.Add("MaxConcentration");
                labels.Add(MaxConcentration);
                values.Add("EffVolume");
                labels.Add(EffVolume);
                values.Add("IdentifyTypeID");
                labels.Add(IdentifyType);
                values.Add("IsQCalc");
                labels.Add(IsQCalc);
                values.Add("CSTR");
                labels.Add(ExtraString);




                // For j = 3 this adds column CDBL3 with the value of Extradouble3. The property is
                // looked up by name at run time, so renaming it breaks the pairing without a
                // compile error.
                for (var j = 0; j < 10; j++)
                {
                    values.Add("CDBL" + j.ToString());

                    var extraDistanceProperty =
                        GetType().GetProperty(String.Format("Extradouble{0}", j));
                    if (extraDistanceProperty != null)
                    {
                        labels.Add(extraDistanceProperty.GetValue(this, null));
                    }
                }

                provider.UpdateRecord("Tbl_Components", String.Format("ID='{0}'",
                               id), values.ToArray(), labels.ToArray());
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{D7A2BA6C-E065-41B4-B264-E1A00D06CC87}");
            }
            return parentResult;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                var reader = parentResult as FirebirdSql.Data.FirebirdClient.FbDataReader;
                if (reader == null)
                {
                    return parentResult;
                }
                IsCalRej = ObjToBoolDef(reader["IsCalRej"], false);
                // When the column holds no value, the concentration limits are given null as the
                // default, EffVolume and IdentifyType 0, and IsQCalc true.
                MinConcentration = ObjToDoubleDef(reader["MinConcentration"], null);
                MaxConcentration = ObjToDoubleDef(reader["MaxConcentration"], null);
                EffVolume = ObjToDoubleDef(reader["EffVolume"], 0);
                IdentifyType = ObjToIntDef(reader["IdentifyTypeID"], 0);
                IsQCalc = ObjToBoolDef(reader["IsQCalc"], true);
                ExtraString = ObjToStringDef(reader["CSTR"], "");

                // The GetProperty result is used without a null check. A missing Extradouble
                // property therefore throws into the catch, and the remaining slots are not set.
                for (var j = 0; j < 10; j++)
                {
                    GetType().GetProperty(String.Format("Extradouble{0}", j)).SetValue(
                        this,
                        ObjToDoubleDef(reader[String.Format("CDBL{0}", j)], 0),
                        null);
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{0AEF9255-5C2D-4611-8158-6147C80B3707}");
            }
            return parentResult;
        }
    }
}
