/*
 * A collection element for components: it passes parentResult through unchanged in both
 * directions, creates an Analytic3Component for each entry, and when reading enumerates the items
 * of an Analytic3ComponentsSource built on parentResult.
 */
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class Analytic3Components : ComponentsBase
    {
        protected override object SelfToNative(object target, object parentResult)
        {
            return parentResult;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            return parentResult;
        }

        protected override ElementBase GetNewElement()
        {
            return new Analytic3Component();
        }

        public override System.Collections.Generic.IEnumerable<object> GetSources(object source, object parentResult)
        {
            return new Analytic3ComponentsSource(parentResult, this);
        }
    }
}
