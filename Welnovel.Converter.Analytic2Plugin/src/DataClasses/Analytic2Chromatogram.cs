/*
 * Represents one Analytic 2.x injection as a chromatogram, reading it from and writing it to the
 * project's Firebird database through an IbProvider. SelfFromNative opens a reader on the
 * injection row and returns it, so the child sections created by the Get...Instance methods can
 * read their columns from it. For a main chromatogram it also loads the related calibration and
 * calculation chromatograms as non-main instances. SelfToNative inserts a new injection row and
 * hands the children a data pack with its id. Readers opened here are registered with this object
 * as owner, and CloseSource releases them together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Data.Common;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;
using FirebirdSql.Data.FirebirdClient;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    internal class Analytic2Chromatogram : ChromatogramBase
    {
        public override string PluginId
        {
            get { return "Analytic25"; }
        }

        /// <summary>
        /// Only acts when source is an Analytic2ProjectDataPack with a provider; otherwise nothing
        /// is released.
        /// </summary>
        protected override void CloseSource(object source, object parentResult)
        {
            var sourceData = source as Analytic2ProjectDataPack;
            if (sourceData == null)
            {
                return;
            }
            var provider = sourceData.Provider;
            if (provider == null)
            {
                return;
            }
            // The GetReader calls in this class pass this as the owner argument, and the same
            // object is given here.
            provider.ReleaseBundle(this);
        }

        protected override string GetFormatId()
        {
            return "Analytic25";
        }

        protected override string GetVersion()
        {
            // Produces "1" regardless of the current culture.
            return 1.ToString(CultureInfo.InvariantCulture);
        }

        protected override PassportBase GetPassportInstance()
        {
            return LoadChild(new Analytic2Passport());
        }

        protected override InstrumentBase GetInstrumentInstance()
        {
            return LoadChild(new Analytic2Instrument());
        }

        protected override ProcessingBase GetProcessingInstance()
        {
            return LoadChild(new Analytic2Processing());
        }

        protected override ComponentsBase GetComponentsInstance()
        {
            return LoadChild(new Analytic2Components());
        }

        protected override ChannelsBase GetChannelsInstance()
        {
            return LoadChild(new Analytic2Channels());
        }

        protected override EventsBase GetEventsInstance()
        {
            return LoadChild(new Analytic2Events());
        }

        /// <summary>
        /// Runs the base update first, then rewrites the passport into the existing database row
        /// instead of inserting a new one. The data pack is built from Id and the provider of the
        /// current source. Without a source data pack the method ends after the base update.
        /// </summary>
        public override void UpdateSource()
        {
            base.UpdateSource();
            try
            {
                var sourceData = TmpSource as Analytic2ProjectDataPack;
                if (sourceData == null)
                {
                    return;
                }
                Passport.ToNative(null, new Analytic2ProjectDataPack(Id, sourceData.Provider));
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{BE90B1D9-CCA9-46D0-93C9-BD8A5F25ECF6}");
            }
        }

        /// <summary>
        /// Lists the Purposes values whose integer is below 2 as strings from the enum's type
        /// converter, in the order Enum.GetValues returns them. GetPassportData indexes this list
        /// with the IsCalibration column, so a stored 0 selects the first entry and 1 the second.
        /// </summary>
        public override List<string> AvailablePurposes
        {
            get
            {
                var converter = TypeDescriptor.GetConverter(typeof(Purposes));
                return
                    Enum.GetValues(typeof(Purposes)).Cast<object>().Where(purpose => (int)purpose < 2).Select(
                        purpose => converter.ConvertToString(purpose)).
                        ToList();
            }
        }

        /// <summary>
        /// Builds a Passport from the injection row matched by InjectionId. A missing source,
        /// provider, table or row returns an empty passport without marking it invalid. An
        /// exception while reading, such as a direct cast meeting an unexpected column value, marks
        /// the passport invalid and logs.
        /// </summary>
        protected override Passport GetPassportData()
        {
            var passport = new Passport();
            try
            {
                var source = TmpSource as Analytic2ProjectDataPack;
                if (source == null)
                {
                    return passport;
                }
                var provider = source.Provider;
                if (provider == null)
                {
                    return passport;
                }
                var table = provider.GetTable(String.Format("SELECT Name, Id, DateTime, Number, AnalysisNumber, Analyst, Sample, CalGroup, IsCalibration, IsMethod, SamplingPlace, Volume, CalGroup  FROM Tbl_Injections WHERE Id='{0}'", source.InjectionId));
                if (table == null)
                {
                    return passport;
                }
                if (table.Rows.Count == 0)
                {
                    return passport;
                }
                var row = table.Rows[0];
                passport.Name = row["Name"].ToString();
                // Joins the analysis number and the injection number with a dot: AnalysisNumber 5
                // and Number 3 give "5.3".
                passport.Number = new ChromatogramNumber { Value = row["AnalysisNumber"]?.ToString() + "." + row["Number"]?.ToString() };
                passport.Date = (DateTime)row["DateTime"];
                passport.Analyst = row["Analyst"].ToString();
                passport.Sample = row["Sample"].ToString();
                passport.SamplingPlace = row["SamplingPlace"].ToString();
                passport.Volume = (Double)row["Volume"];
                // The as cast leaves Parent null when CalGroup is DBNull, whereas the ToString
                // calls above give an empty string for DBNull.
                passport.Parent = row["CalGroup"] as string;
                var isCalibrationField = row["IsCalibration"];
                // A null or DBNull IsCalibration leaves Purpose unset. A value at or beyond the
                // list's count indexes past it and ends in the catch.
                if ((isCalibrationField != null) &&
                    !(isCalibrationField is DBNull))
                {
                    passport.Purpose = AvailablePurposes[(int)isCalibrationField];
                }
                return passport;
            }
            catch (Exception ex)
            {
                passport.IsValid = false;
                EventsLogger.Error(this, ex, "{545EF9D8-680D-4105-A446-7DA2BF861FC9}");
                return passport;
            }
        }

        /// <summary>
        /// Creates a new injection in the target project and returns the data pack the child
        /// sections write into. Any failure, including a target that is not a ProjectDataPack, is
        /// logged and gives null.
        /// </summary>
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                if (!(target is ProjectDataPack))
                {
                    throw new Exception(
                        "Target must be the ProjectDataPack type.\n {A19EFF7A-E653-4D48-AFBE-942A12E01250}");
                }
                var provider = new IbProvider(((ProjectDataPack)target).ProjectPath);
                var newId = GetNewId();
                // The passport keeps the id returned by GetNewId, while the row key is its packed
                // form from GuidPacker.Pack. The returned data pack carries that packed form, so
                // the children address the same row.
                Passport.Id = newId;
                newId = GuidPacker.Pack(newId);
                provider.InsertRecord("Tbl_Injections", new[] { "Id" }, new object[] { newId });
                return new Analytic2ProjectDataPack(newId, provider);
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{F3BBC4A4-3BE4-442E-B078-66E9B59484B9}");
            }
            return null;
        }

        /// <summary>
        /// Source and ParentResult are stored before validation, so they are set even when loading
        /// fails.
        /// </summary>
        protected override object SelfFromNative(object source, object parentResult)
        {
            Source = source;
            ParentResult = parentResult;
            try
            {
                if (!(source is Analytic2ProjectDataPack))
                {
                    throw new Exception("Source must be the Analytic2ProjectDataPack type.\n {AA016AF9-1466-4E74-96EE-F8CD4F0FD7EE}");
                }
                var provider = ((Analytic2ProjectDataPack)source).Provider;
                // The query binds InjectionId to @id and selects every column of the matching
                // injection row.
                var reader = provider.GetReader(InputQueryString(), this,
                                                new[] { new FbParameter("@id", ((Analytic2ProjectDataPack)source).InjectionId) });
                // The result of Read is not checked. If no row was found, indexing the reader
                // below throws, and the inner catch reports the missing chromatogram and returns
                // null.
                reader.Read();
                try
                {
                    // ReSharper disable once UnusedVariable
                    var tmpCheckParam = reader["Id"];
                }
                catch (Exception ex)
                {
                    EventsLogger.Current.ErrorMessage(this, ex, "{615FFE02-5714-4E5D-B152-756DC5E08F3C}");
                    EventsLogger.Current.InfoMessage(this, String.Format("Хроматограмма с идентификатором {0} отсутствует в проекте. Загрузка невозможна.", ((Analytic2ProjectDataPack)source).InjectionId));
                    return null;
                }
                // Related chromatograms are created with IsNotMain set, which skips this block for
                // them. This keeps loading from recursing through their own related sets.
                if (!IsNotMain)
                {
                    FillCalibrationChromatograms(provider, reader["CalGroup"] as string, ((Analytic2ProjectDataPack)source).InjectionId);
                    FillCalculationChromatograms(provider, (int)reader["AnalysisNumber"], ((Analytic2ProjectDataPack)source).InjectionId);
                }
                return reader;
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{F822BAB0-C307-49AC-97F2-AB9ABA194C7C}");
            }
            return null;
        }

        private static string InputQueryString()
        {
            return "SELECT * FROM Tbl_Injections WHERE Id=@id";
        }

        /// <summary>
        /// Replaces CalibrationChromatograms with the other injections in the same calibration
        /// group that have IsCalibration = 1; the current injection is excluded by id. Each one is
        /// loaded through FromNativeWithDelay with a null parent result.
        /// </summary>
        private void FillCalibrationChromatograms(IbProvider provider, string calGroup, string id)
        {
            try
            {
                // An empty group returns before the list is cleared, so previously loaded entries
                // stay.
                if (calGroup == "")
                {
                    return;
                }
                CalibrationChromatograms.Clear();
                var sampleInjectionsCommand = "SELECT Id, IsCalibration, Calgroup FROM TBL_Injections WHERE (CalGroup = @calGroup) AND (IsCalibration = 1) AND (Id <> @id)";
                var reader = provider.GetReader(sampleInjectionsCommand, this,
                                                new[] { new FbParameter("@calGroup", calGroup), new FbParameter("@id", id) });
                while (reader.Read())
                {
                    var newChrom = new Analytic2Chromatogram { IsNotMain = true };
                    newChrom.FromNativeWithDelay(new Analytic2ProjectDataPack(reader["Id"] as string, provider), null);
                    CalibrationChromatograms.Add(newChrom);
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{0DC19C8C-8193-4312-890A-C0C2507452B1}");
            }
        }

        /// <summary>
        /// Collects the other injections that share this analysis number into
        /// CalculationChromatograms, in the same way the calibration set is built.
        /// </summary>
        private void FillCalculationChromatograms(IbProvider provider, int analysisNumber, string id)
        {
            try
            {
                // A zero analysis number returns early and leaves the existing list uncleared.
                if (analysisNumber == 0)
                {
                    return;
                }
                CalculationChromatograms.Clear();
                var sampleInjectionsCommand = "SELECT Id, AnalysisNumber FROM TBL_Injections WHERE (AnalysisNumber = @analysisNumber) AND (Id <> @id)";
                var reader = provider.GetReader(sampleInjectionsCommand, this,
                                                new[] { new FbParameter("@analysisNumber", analysisNumber), new FbParameter("@id", id) });
                while (reader.Read())
                {
                    var newChrom = new Analytic2Chromatogram { IsNotMain = true };
                    newChrom.FromNativeWithDelay(new Analytic2ProjectDataPack(reader["Id"] as string, provider), null);
                    CalculationChromatograms.Add(newChrom);
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{B1EDC26D-39CF-4BE0-A221-ADA54F418817}");
            }
        }
    }
}
