/*
 * Static helpers shared across the project: null tests, the data folder root, and delegates
 * through which the startup project supplies stores, calculation extensions and library spectra.
 * There is also a reflection-based path navigator. GetValue and SetValue take a dotted path such
 * as Items[2].Name, split by ConvertObjectPath, and walk it one segment at a time. Each step
 * resolves a property by name, with GetValue also falling back to interface properties, and
 * selects collection elements by position or by Id. GetCollectionValue runs the same walk across
 * every element of each collection on the path and aggregates the numbers found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Класс содержащий методы и свойства не требующие создания экземпляра класса. 
    /// Полезен для создания новых общих методов и свойств нужных в разных частях проекта, 
    /// но не требующих инкапсулированных полей.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Built from the all-users application data folder each time it is read; the folder is not
        /// created here.
        /// </summary>
        public static string RootFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Welnovel\\Analytic31";
            }
        }
        /// <summary>
        /// Информация о правах пользователя
        /// </summary>
        public static IUserRights UserRights { get; set; }

        public static bool IsNull(this object value)
        {
            return value == null;
        }

        public static bool IsNotNull(this object value)
        {
            return value != null;
        }

        public static bool IsZero(this DeltaValue value)
        {
            return value.Value.IsZero(1e-15);
        }

        #region reference to startup project
        /// <summary>
        /// Returns null until the startup project assigns StoreDelegate.
        /// </summary>
        public static IDataStore CreateStore(string providerInfo)
        {
            if (StoreDelegate == null)
                return null;
            return StoreDelegate(providerInfo);
        }

        static Func<string, IDataStore> _storeDelegate;
        /// <summary>
        /// делегат, получающий ссылку на запускающий проект
        /// </summary>
        public static Func<string, IDataStore> StoreDelegate
        {
            get { return _storeDelegate; }
            // Write-once: any assignment after a non-null value throws, even with the same
            // delegate. Assigning null while unset leaves it open for a later assignment.
            set
            {
                if (_storeDelegate != null)
                    throw new Analytic31Exception("StoreDelegate");
                _storeDelegate = value;
            }
        }

        static Func<string, ICalculationBase> _extensionDelegate;
        /// <summary>
        /// делегат, получающий ссылку на запускающий проект
        /// </summary>
        public static Func<string, ICalculationBase> ExtensionDelegate
        {
            get { return _extensionDelegate; }
            // Follows the same write-once rule as StoreDelegate.
            set
            {
                if (_extensionDelegate != null)
                    throw new Analytic31Exception("ExtensionDelegate");
                _extensionDelegate = value;
            }
        }

        public static ICalculationBase GetExtension(string extensionId)
        {
            var func = ExtensionDelegate;
            if (func!=null)
                return func(extensionId);
            return null;
        }

        static Func<int, NISTFoundSpectr> _librarySpectrDelegate;
        /// <summary>
        /// делегат, получающий ссылку на запускающий проект
        /// </summary>
        public static Func<int, NISTFoundSpectr> LibrarySpectrDelegate
        {
            get { return _librarySpectrDelegate; }
            // Follows the same write-once rule as StoreDelegate.
            set
            {
                if (_librarySpectrDelegate != null)
                    throw new Analytic31Exception("LibrarySpectrDelegate");
                _librarySpectrDelegate = value;
            }
        }

        public static NISTFoundSpectr GetLibrarySpectr(int id)
        {
            var func = LibrarySpectrDelegate;
            if (func != null)
                return func(id);
            return null;
        }


        static Func<NISTComponent,NISTPicture> _nistPictureDelegate;
        /// <summary>
        /// делегат, получающий ссылку на запускающий проект
        /// </summary>
        public static Func<NISTComponent, NISTPicture> NistPictureDelegate
        {
            get { return _nistPictureDelegate; }
            // Follows the same write-once rule as StoreDelegate.
            set
            {
                if (_nistPictureDelegate != null)
                    throw new Analytic31Exception("NistPictureDelegate");
                _nistPictureDelegate = value;
            }
        }
        public static NISTPicture GetNISTPicture(NISTComponent component)
        {
            var func = NistPictureDelegate;
            if (func != null)
                return func(component);
            return null;
        }
        #endregion


        /// <summary>
        /// Resolves the first segment and recurses on the rest. A segment is Name, Name[id] or [n].
        /// [n] reads the indexer property Item with n; Name[id] reads the property, then picks an
        /// element of the collection it returns. A non-numeric id matches the element whose IIdItem
        /// or IPluginMetadata Id equals it; a numeric id is tried first as an Id, then as a
        /// zero-based position. A missing property, an unmatched element or a null intermediate
        /// value gives null.
        /// </summary>
        public static object GetValue(this object source, IEnumerable<string> pathArray)
        {
            if (source == null || pathArray == null)
                return null;

            int length = pathArray.Count();

            if (length == 0)
                return null;

            Type sourceType = source.GetType();

            string pathElem = pathArray.First();
            // Example: Peaks[3] splits into pathElem Peaks and id 3, so arrIdx is 3; Peaks[main]
            // leaves arrIdx at -1 with id main.
            string[] arr = pathElem.Split(new[] { '[' });
            int arrIdx = -1;
            string id = null;
            if (arr.Count() > 1)
            {
                pathElem = arr[0];
                id = arr[1].Split(new[] { ']' }).First();
                if (!Int32.TryParse(id, out arrIdx))
                    arrIdx = -1;
            }

            if (arrIdx > -1 && string.IsNullOrEmpty(pathElem))
            {
                PropertyInfo itemProperty = sourceType.GetProperty("Item");
                object indexValue = itemProperty.GetValue(source, new object[] { arrIdx });
                if (length != 1)
                    return GetValue(indexValue, pathArray.Skip(1));
                return indexValue;
            }

            PropertyInfo property = sourceType.GetProperty(pathElem);

            // Properties implemented explicitly for an interface are not found on the class by
            // name, so the interfaces are searched in the order GetInterfaces returns them.
            if (property==null)
            {
                var interfaces = sourceType.GetInterfaces();
                if (interfaces == null)
                    return null;
                foreach (var i in interfaces)
                {
                    property = i.GetProperty(pathElem);
                    if (property != null)
                        break;
                }
                if (property == null)
                    return null;
            }

            var value = property.GetValue(source, null);
            // Strings are IEnumerable as well, so a string value takes the collection branch
            // below. Without an index it is returned, or walked further, like any other value.
            var enumerableValue = value as IEnumerable;
            if (enumerableValue == null)
            {
                if (length == 1)
                    return value;
                if (value != null)
                    return GetValue(value, pathArray.Skip(1));
                return null;
            }

            if (!string.IsNullOrEmpty(id))
            {
                foreach (var it in enumerableValue)
                {
                    var item = it as IIdItem;
                    if (item==null)
                    {
                        // An element that is neither IIdItem nor IPluginMetadata ends the search,
                        // so an id only matches before the first such element.
                        var meta = it as IPluginMetadata;
                        if (meta == null)
                            break;
                        if (meta.Id != id)
                            continue;
                        return length == 1 ? it : GetValue(it, pathArray.Skip(1));
                    }
                    if(item.Id != id)
                        continue;
                    return length == 1 ? it : GetValue(it, pathArray.Skip(1));
                }
            }

            // Without an index the collection itself is the value; an unmatched id gives null.
            if (arrIdx < 0)
            {
                if (!string.IsNullOrEmpty(id))
                    return null;
                return length == 1 ? value : GetValue(value, pathArray.Skip(1));
            }

            // Counts down to the zero-based position. For Items[2], arrIdx goes 2 to 1, 0, then -1
            // on the third element, which is returned or walked further. Too few elements gives
            // null.
            foreach (var item in enumerableValue)
            {
                arrIdx--;
                if (arrIdx < 0)
                    return length == 1 ? item : GetValue(item, pathArray.Skip(1));
            }
            return null;
        }

        [Localizable(false)]
        public static object GetValue(this object source, string path)
        {
            IEnumerable<string> pathArray = ConvertObjectPath(path);
            if (pathArray == null)
                return null;
            return GetValue(source,pathArray);
        }

        /// <summary>
        /// Values are gathered as doubles and the result is returned boxed. Sum of nothing is 0,
        /// while Avg, Min and Max throw InvalidOperationException when the path reached no numbers.
        /// An unknown func gives null.
        /// </summary>
        public static object GetCollectionValue(this object source, string path,CollectionFunction func)
        {
            IEnumerable<string> pathArray = ConvertObjectPath(path);
            if (pathArray == null)
                return null;
            var values = new List<double>();
            FillCollectionValue(source,pathArray.ToArray(), values);
            switch(func)
            {
                case CollectionFunction.Sum:
                    return values.Sum();
                case CollectionFunction.Avg:
                    return values.Average();
                case CollectionFunction.Min:
                    return values.Min();
                case CollectionFunction.Max:
                    return values.Max();
                default: return null;
            }
        }

        /// <summary>
        /// Only Int32 and double values are collected. Other numeric types, strings and
        /// non-enumerable value types end that branch without adding anything. When a step yields a
        /// collection, each element is walked with the remaining segments, so Values on a
        /// List&lt;int&gt; adds every element and Peaks.Area adds the Area of each peak.
        /// </summary>
        private static void FillCollectionValue(object source, string[] pathArray, List<double> values)
        {
            // Leaf case reached from the recursion below: an element with no segments left is
            // added when it is an Int32 or a double.
            if (pathArray.Length == 0 && (source is Int32 || source is double))
                values.Add(Convert.ToDouble(source));
            object value = source;
            for (int i = 0; i < pathArray.Length; i++)
            {
                string s = pathArray[i];
                value = GetValue(value, new[] { s });
                if (value == null)
                    return;
                if (value is string)
                    return;
                if (value is Int32 || value is double)
                {
                    values.Add(Convert.ToDouble(value));
                    return;
                }
                var enumerableValue = value as IEnumerable;
                if (enumerableValue == null)
                {
                    if (value.GetType().IsValueType)
                        return;
                }
                else
                {
                    var path = pathArray.Skip(i + 1).ToArray();
                    foreach (var val in enumerableValue)
                    {
                        FillCollectionValue(val, path, values);
                    }
                }
            }
        }

        /// <summary>
        /// Splits on dots but rejoins pieces inside brackets, so an id may contain dots: A.B[x.y].C
        /// gives A, B[x.y], C. The piece B[x opens the bracket state, and y] is appended with its
        /// dot restored and closes it.
        /// </summary>
        private static IEnumerable<string> ConvertObjectPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            var list = new List<string>();
            int texttype = 0;
            foreach (string s in path.Split(new[] { '.' }))
            {
                switch (texttype)
                {
                    case 0:
                        list.Add(s);
                        if (!s.Contains("[") || s.Contains("]"))
                            continue;
                        texttype = 1;
                        break;
                    case 1:
                        int idx = list.Count - 1;
                        list[idx] = list[idx] + "." + s;
                        if (s.Contains("]"))
                            texttype = 0;
                        break;
                }
            }
            return list;
        }

        /// <summary>
        /// Works only on IList collections and replaces the first element equal to item. For
        /// anything else it returns false and leaves the collection unchanged.
        /// </summary>
        private static bool ReplaceItem(IEnumerable collection, object item, object value)
        {
            var list = collection as IList;
            if (list == null)
                return false;
            int idx = list.IndexOf(item);
            if (idx < 0)
                return false;
            list[idx] = value;
            return true;
        }

        /// <summary>
        /// Mirrors GetValue but assigns at the last segment and returns whether an assignment
        /// happened. A last segment of [n] sets the indexer Item, and Name or Name[n] sets the
        /// property, passing n as the index argument. Name[id] with a non-numeric id replaces the
        /// matching element of an IList. Intermediate segments are walked as in GetValue, without
        /// the interface fallback. A missing property or a null intermediate value returns false.
        /// </summary>
        public static bool SetValue(this object source, IEnumerable<string> pathArray, object value)
        {
            if (source == null)
                return false;
            var length = pathArray.Count();
            if (length == 0)
                return false;
            var sourceType = source.GetType();
            var pathElem = pathArray.First();
            var arr = pathElem.Split(new[] { '[' });
            int arrIdx = -1;
            string id = null;
            if (arr.Count() > 1)
            {
                pathElem = arr[0];
                id = arr[1].Split(new[] { ']' }).First();
                if (!Int32.TryParse(id, out arrIdx))
                    arrIdx = -1;
            }
            if (arrIdx > -1 && string.IsNullOrEmpty(pathElem))
            {
                var itemProperty = sourceType.GetProperty("Item");
                if (length == 1)
                {

                    itemProperty.SetValue(source, value, new object[] { arrIdx });
                    return true;
                }
                var indexValue = itemProperty.GetValue(source, new object[] { arrIdx });
                return SetValue(indexValue, pathArray.Skip(1), value);
            }
            var property = sourceType.GetProperty(pathElem);
            if (property == null)
                return false;
            if (length == 1 && (arrIdx > -1 || string.IsNullOrEmpty(id)))
            {

                property.SetValue(source, value, arrIdx > -1 ? new object[] { arrIdx } : null);
                return true;
            }

            var propValue = property.GetValue(source, null);
            var enumerableValue = propValue as IEnumerable;
            if (enumerableValue == null)
                return propValue != null && SetValue(propValue, pathArray.Skip(1), value);
            if (!string.IsNullOrEmpty(id))
            {
                foreach (var it in enumerableValue)
                {
                    var item = it as IIdItem;
                    if (item == null)
                    {
                        var meta = it as IPluginMetadata;
                        if (meta == null)
                            break;
                        if (meta.Id != id)
                            continue;
                        if (length == 1)
                        {
                            // Replaces the item the id selected in the collection.
                            return ReplaceItem(enumerableValue, it, value);
                        }
                        return SetValue(it, pathArray.Skip(1), value);
                    }
                    if (item.Id != id)
                        continue;
                    if (length == 1)
                    {
                        return ReplaceItem(enumerableValue, it, value);
                    }
                    return SetValue(it, pathArray.Skip(1), value);
                }
            }
            // Without a numeric index the walk stops here, so unlike GetValue a path cannot
            // continue through a collection property by name alone. The positional walk below is
            // only reached by intermediate segments, and it steps into the selected element rather
            // than replacing it.
            if (arrIdx < 0)
                return false;
            foreach (var item in enumerableValue)
            {
                arrIdx--;
                if (arrIdx >= 0)
                    continue;
                return SetValue(item, pathArray.Skip(1), value);
            }
            return false;
        }

        /// <summary>
        /// Returns false for a null or empty path.
        /// </summary>
        public static bool SetValue(this object source, string path, object value)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            var pathArray = ConvertObjectPath(path);
            return SetValue(source, pathArray, value);
        }
    }
}
