/*
 * Holds one editable report setting as a bindable object: every property setter stores the new
 * value and then raises PropertyChanged with that property's name, even when the value is
 * unchanged. Section code reads the untyped Value through casts in ReportHelper.
 * ReportSettings.SaveEnums fills EnumString before serialization, and RestoreEnums reads it back
 * to turn the stored text into an enum again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Chromatogram.Report2.Annotations;

namespace Welnovel.Chromatogram.Report2.Process {
    public class Parameter : INotifyPropertyChanged {
        private string _id;
        private string _name;
        private bool _isMovable;
        private bool _isActive;
        private sbyte _displayTotals;
        private bool _isLock;
        /// <summary>
        /// Untyped so one class can carry booleans, strings, numbers and enums; readers cast it
        /// straight to the type they expect, so a setter must store exactly that type.
        /// </summary>
        private object _value;
        private List<string> _values;
        private double _min;
        private double _max;
        private ActionId _action;

        public string Id {
            get { return _id; }
            set { _id = value; OnPropertyChanged(nameof(Id)); }
        }

        public string Name {
            get { return _name; }
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }

        public bool IsMovable {
            get { return _isMovable; }
            set { _isMovable = value; OnPropertyChanged(nameof(IsMovable)); }
        }

        public bool IsActive {
            get { return _isActive; }
            set { _isActive = value; OnPropertyChanged(nameof(IsActive)); }
        }

        public sbyte DisplayTotals {
            get { return _displayTotals; }
            set { _displayTotals = value; OnPropertyChanged(nameof(DisplayTotals)); }
        }

        public bool IsLock {
            get { return _isLock; }
            set { _isLock = value; OnPropertyChanged(nameof(IsLock)); }
        }

        public object Value {
            get { return _value; }
            set { _value = value; OnPropertyChanged(nameof(Value)); }
        }

        public List<string> Values {
            get { return _values; }
            set { _values = value; OnPropertyChanged(nameof(Values)); }
        }

        public double Min
        {
            get { return _min; }
            set { _min = value; OnPropertyChanged(nameof(Min)); }
        }
        public double Max
        {
            get { return _max; }
            set { _max = value; OnPropertyChanged(nameof(Max)); }
        }

        public ActionId Action
        {
            get { return _action; }
            set { _action = value; OnPropertyChanged(nameof(Action)); }
        }

        /// <summary>
        /// Plain auto-property with no change notification; it holds "EnumTypeFullName_MemberName"
        /// text only for the serialization round trip.
        /// </summary>
        public string EnumString { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName) {
            // The null-conditional call means nothing is raised while there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
