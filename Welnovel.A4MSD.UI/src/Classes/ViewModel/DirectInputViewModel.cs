/*
 * Wraps the direct-input settings for binding. The input type is copied from the config on
 * construction and whenever the config's DirectInputType changes, and the isoterm list is shown as
 * an array of IsotermView wrappers. On add, remove and reset the model's isoterm array is replaced
 * as a whole, all wrappers are rebuilt and IsotermsChanged is raised. Edits inside any wrapper
 * raise the same event, so one event covers both list and value changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.UI.Properties;

namespace Welnovel.A4MSD.UI.Classes.ViewModel
{
    public class DirectInputViewModel : BaseViewModel, IWeakEventListener 
    {
        private readonly DirectInput _;
        private readonly MSConfig _config;
        public const string SpeedTitleStr = "SpeedTitle";
        public const string ValueTitleStr = "ValueTitle";
        public const string TypeStr = "Type";

        public MSConfig Config
        {
            get
            {
                return _config;
            }
        }

        /// <summary>
        /// Wrappers are rebuilt from the model array after each list change, so the selection must
        /// be matched again against the new instances.
        /// </summary>
        private IsotermView[] _isoterms;
        private IsotermView _selected;

        public DirectInputViewModel(DirectInput directInput, MSConfig config)
        {
            _ = directInput;
            _config = config;
            ApplyTypeFromConfig();
            CreateIsoterms();
            PropertyChangedEventManager.AddListener(config, this, "DirectInputType");
        }

        public event Action IsotermsChanged;

        private void OnIsotermsChanged()
        {
            // Copies the delegate to a local before the null check, so a handler removed between
            // the check and the call cannot cause a null invocation.
            var ev = this.IsotermsChanged;
            if (ev != null) ev();
        }

        private void ApplyTypeFromConfig()
        {
            // Overwrites whatever type the model held with the config's type.
            _.Type = _config.DirectInputType;
        }

        public string SpeedTitle
        {
            get
            { 
                // Type 2 selects the cell captions; every other value falls back to the wire
                // captions.
                switch(_.Type)
                {
                    case 2:
                        return Resources.DirectInputType_Cell_Speed;
                    default:
                        return Resources.DirectInputType_Wire_Speed;
                }
            }
        }

        public string ValueTitle
        {
            get
            {
                switch (_.Type)
                {
                    case 2:
                        return Resources.DirectInputType_Cell_Value;
                    default:
                        return Resources.DirectInputType_Wire_Value;
                }
            }
        }

        public int Type
        {
            get
            {
                return _.Type;
            }
        }

        public bool IsUse
        {
            get
            {
                return _.IsUse;
            }
            set
            {
                _.IsUse = value;
                OnPropertyChanged("IsUse");
            }
        }

        public IsotermView[] Isoterms
        {
            get
            {
                return _isoterms;
            }
            private set
            {
                _isoterms = value;
                OnPropertyChanged("Isoterms");
            }
        }

        public IsotermView Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }

        private void CreateIsoterms()
        {
            // Each wrapper gets IsotermView_PropertyChanged, so any edit inside an isoterm raises
            // IsotermsChanged.
            Isoterms = _.Isoterms.Select(a => new IsotermView(a, _config, IsotermView_PropertyChanged)).ToArray();
        }

        private void ApplyNewIsoterms(IEnumerable<Isoterm> isoterms)
        {
            // The model is updated first, then the wrappers, then the event, so listeners see the
            // new list.
            _.Isoterms = isoterms.ToArray();
            CreateIsoterms();
            OnIsotermsChanged();
        }

        public void AddIsoterm()
        {
            // The new isoterm is validated against the config before insertion, then its rebuilt
            // wrapper is selected by matching the wrapped isoterm.
            var isoterm = new Isoterm();
            Validation.MakeValid(_config, isoterm);
            ApplyNewIsoterms(_.Isoterms.AddToCollection(isoterm));
            SelectIsoterm(isoterm);
        }

        private void IsotermView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnIsotermsChanged();
        }

        private void SelectIsoterm(Isoterm isoterm)
        {
            Selected = Isoterms.FirstOrDefault(a => a.Isoterm == isoterm);
        }

        public void RemoveIsoterm()
        {
            // With nothing selected this does nothing. After removal the last remaining isoterm is
            // selected, or null when the list is empty.
            if (Selected != null)
            {
                ApplyNewIsoterms(_.Isoterms.RemoveFromCollection(Selected.Isoterm));
                Selected = Isoterms.LastOrDefault();
            }
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // The captions depend on the type, so they are notified together with it.
            ApplyTypeFromConfig();
            OnPropertyChanged(TypeStr, SpeedTitleStr, ValueTitleStr);
            return true;
        }

        public void Default()
        {
            // Clears all isoterms and resets the selection, since no wrapper remains.
            ApplyNewIsoterms(Enumerable.Empty<Isoterm>());
            Selected = null;
        }
    }
}
