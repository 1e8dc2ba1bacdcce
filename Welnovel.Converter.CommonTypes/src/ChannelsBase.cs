/*
 * Collection element that serializes under the tag "channels".
 */
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.CommonTypes
{
    public abstract class ChannelsBase : CollectionElementBase
    {
        protected override string ClassName
        {
            get { return "channels"; }
        }
    }
}
