/*
 * String-to-string profile storage built on SerializableDictionary. Keys returns a new array of
 * the stored keys in list order.
 */
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;

namespace Welnovel.Panel.Common
{
    public class PanelStorage : SerializableDictionary<string, string>, IProfileStorage
    {
        public string[] Keys
        {
            get { return Items.Select(i => i.Key).ToArray(); }
        }
    }
}
