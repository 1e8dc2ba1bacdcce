/*
 * Builds a chromatogram with no native source. The constructor's arguments fill the lazily created
 * passport that the base class's cached properties read from, and every section factory returns a
 * dummy object.
 */
using System;
using System.Collections.Generic;
using Welnovel.Converter.CommonTypes.Dummmies;

namespace Welnovel.Converter.CommonTypes
{
    /// <summary>
    /// Placeholder chromatogram without a native source. Its passport fields come from the
    /// constructor arguments and every section is a dummy.
    /// </summary>
    public class ChromatogramDummy : ChromatogramBase
    {
        public ChromatogramDummy(string number, DateTime date, string analyst, string sample, string samplingPlace, string purpose)
        {
            // Filling PassportData.Value before any property is read makes the lazy getters return
            // these arguments.
            var passport = PassportData.Value;
            passport.Number = new ChromatogramNumber {Value = number};
            passport.Date = date;
            passport.Analyst = analyst;
            passport.Sample = sample;
            passport.SamplingPlace = samplingPlace;
            passport.Purpose = purpose;
        }

        protected override object SelfToNative(object target, object parentResult)
        {
            // There is no native data, so loading yields null and LoadChild leaves children
            // unloaded.
            return null;
        }

        /// <summary>
        /// Because this returns null, SelfLoadingResult stays null, so every LoadChild call runs
        /// NativeLoading again and still returns the child as is.
        /// </summary>
        protected override object SelfFromNative(object source, object parentResult)
        {
            return null;
        }

        /// <summary>
        /// One constant serves as plugin id, format id and version, so the written "format_id" and
        /// "version" attributes both carry it.
        /// </summary>
        private const string Dummy = "DUMMY";
        public override string PluginId
        {
            get { return Dummy; }
        }
        /// <summary>
        /// There is nothing to release, so Close and ToLigthMode only drop cached state.
        /// </summary>
        protected override void CloseSource(object source, object parentResult)
        {}

        protected override string GetFormatId()
        {
            return Dummy;
        }

        protected override string GetVersion()
        {
            return Dummy;
        }

        /// <summary>
        /// ToLigthMode clears the cached passport, processing, channels and components, so the next
        /// access creates a fresh dummy through these factories.
        /// </summary>
        protected override PassportBase GetPassportInstance()
        {
            return new PassportDummy();
        }

        protected override InstrumentBase GetInstrumentInstance()
        {
            return new InstrumentDummy();
        }

        protected override ProcessingBase GetProcessingInstance()
        {
            return new ProcessingDummy();
        }

        protected override ComponentsBase GetComponentsInstance()
        {
            return new ComponentsDummy();
        }

        protected override ChannelsBase GetChannelsInstance()
        {
            return new ChannelsDummy();
        }

        protected override EventsBase GetEventsInstance()
        {
            return new EventsDummy();
        }

        public override List<string> AvailablePurposes
        {
            // Each read builds a new empty list, so adding to it has no lasting effect.
            get { return new List<string>(); }
        }

        /// <summary>
        /// ResetPassportData calls this through a new Lazy, which replaces the constructor's values
        /// with this new Passport's contents.
        /// </summary>
        protected override Passport GetPassportData()
        {
            return new Passport();
        }
    }
}
