/*
 * Root of a wrapper tree built over a chromatogram model. Its path id and its visual name are both
 * its raw Name, so every descendant path starts with that name. The indexer walks the child
 * dictionaries with cumulative dotted paths to reach a leaf property. IsCalcExecuted reads a flag
 * from the chromatogram's extras.
 */
using System;
using System.Linq;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers
{
    public class ChromatogramWrapper : ClassWrapper
    {
        private readonly Welnovel.Chromatogram.Model.Chromatogram _chromatogram;

        public ChromatogramWrapper(WrapperBase parent, string name, Welnovel.Chromatogram.Model.Chromatogram chromatogram)
            : base(parent,name, chromatogram)
        {
            _chromatogram = chromatogram;
        }

        internal Welnovel.Chromatogram.Model.Chromatogram Chromatogram{get { return _chromatogram; }}

        protected override string GetPathId()
        {
            return Name;
        }
        protected override string GetVisualName()
        {
            return Name;
        }

        /// <summary>
        /// Splits on "." and rebuilds the path one segment at a time. Each cumulative path, such as
        /// "Chrom.Sample" and then "Chrom.Sample.Volume", is looked up in the current node's
        /// dictionary. The first segment is not compared with Name; a wrong root only makes the
        /// first lookup fail. The walk stops at the first PropertyWrapper, even if segments remain.
        /// </summary>
        public PropertyWrapper this[string path]
        {
            get
            {
                if (string.IsNullOrEmpty(path)) return null;
                var splits = path.Split(new[]{'.'}, StringSplitOptions.None);
                // A single segment can only name the root itself, which is never a property.
                if (splits.Length < 2) return null;
                WrapperBase current = this;
                var currentPath = splits[0];
                foreach (var item in splits.Skip(1))
                {
                    currentPath += "." + item;
                    WrapperBase next = null;
                    var wrapper = current as ClassWrapper;
                    if (wrapper != null)
                    {
                        if (!wrapper.Properties.TryGetValue(currentPath, out next)) return null;
                        current = next;
                    }
                    else
                    {
                        var enumerableWrapper = current as EnumerableWrapper;
                        if (enumerableWrapper != null)
                        {
                            if (!enumerableWrapper.Properties.TryGetValue(currentPath, out next))
                                return null;
                            current = next;
                        }
                    }
                    var propertyWrapper = current as PropertyWrapper;
                    if (propertyWrapper != null) return propertyWrapper;
                }
                return null;
            }
        }

        public bool IsCalcExecuted
        {
            get
            {
                // A null chromatogram gives false. Otherwise the result is true only when the
                // extra exists and its Value equals a boxed true.
                var extra = _chromatogram == null ? null : _chromatogram.Extras["IsCalcExecuted"];
                return extra != null && Equals(extra.Value, true);
            }
        }
    }

}
