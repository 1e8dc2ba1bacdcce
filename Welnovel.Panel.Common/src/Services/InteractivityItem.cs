/*
 * A change-notifying data holder for one item of an interaction, with an id, a name and its
 * parameters, a value of any type and a type name. Each of these is set through SetProperty with
 * its matching name field.
 */
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Common.Services
{
    public class InteractivityItem : NotifyPropertyChanged
    {
        public static string IdPropertyName = "Id";
        
        private string _id;
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, IdPropertyName); }
        }

        public static string NamePropertyName = "Name";
        
        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, NamePropertyName); }
        }

        public const string NameParamsPropertyName = "NameParams";

        private string _nameParams;
        public string NameParams
        {
            get { return _nameParams; }
            set { SetProperty(ref _nameParams, value, NameParamsPropertyName); }
        }

        public static string ValuePropertyName = "Value";
        
        private object _value;
        public object Value
        {
            get { return _value; }
            // Value is typed as object, so value types are boxed, and nothing checks the value
            // against the name stored in Type.
            set { SetProperty(ref _value, value, ValuePropertyName); }
        }

        public static string TypePropertyName = "Type";
        
        private string _type;
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value, TypePropertyName); }
        }

        /// <summary>
        /// EnumNames is a plain auto-property and raises no change notification when it is
        /// replaced.
        /// </summary>
        public string[] EnumNames { get; set; }
    }
}
