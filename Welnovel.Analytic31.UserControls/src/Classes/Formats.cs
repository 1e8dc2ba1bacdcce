/*
 * Holds one DigitFormat per value of an enum, each created by DigitFormat.GetBaseColumnFormat and
 * tagged with its enum value, and exposes their settings as a storable value. Formats are looked
 * up by the text of their tag. StoreDefaultValues snapshots the current settings. CurrentValue
 * serializes every format as a Base64 list of SaveDigitFormat; on assignment it applies the saved
 * entries that match a tag and returns every other format to the snapshot. Until
 * StoreDefaultValues has run, restoring defaults changes nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class Formats : IEnumerable<DigitFormat>, IUniversalStorageElement
    {
        /// <summary>
        /// The only way to construct the class. enumType must be an enum type for Enum.GetValues to
        /// accept it.
        /// </summary>
        public static Formats FromEnum(System.Type enumType)
        {
            Formats result = new Formats();
            result.InitFromEnum(enumType);
            return result;
        }

        private readonly List<SaveDigitFormat> _defaultValues = new List<SaveDigitFormat>();
        private readonly List<DigitFormat> _allFormats = new List<DigitFormat>();

        private Formats()
        {
        }

        private void InitFromEnum(System.Type enumType)
        {
            Init(System.Enum.GetValues(enumType).Cast<object>());
        }

        private void Init(IEnumerable<object> formatsId)
        {
            foreach (object id in formatsId)
            {
                Create(id);
            }
        }

        /// <summary>
        /// Replaces any earlier snapshot with the formats' current settings.
        /// </summary>
        public void StoreDefaultValues()
        {
            _defaultValues.Clear();
            foreach (DigitFormat format in _allFormats)
            {
                _defaultValues.Add(SaveDigitFormat.FromDigitFormat(format));
            }
        }

        /// <summary>
        /// Null ids means every format. Ids with no snapshot or no matching format are skipped, and
        /// matching here is exact and case-sensitive.
        /// </summary>
        public void RestroeDefaultValues(List<string> ids)
        {
            List<string> list = ids ?? _allFormats.Select(a => a.Tag.ToString()).ToList();

            foreach (string resId in list)
            {
                var val = _defaultValues.FirstOrDefault(a => a.Id == resId);
                if (val != null)
                {
                    DigitFormat dest = _allFormats.FirstOrDefault(a => a.Tag.ToString() == resId);
                    if (dest != null)
                    {
                        val.SetToDigitFormat(dest);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the ToString of both sides. Throws when no format has that tag, because First
        /// is used.
        /// </summary>
        public DigitFormat this[object id]
        {
            get { return _allFormats.First(a => a.Tag.ToString() == id.ToString()); }
        }

        private void Create(object formatId)
        {
            DigitFormat result = DigitFormat.GetBaseColumnFormat();
            result.Tag = formatId;
            _allFormats.Add(result);
        }

        #region IUniversalStorageElement Members

        public string Key { get; set; }

        public object DefaultValue
        {
            get { return null; }
        }

        public object CurrentValue
        {
            get { return Serializer.SerializeToBase64String(_allFormats.Select(SaveDigitFormat.FromDigitFormat).ToList()); }
            set
            {
                var xml = value as string;
                // An empty or non-string value restores every format from the snapshot.
                if (string.IsNullOrEmpty(xml))
                {
                    RestroeDefaultValues(null);
                    return;
                }

                // Starts with every tag and removes each one found in the stored list; the rest
                // are reset to defaults. Example: with tags A, B and C and a stored list holding A
                // and c, A and C take the stored settings and B returns to its snapshot.
                var ids = _allFormats.Select(a => a.Tag.ToString()).ToList();

                foreach (
                    SaveDigitFormat saveDigitFormat in
                        Serializer.DeserializeFromBase64String<List<SaveDigitFormat>>(xml))
                {
                    // The Id comparison ignores case, unlike RestroeDefaultValues. Stored entries
                    // with no matching tag are skipped.
                    var destFormat =
                        _allFormats.FirstOrDefault(
                            a => string.Compare(a.Tag.ToString(), saveDigitFormat.Id, System.StringComparison.InvariantCultureIgnoreCase) == 0);
                    if (destFormat == null)
                        continue;

                    ids.Remove(destFormat.Tag.ToString());
                    saveDigitFormat.SetToDigitFormat(destFormat);
                }

                RestroeDefaultValues(ids);
            }
        }

        public System.Func<IUniversalStorageElement, object> ValueFunc { get; set; }

        public void Refresh()
        {
            // With no ValueFunc, the null DefaultValue takes the reset path in the setter.
            CurrentValue = ValueFunc == null ? DefaultValue : ValueFunc(this);
        }

        #endregion

        #region Implementation of IEnumerable

        public IEnumerator<DigitFormat> GetEnumerator()
        {
            return _allFormats.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
