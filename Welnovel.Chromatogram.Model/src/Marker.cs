/*
 * A marker placed at a time on a chromatogram, with a type, a name, an optional numeric value and
 * a group. Each setter raises a change notification under the matching name constant.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Маркер на хроматограмме</summary>
    [Serializable]
    [DataContract]
    public class Marker : Item
    {
        /// <summary>
        /// These property names are shared with other code in the assembly, so renaming a property
        /// also means updating its constant.
        /// </summary>
        internal const string TimeProp = "Time";
        internal const string TypeProp = "Type";
        internal const string NameProp = "Name";
        internal const string ValueProp = "Value";
        internal const string GroupProp = "Group";

        [DataMember]
        private double _time;

        /// <summary>Время</summary>
        public double Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value, TimeProp); }
        }

        [DataMember]
        private string _type;

        /// <summary>Тип</summary>
        public string Type
        {
            get { return _type; }
            set
            {
                // Name follows Type while Name is empty or still equal to the old Type, and this
                // check runs before _type changes. For example, with Type "A" and Name "A",
                // setting Type to "B" also sets Name to "B", but a Name of "peak 1" is kept.
                if (Equals(Name, Type) || string.IsNullOrEmpty(Name)) Name = value;
                SetProperty(ref _type, value, TypeProp);
            }
        }

        [DataMember]
        private string _name;

        /// <summary>Пояснение</summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, NameProp); }
        }

        [DataMember]
        private double? _value;

        /// <summary>Численная величина</summary>
        public double? Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value, ValueProp); }
        }

        [DataMember]
        private string _group;

        /// <summary>Группа</summary>
        public string Group
        {
            get { return _group; }
            set { SetProperty(ref _group, value, GroupProp); }
        }
    }
}
