/*
 * Copies settings between an AsOldMode and any other object by reflection: for every public
 * writable property on the target's runtime type, the public readable source property with the
 * same name supplies the value, and the filled target is returned.
 */
using System.Linq;
using System.Reflection;

namespace Welnovel.Panel.Periphery.Common.Helpers
{
    public static class AutosamplerHelper
    {
        public static AsOldMode ToAsOldMode(this object source, AsOldMode target)
        {
            return Copy(source, target);
        }
        public static T FromAsOldMode<T>(this AsOldMode source, T target)
        {
            return Copy(source, target);
        }

        private static T Copy<T>(this object source, T target)
        {
            // Names are matched without checking types, so a same-named property of an
            // incompatible type makes SetValue throw; values are read through getters, so
            // AsOldMode's masked rinse values copy as 0.
            var targetProps = target.GetType().GetProperties().Where(p => p.CanWrite).ToArray();
            var sourceProps = source.GetType().GetProperties().Where(p => p.CanRead).ToArray();

            foreach (var prop in from targetProp in targetProps
                                 from sourceProp in sourceProps
                                 select new { sourceProp, targetProp } into prop
                                 where prop.sourceProp.Name == prop.targetProp.Name
                                 select prop)
                prop.targetProp.SetValue(target, prop.sourceProp.GetValue(source, null), null);
            return target;
        }
    }
}
