/*
 * Edits the ChinaRules array of a RulesDefinition through a list of per-rule view models. The
 * array is the source of truth. Each structural change builds a new array, writes it back to the
 * definition and rebuilds Rules from it, and then the selection is set again, which also refreshes
 * SelectedIndex. Field edits in ChinaRuleViewModel change the wrapped rule's Component in place,
 * so they need no rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.A4MSD.ChannelBuilder.Utils;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.UI.Classes;
using System;

namespace Welnovel.A4MSD.ChannelBuilder.UI.Classes
{
    public class ChinaRulesViewModel : BaseViewModel
    {
        private readonly RulesDefinition _;
        private readonly A4MSDSettings _settings;
        public const string SelectedIndexStr = "SelectedIndex";

        public ChinaRulesViewModel(RulesDefinition rules, A4MSDSettings settings)
        {
            _ = rules;
            _settings = settings;
            // A null array is replaced with an empty one here, so the Select in CreateViewRules
            // never sees null.
            if (_.ChinaRules == null)
            {
                _.ChinaRules = new ChinaRuleDef[0];
            }
            
            CreateViewRules();

            // Starts with the last rule selected, or null when there are none.
            SelectedRule = Rules.LastOrDefault();
        }

        private void ApplyNewRules(IEnumerable<ChinaRuleDef> rules)
        {
            _.ChinaRules = rules.ToArray();

            CreateViewRules();
        }

        /// <summary>
        /// Every call makes new view model objects, so a reference to an earlier SelectedRule is
        /// not found in Rules afterwards.
        /// </summary>
        private void CreateViewRules()
        {
            Rules = _.ChinaRules.Select(a => new ChinaRuleViewModel(a)).ToArray();
        }

        public int SelectedIndex
        {
            get;
            private set;
        }

        ChinaRuleViewModel _selectedRule;
        public ChinaRuleViewModel SelectedRule
        {
            get { return _selectedRule; }
            set
            {
                _selectedRule = value;

                // SelectedIndex is recomputed from the new value, and both property names are
                // raised together so bindings to either refresh.
                SelectedIndex = UIHelper.IndexOf(Rules, value);

                OnPropertyChanged("SelectedRule", SelectedIndexStr);
            }
        }

        ChinaRuleViewModel[] _rules;
        public ChinaRuleViewModel[] Rules
        {
            get { return _rules; }
            private set
            {
                _rules = value;

                OnPropertyChanged("Rules");
            }
        }

        public void RemoveRules(ChinaRuleViewModel[] rules)
        {
            if (rules == null || !rules.Any())
            {
                return;
            }
            
            var last = rules.Last();

            // Position the selection should land on after removal. For a block of three rows
            // ending at index 5 it gives 5 - 3 + 1 = 3, the row that moves up into the first
            // removed slot.
            var selectedIndex = Array.IndexOf(Rules, last) - rules.Length + 1;

            ApplyNewRules(Rules.RemoveFromCollection(rules).Select(a => a.RuleDef));

            // Select here is the extension that takes an integer, not LINQ Select.
            SelectedRule = Rules.Select(selectedIndex);
        }

        public void Default()
        {
            // Without settings, as when the RulesViewModel constructor passes null, a reset does
            // nothing.
            if (_settings == null)
            {
                return;
            }

            ApplyNewRules(RuleDefsUtils.DefaultChinaRuleDef(_settings));

            SelectedRule = Rules.LastOrDefault();
        }
    }

    /// <summary>
    /// Exposes one China rule's component fields for binding. Setters write straight into the
    /// wrapped ChinaRuleDef's Component.
    /// </summary>
    public class ChinaRuleViewModel : BaseViewModel
    {
        private readonly ChinaRuleDef _;

        public ChinaRuleDef RuleDef
        {
            get { return _; }
        }

        public ChinaRuleViewModel(ChinaRuleDef rule)
        {
            _ = rule;
        }

        public string Name
        {
            get { return _.Component.Name; }
            set
            { 
                _.Component.Name = value;

                OnPropertyChanged("Name");
            }
        }

        public double RetentionTime
        {
            get { return _.Component.RetentionTime; }
            set
            {
                _.Component.RetentionTime = value;

                OnPropertyChanged("RetentionTime");
            }
        }

        public double WindowWidth
        {
            get { return _.Component.WindowWidth; }
            set
            {
                _.Component.WindowWidth = value;

                OnPropertyChanged("WindowWidth");
            }
        }

        public double Mass
        {
            get { return _.Component.Mass; }
            set
            {
                ((IChinaComponent)_.Component).SetMass(value);

                // The mass is written through IChinaComponent.SetMass instead of a plain property
                // assignment.
                OnPropertyChanged("Mass");
            }
        }

        public string SupportMass
        {
            // Read-only text built by UIHelper.GetSimString from SupportMass, passing each value
            // unchanged and int.MaxValue as the last argument.
            get { return UIHelper.GetSimString(_.Component.SupportMass, a => a, int.MaxValue); }
        }
    }
}
