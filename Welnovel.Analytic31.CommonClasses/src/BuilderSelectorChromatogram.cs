/*
 * Holds one replaceable constructor delegate that CreateSelectorChromatogram invokes on every
 * call, so SetSelectorChromatogramConstructor must run first; an unset delegate is null and
 * invoking it throws.
 */
using System;

namespace Welnovel.Analytic31.CommonClasses
{
    public static class BuilderSelectorChromatogram
    {
        private static Func<ISelectorChromatogram> _constructor;

        public static void SetSelectorChromatogramConstructor(Func<ISelectorChromatogram> constructor)
        {
            _constructor = constructor;
        }

        public static ISelectorChromatogram CreateSelectorChromatogram()
        {
            return _constructor();
        }
    }
}
