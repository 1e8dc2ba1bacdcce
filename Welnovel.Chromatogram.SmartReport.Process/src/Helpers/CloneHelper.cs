/*
 * Deep-copies FastReport components by reflection, naming each copy with the source's name up to
 * any clone marker, then the marker and a caller-chosen suffix. The public Clone clears a shared
 * name-keyed cache and calls CloneProcess, which creates the instance, registers it, copies
 * writable properties through CopyProperties and appends copied collection items through
 * FillCollections. Both helpers call back into CloneProcess for nested components. Because the
 * cache is keyed by clone name, a component reached twice in one Clone call maps to one copy, and
 * a reference back to a component still being built returns that unfinished copy instead of
 * recursing again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FastReport;
using FastReport.Utils;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    public static class CloneHelper
    {
        public const string CloneMarker = "_CLONED_";

        private static readonly Dictionary<string, ComponentBase> Cache = new Dictionary<string, ComponentBase>();

        public static T Clone<T>(this T source, string prefix)
            where T : ComponentBase
        {
            // Clearing first means no clone from an earlier call is reused, so cloning one source
            // twice with the same suffix gives two separate objects.
            Cache.Clear();
            return CloneProcess(source, prefix);
        }

        private static T CloneProcess<T>(this T source, string prefix)
            where T : ComponentBase
        {
            if (source == null)
            {
                return null;
            }
            
            // Example: a source named Text1_CLONED_a cloned with suffix b becomes Text1_CLONED_b,
            // since any earlier marker and suffix are stripped before the new ones are appended.
            string cloneName = ToOriginalName(source.Name) + CloneMarker + prefix;
            ComponentBase clone;
            if (Cache.TryGetValue(cloneName, out clone))
            {
                return (T) clone;
            }

            T result = (T)Activator.CreateInstance(source.GetType());
            result.Name = cloneName;
            Cache[cloneName] = result;
            
            CopyProperties(source, result, prefix);
            // Reassigned because CopyProperties copies the writable Name property from the source,
            // which would otherwise overwrite the clone name.
            result.Name = cloneName;
            FillCollections(source, result, prefix);
            
            return result;
        }

        public static void CopyProperties(object source, object target, string prefix)
        {
            var targetType = target.GetType();
            var properties = source.GetType().GetProperties()
                .Where(p => p.CanWrite && !p.PropertyType.IsSubclassOf(typeof(FRCollectionBase)));

            foreach (var field in properties)
            {
                // Parent is skipped so the copy is not attached to the source's container.
                if (field.Name == "Parent")
                {
                    continue;
                }

                var property = targetType.GetProperty(field.Name);
                if (property == null)
                {
                    continue;
                }
                
                object sourceValue = field.GetValue(source, null);
                // Component-typed values are cloned recursively with the same suffix; every other
                // value, collections aside, is assigned to the target as read.
                object targetValue = (field.PropertyType.IsSubclassOf(typeof(ComponentBase)))
                    ? CloneProcess((ComponentBase) sourceValue, prefix)
                    : sourceValue;
                property.SetValue(target, targetValue, null);
            }
        }

        public static void FillCollections(object source, object target, string prefix)
        {
            var targetType = target.GetType();
            var properties = source.GetType().GetProperties()
                .Where(p => p.PropertyType.IsSubclassOf(typeof(CollectionBase)));

            foreach (var field in properties)
            {
                var property = targetType.GetProperty(field.Name);
                if (property == null)
                {
                    continue;
                }

                CollectionBase sourceValue = field.GetValue(source, null) as CollectionBase;
                CollectionBase targetValue = property.GetValue(target, null) as CollectionBase;
                // Items are appended to the collection the new object already holds; a property
                // that yields no collection on either side is skipped.
                if (sourceValue == null || targetValue == null)
                {
                    continue;
                }

                // All component items are appended first and the other items after them, so a
                // collection that interleaves the two comes out regrouped.
                var sourceComponents = sourceValue.OfType<ComponentBase>().ToArray();
                foreach (var sourceComponent in sourceComponents)
                {
                    ((IList)targetValue).Add(CloneProcess(sourceComponent, prefix));
                }

                var sourceOthers = sourceValue.OfType<object>().Where(i => !(i is ComponentBase)).ToArray();
                foreach (var sourceOther in sourceOthers)
                {
                    ((IList)targetValue).Add(Clone(sourceOther));
                }
            }
        }

        /// <summary>
        /// Non-component collection items get a fresh instance from the type's parameterless
        /// constructor and the same property copy; the empty suffix is what any component-typed
        /// properties on them are cloned with.
        /// </summary>
        private static object Clone(object source)
        {
            object target = Activator.CreateInstance(source.GetType());
            CopyProperties(source, target, "");
            return target;
        }

        public static string ToOriginalName(string name)
        {
            if (name == null)
            {
                return null;
            }
            // Everything from the first marker on is dropped; a name without the marker comes back
            // unchanged.
            int index = name.IndexOf(CloneMarker, StringComparison.InvariantCulture);
            return (index >= 0) ? name.Substring(0, index) : name;
        }
    }
}
