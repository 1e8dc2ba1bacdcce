/*
 * Wraps a getter and setter pair as a bindable string Value and raises PropertyChanged when it is
 * set to something new; it stores no value of its own.
 */
#region

using System;
using System.Diagnostics.CodeAnalysis;
using Welnovel.Chromatogram.Model.Helpers;

#endregion

namespace Welnovel.Chromatogram.Filtration.Process.UI
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "Reviewed. Suppression is OK here.")]
    public class StringAdapter : NotifyPropertyChanged
    {
        private readonly Func<string> _getter;
        private readonly Action<string> _setter;

        public StringAdapter(Func<string> getter, Action<string> setter)
        {
            if (getter == null)
                throw new ArgumentNullException("getter");
            if (setter == null)
                throw new ArgumentNullException("setter");
            _getter = getter;
            _setter = setter;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
            Justification = "Reviewed. Suppression is OK here.")]
        public string Value
        {
            get { return _getter.Invoke(); }
            set
            {
                // Compares with the getter's current result, so assigning an equal string calls
                // neither the setter nor the notification.
                if (Equals(Value, value)) return;
                _setter.Invoke(value);
                RaisePropertyChanged("Value");
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
            Justification = "Reviewed. Suppression is OK here.")]
        public void Refresh()
        {
            // Lets a caller whose underlying value changed outside Value make bindings re-read the
            // getter.
            RaisePropertyChanged("Value");
        }
    }
}
