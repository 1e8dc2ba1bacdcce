/*
 * Moves the instrument description of an Analytic 2.x injection between the TextualMode and
 * BinaryMode texts and the InstrumentTXT and InstrumentXML columns of Tbl_Injections. Reading uses
 * the reader on the injection row. Writing updates the row keyed by the data pack's InjectionId.
 */
using System;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;
using FirebirdSql.Data.FirebirdClient;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    internal class Analytic2Instrument : InstrumentBase
    {
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                // Only the text before the separator marker is stored. With the marker at index
                // 10, characters 0 to 9 are written; without the marker, the whole text is
                // written.
                var index = 
                    TextualMode.Text.IndexOf("SEPARATOR-CFE146EF-E07E-4B96-936F-931BFA31E1F3", StringComparison.InvariantCulture);
                var part1 = index >= 0 ? TextualMode.Text.Substring(0, index) : TextualMode.Text;
               ((Analytic2ProjectDataPack)parentResult).Provider.UpdateRecord("Tbl_Injections", String.Format("Id='{0}'", ((Analytic2ProjectDataPack)parentResult).InjectionId),
                                                  new[] { "InstrumentTXT", "InstrumentXML" },
                                                  new object[] { (part1), BinaryMode.Text });
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{588A235B-8691-41B2-A56B-24CE7DE9C795}");
            }
            // Returns target rather than parentResult, unlike the reading direction.
            return target;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                var reader = parentResult as FbDataReader;
                if (reader == null)
                {
                    return parentResult;
                }
                // When the reader has no rows, both texts keep their current values.
                if (reader.HasRows)
                {
                    TextualMode.Text = ObjToStringDef(reader["InstrumentTXT"], "");
                    BinaryMode.Text = ObjToStringDef(reader["InstrumentXML"], "");
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{0F770EAC-2165-4314-8C7F-C6B6742811BF}");
            }
            return parentResult;
        }

        public override string GetSpecificId()
        {
            return "Analytic 2.x";
        }
    }
}
