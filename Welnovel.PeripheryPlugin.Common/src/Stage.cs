/*
 * Base for method stages: serializable, change-notifying objects with an Id, a title and three
 * flags that combine into IsActive. IsChecked reads as true whenever IsPermanent is set, and
 * IsActive is (IsPermanent or IsChecked) and IsVisible. Each flag setter also raises a change for
 * IsActive when SetProperty reports a change, which keeps bindings to the computed property
 * current. IsTechnicProperty lets callers separate these flag names from real stage parameters;
 * subclasses override StageType and IsUnknown.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using System.Runtime.Serialization;

namespace Welnovel.PeripheryPlugin.Common
{

    [Serializable]
    public abstract class Stage : BasePropertyChanged
    {
        /// <summary>
        /// Matched by exact, case-sensitive string equality; IsActive is not listed here.
        /// </summary>
        private static readonly string[] TechnicProperties = {"IsChecked", "IsVisible", "IsPermanent"};

        public static bool IsTechnicProperty(string propertyName)
        {
            return TechnicProperties.Contains(propertyName);
        }

        [Browsable(false)]
        [DataMember]
        public int Id { get; set; }

        public virtual bool IsUnknown
        {
            get { return false; }
        }

        [Browsable(false)]
        public virtual StageType StageType
        {
            get { return StageType.Analysis; }
        }

        private string _title;
        [Browsable(false), DataMember]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                SetProperty(ref _title, value, nameof(Title));
            }
        }

        public const string IsPermanentStr = "IsPermanent";
        private bool _isPermanent;
        [Browsable(false), DataMember]
        public bool IsPermanent
        {
            get
            {
                return _isPermanent;
            }
            set
            {
                if (SetProperty(ref _isPermanent, value, IsPermanentStr))
                {
                    // IsActive has no setter, so its change is raised by hand here and in the
                    // other flag setters, using the same name as IsActiveStr.
                    OnPropertyChanged("IsActive");
                }
            }
        }

        public const string IsCheckedStr = "IsChecked";
        private bool _isChecked;
        [DataMember]
        [Hide]
        public bool IsChecked
        {
            get
            {
                // With _isChecked false and _isPermanent true this reads true, so unchecking a
                // permanent stage leaves IsChecked true.
                return _isChecked || _isPermanent;
            }
            set
            {
                if (SetProperty(ref _isChecked, value, IsCheckedStr))
                {
                    OnPropertyChanged("IsActive");
                }
            }
        }

        public const string IsVisibleStr = "IsVisible";
        /// <summary>
        /// Stages start visible.
        /// </summary>
        private bool _isVisible = true;
        [Browsable(false), DataMember]
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (SetProperty(ref _isVisible, value, IsVisibleStr))
                {
                    OnPropertyChanged("IsActive");
                }
            }
        }


        public const string IsActiveStr = "IsActive";
        [DataMember]
        public bool IsActive
        {
            get
            {
                // Given the IsChecked getter, this equals IsChecked && IsVisible; a permanent but
                // hidden stage is inactive.
                return (IsPermanent || IsChecked) && IsVisible;
            }

        }
    }
}
