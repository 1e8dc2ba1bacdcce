/*
 * Turns a set of search criteria into predicates over a chromatogram and tests chromatograms
 * against them. The constructor works on a copy of the settings and wraps each plain text
 * criterion in '*'. It then adds one regex predicate for each non-empty criterion, and the
 * criteria added after the full-load switch also mark that the chromatogram must be loaded
 * completely. IsSatisfies filters by purpose first, then combines the predicates with Any or All
 * according to the search type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Search
{
    /// <summary>
    /// Движок поиска
    /// </summary>
    public class SearchEngine
    {
        /// <summary>
        /// Add reads this while the constructor runs. It is false for the first four criteria and
        /// true for the remaining three, so only those three can raise FullLoad.
        /// </summary>
        private readonly bool _needFullLoad;
        private SearchSettings _set;
        private List<Func<Chromatogram.Model.Chromatogram, bool>> _funcs;

        /// <summary>
        /// Инициализирует экземпляр движка
        /// </summary>
        /// <param name="searchSettings"></param>
        public SearchEngine(SearchSettings searchSettings)
        {
            // The engine works on its own instance, so the wildcard wrapping below is assigned to
            // that instance and not to the caller's settings.
            _set = CheatClone(searchSettings);
            _funcs = new List<Func<Chromatogram.Model.Chromatogram, bool>>();

            Add(a => a.Sample.Name, () => _set.SampleName);
            Add(a => a.User, () => _set.Operator);
            Add(a => a.Sample.SamplingPlace, () => _set.SamplingPlace);
            Add(a => a.Comment, () => _set.Comment);

            // Switching here splits the criteria: SampleName, Operator, SamplingPlace and Comment
            // never set FullLoad, while any non-empty Column, PeakName or ChannelName does. For
            // example, searching only by sample name leaves FullLoad false, and adding a peak name
            // makes it true.
            _needFullLoad = true;
            
            Add(a => a.UserInfo.Column, () => _set.Column);
            // Holds when at least one peak name fits the pattern, so a chromatogram with no peaks
            // fails this criterion.
            Add(a => a.AllPeaks(true).Select(b=>b.Name), () => _set.PeakName);
            Add(a => a.Channels.Select(b=>b.Name), () => _set.ChannelName);
        }

        private SearchSettings CheatClone(SearchSettings searchSettings)
        {
            // The given settings and a new instance are both registered in the same storage, and
            // the new instance is the one returned and rewritten.
            var us = new UniversalStorage();
            searchSettings.RegisterIn(us);

            var resultSettings = new SearchSettings();
            resultSettings.RegisterIn(us);

            resultSettings.Operator = MakeString(resultSettings.Operator);
            resultSettings.SampleName = MakeString(resultSettings.SampleName);
            resultSettings.SamplingPlace = MakeString(resultSettings.SamplingPlace);
            resultSettings.PeakName = MakeString(resultSettings.PeakName);
            resultSettings.ChannelName = MakeString(resultSettings.ChannelName);
            resultSettings.Comment = MakeString(resultSettings.Comment);
            resultSettings.Column = MakeString(resultSettings.Column);

            return resultSettings;
        }

        /// <summary>
        /// Null or empty is returned as is, which Add treats as "criterion not set". A value
        /// already containing '*' is kept as the user's own mask. Anything else is wrapped, e.g.
        /// "oil" becomes "*oil*".
        /// </summary>
        private string MakeString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (value.Contains("*"))
            {
                return value;
            }

            return string.Format("*{0}*", value);
        }

        /// <summary>
        /// Нужно ли грузить хроматограмму полностью
        /// </summary>
        public bool FullLoad { get; private set; }

        /// <summary>
        /// The pattern delegate is called once here, not once per chromatogram. An empty pattern
        /// adds no predicate and leaves FullLoad unchanged.
        /// </summary>
        private void Add(Func<Chromatogram.Model.Chromatogram, string> source, Func<string> pattern)
        {
            string patt = pattern();
            if (string.IsNullOrEmpty(patt))
            {
                return;
            }

            FullLoad |= _needFullLoad;

            Regex regEx = patt.MaskToRegex();
            _funcs.Add(a => Utils.IsSatisfies(source(a), regEx));
        }

        /// <summary>
        /// Same as the single-value overload, but the predicate holds when any returned value
        /// matches, and an empty sequence gives false.
        /// </summary>
        private void Add(Func<Chromatogram.Model.Chromatogram, IEnumerable<string>> source, Func<string> pattern)
        {
            string patt = pattern();
            if (string.IsNullOrEmpty(patt))
            {
                return;
            }

            FullLoad |= _needFullLoad;

            Regex regEx = patt.MaskToRegex();
            _funcs.Add(a => source(a).Any(b => Utils.IsSatisfies(b, regEx)));
        }
        
        /// <summary>
        /// Проверяет удовлетворяет ли хроматограмма запросу
        /// </summary>
        /// <param name="chromatogram">Хроматограмма</param>
        /// <returns>true - удовлетворяет, иначе - false</returns>
        public bool IsSatisfies(Chromatogram.Model.Chromatogram chromatogram)
        {
            if (_set.Purpose != ChromatogramPurposeSearch.Any)
            {
                if (ToChromatogramPurpose(_set.Purpose) != chromatogram.Purpose)
                {
                    return false;
                }
            }

            // With no predicates, Or returns false for every chromatogram (Any over an empty
            // list), while And returns true for every chromatogram that passed the purpose check.
            return _set.SearchType == SearchType.Or
                ? _funcs.Any(func => func(chromatogram))
                : _funcs.All(func => func(chromatogram));
        }

        private static ChromatogramPurpose ToChromatogramPurpose(ChromatogramPurposeSearch value)
        {
            switch (value)
            {
                case ChromatogramPurposeSearch.Analysis:
                    return ChromatogramPurpose.Analysis;
                case ChromatogramPurposeSearch.Calibration:
                    return ChromatogramPurpose.Calibration;
                case ChromatogramPurposeSearch.ReferenceMixture:
                    return ChromatogramPurpose.ReferenceMixture;
                case ChromatogramPurposeSearch.Baseline:
                    return ChromatogramPurpose.Baseline;
                // Any never reaches here because IsSatisfies checks it first. A new
                // ChromatogramPurposeSearch member without a case here makes IsSatisfies throw.
                default:
                    throw new Analytic31Exception("Неизвестный тип " + value);
            }
        }
    }
}
