/*
 * Describes one named, keyed extra value whose storage can be delegated: when Getter or Setter is
 * given, Value reads or writes through those delegates, and otherwise it uses its own field with
 * change notification. The delegates are excluded from both binary and XML serialization, so a
 * restored copy falls back to the stored field until they are assigned again.
 */
using System;
using System.Xml.Serialization;
using Welnovel.Panel.Periphery.Common.Helpers;

namespace Welnovel.Panel.Periphery.Common
{
    [Serializable]
    public class ExtraProperty : NotifyPropertyChanged
    {
        [NonSerialized]
        private Func<object> _getter;
        [NonSerialized]
        private Action<object> _setter;

        private object _value;
        private string _name;
        private string _key;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        public string Key
        {
            get { return _key; }
            set { SetProperty(ref _key, value); }
        }
        [XmlIgnore]
        public Func<object> Getter
        {
            private get { return _getter; }
            set { _getter = value; }
        }
        [XmlIgnore]
        public Action<object> Setter
        {
            private get { return _setter; }
            set { _setter = value; }
        }
        public object Value
        {
            get
            {
                return Getter != null ? Getter() : _value;
            }
            set
            {
                // Writing through Setter raises no notification here; the owner calls RaiseChanged
                // when the backing value changes.
                if (Setter != null)
                    Setter(value);
                else
                    SetProperty(ref _value, value);
            }
        }

        public void RaiseChanged()
        {
            RaisePropertyChanged("Value");
        }

        private bool _isActiveByDefault = true;

        public bool IsActiveByDefault
        {
            get { return _isActiveByDefault; }
            set { _isActiveByDefault = value; }
        }
    }
}
