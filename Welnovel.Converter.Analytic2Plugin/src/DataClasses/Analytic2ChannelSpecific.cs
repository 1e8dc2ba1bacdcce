/*
 * Maps the channel-level settings of an Analytic 2.x injection between the converter's properties
 * and the Tbl_Channels table. SelfFromNative fills the properties from a Firebird reader already
 * positioned on a row. SelfToNative writes them back to the row keyed by the injection id carried
 * in the parent data pack. Errors in both directions are logged rather than thrown.
 */
using System;
using System.Data.Common;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    internal class Analytic2ChannelSpecific : SpecificBase
    {
        /// <summary>
        /// Returned as the specific id; the component specific and instrument classes return the
        /// same string.
        /// </summary>
        protected override string GetId()
        {
            return "Analytic 2.x";
        }

        /// <summary>
        /// Признак проведения как пиков
        /// </summary>
        [Writable("is_hand_peaks", "boolean")]
        public Boolean IsHandPeaks { get; set; }

        /// <summary>
        /// Начало интегрирования
        /// </summary>
        [Writable("interval_begin", "r8")]
        public Double? IntervalBegin { get; set; }

        /// <summary>
        /// Конец интегрирования
        /// </summary>
        [Writable("interval_end", "r8")]
        public Double? IntervalEnd { get; set; }

        /// <summary>
        /// Уровень шума
        /// </summary>
        [Writable("noise", "r8")]
        public Double? Noise { get; set; }

        /// <summary>
        /// Дрейф
        /// </summary>
        [Writable("drift", "r8")]
        public Double? Drift { get; set; }

        /// <summary>
        /// Детектируемая составляющая
        /// </summary>
        [Writable("dc", "r8")]
        public Double? Dc { get; set; }

        /// <summary>
        /// Expects parentResult to be an Analytic2ProjectDataPack. Any other value throws inside
        /// the try and is logged, and parentResult is still returned so the caller carries on.
        /// </summary>
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                var parent = parentResult as Analytic2ProjectDataPack;
                if (parent == null)
                {
                    throw new Exception("Источник не определен...");
                }
                // The two arrays are parallel: each name pairs with the value at the same index,
                // so an added column needs an entry at the same position in both. Extra carries
                // ExtraString.
                var fields = new[] { "IsHandPeaks", "IntervalBEgin", "IntervalEnd", "Noise", "Drift", "Dc", "Extra" };
                var fieldsValue = new object[] { IsHandPeaks, IntervalBegin, IntervalEnd, Noise, Drift, Dc, ExtraString };
                parent.Provider.UpdateRecord("Tbl_Channels", String.Format("Id='{0}'", parent.InjectionId),
                                             fields, fieldsValue);
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{E092769D-0B77-481C-9ACF-A3E824A7ED1B}");
            }
            return parentResult;
        }

        /// <summary>
        /// A non-reader parentResult leaves the properties unchanged. Properties are set in order,
        /// so if a column is missing, those assigned before it keep their new values and the rest
        /// keep their old ones.
        /// </summary>
        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                var reader = parentResult as FirebirdSql.Data.FirebirdClient.FbDataReader;
                if (reader == null)
                {
                    return parentResult;
                }
                IsHandPeaks = ObjToBoolDef(reader["IsHandPeaks"], false);
                // The nullable interval, noise, drift and Dc values are read with 0 as the default
                // argument, so they are not left null when the default is used.
                IntervalBegin = ObjToDoubleDef(reader["IntervalBegin"], 0);
                IntervalEnd = ObjToDoubleDef(reader["IntervalEnd"], 0);
                Noise = ObjToDoubleDef(reader["Noise"], 0);
                Drift = ObjToDoubleDef(reader["Drift"], 0);
                Dc = ObjToDoubleDef(reader["Dc"], 0);
                ExtraString = ObjToStringDef(reader["Extra"], "");
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{08FEA14A-2597-4266-B975-FBB2649D96AA}");
            }
            return parentResult;
        }
    }
}
