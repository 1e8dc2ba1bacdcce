/*
 * Builds the three rule editors for one RulesDefinition: classic rules, ignore-segment rules and
 * China rules. The lambdas capture the definition, so edits in each editor land in its
 * ClassicRules, IgnoreSegments or ChinaRules array. Settings decide what each editor's Default
 * restores and whether the China editor is offered.
 */
using System.Linq;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.UI.Classes;

namespace Welnovel.A4MSD.ChannelBuilder.UI.Classes
{
    public class RulesViewModel : BaseViewModel
    {
        public RulesViewModel(RulesDefinition rules, A4MSDSettings settings)
        {
            Rules = rules;
            
            Classic = new ClassicRulesViewModel<ClassicRuleDef>(a => rules.ClassicRules = a, () => rules.ClassicRules, settings.ModeType == (int)ModeType.Classic);
            IgnoreSegment = new ClassicRulesViewModel<IgnoreSegmentRuleDef>(a => rules.IgnoreSegments = a, ()=> rules.IgnoreSegments, GetDefaultTikForIgnoreSegments(settings));
            
            China = new ChinaRulesViewModel(rules, settings);
            // China rules are offered in TSimChina mode, or in any mode when the definition
            // already holds some.
            HaveChina = settings.ModeType == (int) ModeType.TSimChina ||
                        China.Rules.Any();
        }

        /// <summary>
        /// Takes the flags directly and passes null settings, so China.Default has no effect and
        /// Rules is left unset.
        /// </summary>
        public RulesViewModel(RulesDefinition rules, bool defTikClassic, bool defTikIgnore, bool haveChina)
        {
            Classic = new ClassicRulesViewModel<ClassicRuleDef>(a => rules.ClassicRules = a, () => rules.ClassicRules, defTikClassic);
            IgnoreSegment = new ClassicRulesViewModel<IgnoreSegmentRuleDef>(a => rules.IgnoreSegments = a, () => rules.IgnoreSegments, defTikIgnore);
            
            China = new ChinaRulesViewModel(rules, null);
            HaveChina = haveChina;
        }

        public bool HaveChina
        {
            get;
            private set;
        }

        public RulesDefinition Rules
        {
            get;
            private set;
        }

        public bool GetDefaultTikForIgnoreSegments(A4MSDSettings settings)
        {
            // Short-circuiting means TSimChinaMode is cast to BaseTikMode only in TSimChina mode.
            // The result is true only when that mode uses Tik and its Tik has items.
            return settings.ModeType == (int) ModeType.TSimChina && ((BaseTikMode)settings.TSimChinaMode).UseTik && ((BaseTikMode)settings.TSimChinaMode).Tik.Any();
        }

        public ClassicRulesViewModel<ClassicRuleDef> Classic
        {
            get;
            private set;
        }

        public ClassicRulesViewModel<IgnoreSegmentRuleDef> IgnoreSegment
        {
            get;
            private set;
        }

        public ChinaRulesViewModel China
        {
            get;
            private set;
        }
    }
}
