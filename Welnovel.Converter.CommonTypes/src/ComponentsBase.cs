/*
 * Collection element that serializes under the tag "components".
 */
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.CommonTypes
{
    public abstract class ComponentsBase : CollectionElementBase
    {
        protected override string ClassName
        {
            get { return "components"; }
        }
    }
}
