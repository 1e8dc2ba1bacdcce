/*
 * Maps enums and other type-qualified names to localized display text. Resource managers are
 * stored in _dicStr under an assembly simple name; a lookup forms the key "TypeName_Member" and
 * asks the manager registered for the type's assembly, then the same name with ".Process" removed,
 * then the string tables that RegisterEnum fills in CustomDic. When nothing is found, enum values
 * fall back to their TypeConverter text, and ConvertToString(Type, string) tries each base type
 * before returning the raw key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Welnovel.Controls.Common
{
    public static class Enums
    {
        // Held as object: a field of a WPF type would stop this class loading where WPF is absent (Mono).
        private static object _converter;
        /// <summary>
        /// Created on first access and kept for the life of the process.
        /// </summary>
        public static UniversalEnumConverter Converter
        {
            get { return (UniversalEnumConverter)(_converter ?? (_converter = new UniversalEnumConverter())); }
        }

        /// <summary>
        /// Used only to skip a manager that was already added; lookups go through _dicStr.
        /// </summary>
        private static List<ResourceManager> _resourceManagers = new List<ResourceManager>();

        private static Dictionary<Type, ResourceManager> _dic = new Dictionary<Type, ResourceManager>();
        private static Dictionary<string, ResourceManager> _dicStr = new Dictionary<string, ResourceManager>();
        private static ResourceManager DefaultResourceManager
        {
            get;
            set;
        }

        static Enums()
        {
            // GetEntryAssembly returns null when no managed entry point exists, and
            // DefaultResourceManager then stays null.
            if (Assembly.GetEntryAssembly() == null)
                return;

            DefaultResourceManager = new ResourceManager("DefaultEnumResourceManager", Assembly.GetEntryAssembly());
        }

        public static void AddResourceManager(ResourceManager manager)
        {
            if (_resourceManagers.Contains(manager))
                return;

            _resourceManagers.Add(manager);

            // The key drops ".Properties.Resources", so a base name "A.B.Properties.Resources" is
            // stored under "A.B", the same text GetStringKey gives for an assembly named A.B. A
            // later manager with the same key replaces the earlier one.
            _dicStr[manager.BaseName.ReplaceEx(".Properties.Resources", "")] = manager;
        }

        [Localizable(false)]
        public static void AddResourceManager(string name, ResourceManager manager)
        {
            // A manager already added under another name is not stored again under this name; the
            // call returns before _dicStr is changed.
            if (_resourceManagers.Contains(manager))
                return;

            _resourceManagers.Add(manager);

            _dicStr[name] = manager;
        }

        public static void AddSystemResourceManager(Type type, ResourceManager manager)
        {
            // No duplicate check here: the entry for the type's assembly simple name is always
            // overwritten.
            _dicStr[type.Assembly.FullName.Split(',').First()] = manager;
        }

        public static string ConvertToString(this Enum value)
        {
            // A null enum gives null rather than any fallback text.
            if (value == null)
                return null;

            // The key uses the invariant name, so a flags combination such as "A, B" forms the
            // single key "Type_A, B".
            string valueString = GetString(value.GetType(), value.ToString(CultureInfo.InvariantCulture));
            if (!String.IsNullOrEmpty(valueString))
                return valueString;

            return DefaultConvert(value);
        }

        /// <summary>
        /// Walks up the type chain: a derived type with no entry retries with its base type, which
        /// may sit in another assembly and use another manager, until the base of object ends the
        /// loop. The fallback key is built from the original type, e.g. "Derived_Name".
        /// </summary>
        public static string ConvertToString(Type type, string parameterName)
        {
            string str = null;
            Type t = type;
            do
            {
                str = GetString(t, parameterName);
                if (!String.IsNullOrEmpty(str))
                    break;
                t = t.BaseType;
            } while (t != null);

            if (!String.IsNullOrEmpty(str))
                return str;

            return FormKey(type, parameterName);
        }

        private static string FormKey(Type type, string parameterName)
        {
            return $"{type.Name}_{parameterName}";
        }

        private static string GetStringEx(Type type, string parameterName)
        {
            string key = FormKey(type, parameterName);
            ResourceManager manager;

            string typeKey = GetStringKey(type);
            // Once a manager is found under either key its result is returned even when null, so
            // CustomDic entries for that assembly are never reached.
            if (_dicStr.TryGetValue(typeKey, out manager))
                return manager.GetString(key);

            // Lets an assembly such as "X.Process" share the manager registered as "X".
            if (_dicStr.TryGetValue(typeKey.Replace(".Process", ""), out manager))
                return manager.GetString(key);

            Dictionary<string, string> dic;
            string res;
            if (CustomDic.TryGetValue(typeKey, out dic))
            {
                if (dic.TryGetValue(key, out res))
                    return res;
            }

            return null;
        }

        private static string GetStringKey(Type type)
        {
            return type.Assembly.FullName.Split(',').First();
        }

        private static string GetString(Type type, string parameterName)
        {
            return GetStringEx(type, parameterName);
        }

        public static string DefaultConvert(Enum value)
        {
            // Used when no localized text exists; gives the converter's text for the value.
            TypeConverter converter = TypeDescriptor.GetConverter(value);
            if (converter != null)
                return converter.ConvertToString(value);
            return value.ToString();
        }

        private static Dictionary<string, Dictionary<string, string>> _customDic;

        public static Dictionary<string, Dictionary<string, string>> CustomDic
        {
            get { return _customDic ?? (_customDic = new Dictionary<string, Dictionary<string, string>>()); }
        }

        /// <summary>
        /// Pairs the given strings with the values in the order Enum.GetValues returns them, which
        /// is sorted by underlying value, not by declaration. For enum { A = 0, B = 1, C = 2 } with
        /// ("a", "b"), Type_A maps to "a", Type_B to "b", and C is left unregistered; extra strings
        /// are ignored.
        /// </summary>
        public static void RegisterEnum(Type type, params string[] values)
        {
            string typeStr = GetStringKey(type);

            Dictionary<string, Dictionary<string, string>> td = CustomDic;

            Dictionary<string, string> dic;
            if (!td.TryGetValue(typeStr, out dic))
            {
                dic = new Dictionary<string, string>();
                td[typeStr] = dic;
            }

            int index = 0;
            foreach (object name in Enum.GetValues(type))
            {
                if (index >= values.Length)
                    return;

                string key = FormKey(type, name.ToString());
                dic[key] = values[index++];
            }
        }
    }
}
