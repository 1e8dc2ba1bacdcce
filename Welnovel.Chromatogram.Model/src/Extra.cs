/*
 * Stores one named, grouped value keyed by Key, which is also the Id it exposes through IIdItem.
 * The Key setter keeps Name in step with Key until Name is set to something different. The Value
 * setter drops values it cannot hold and tries to keep a new value in the type of the value
 * already stored before passing it to SetProperty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml;
using Welnovel.Chromatogram.Model.Properties;

namespace Welnovel.Chromatogram.Model
{
    [DataContract, Serializable]
    public class Extra : Item, IIdItem
    {
        public const string InputGroup = "Input";
        internal const string KeyProp = "Key";
        [DataMember]
        private string _key;
        internal const string NameProp = "Name"; /* 修改此名稱將導致 Parameter.cs 內部屬性相依出現問題！！ */
        [DataMember]
        private string _name;
        internal const string ValueProp = "Value";
        [DataMember]
        private object _value;
        internal const string GroupProp = "Group";
        [DataMember]
        private string _group;

        string IIdItem.Id
        {
            get { return Key; }
        }

        public string Key
        {
            get { return _key; }
            set
            {
                // Runs before _key changes, so it compares against the old Key. With Key and Name
                // both "a", setting Key to "b" renames the Extra to "b", but a Name of "Label"
                // stays. A new Extra has both fields null, so its first Key also becomes its Name.
                if (Equals(Name, Key) || string.IsNullOrEmpty(Name))
                {
                    Name = value;
                }
                SetProperty(ref _key, value, KeyProp);
            }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, NameProp); }
        }

        public object Value
        {
            get { return _value; }
            set
            {
                if ((value is IEnumerable<XmlNode>) || (value is XmlNode))
                { /* DataContractSerializer 不支援有問題的型別了＠＠＠＠＠ */
                    return;
                }
                // Any value whose text equals this placeholder is dropped and the old value kept.
                if ((value != null) && (value.ToString() == "{DisconnectedItem}"))
                { /* XmlSerializer 可以反序列 ＤisconnectedItem */
                    return;
                }
                // Conversion is tried only when a value is already held, so a fresh Extra stores
                // its first value unconverted.
                if (_value != null) /* 原本開型不需檢查，現在必須檢查（相容） */
                {
                    try
                    {
                        if (value is Enum)
                        {
                            // For an enum value, the stored old value is converted to that enum
                            // type in the field itself, e.g. a stored 2 becomes the member whose
                            // value is 2, before SetProperty receives the new value.
                            _value = Enum.ToObject(value.GetType(), _value);
                        }
                        else if (value is string)
                        {
                            // A string is converted to the held value's type using the current
                            // culture, e.g. "5" over a stored int becomes 5. If the conversion
                            // fails, as with "abc" over an int, the exception is swallowed and the
                            // string is stored unchanged.
                            value = Convert.ChangeType(value, _value.GetType());
                        }
                    }
                    catch
                    {
                    }
                }
                SetProperty(ref _value, value, ValueProp);
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        public string Group
        {
            get { return _group; } set { SetProperty(ref _group, value, GroupProp); }
        }
    }
}
