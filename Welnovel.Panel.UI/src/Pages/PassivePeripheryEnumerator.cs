/*
 * Exposes each passive periphery plugin as a pair of Id and Name through a shared singleton. Each
 * enumeration queries PeripheryPluginManager again, so the pairs reflect whatever plugins it holds
 * at that moment.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Processor;

namespace Welnovel.Panel.UI.Pages
{
    public class PassivePeripheryEnumerator : IEnumerable<KeyValuePair<string, string>>
    {
        private static PassivePeripheryEnumerator _instance;

        public static PassivePeripheryEnumerator Instance
        {
            get { return _instance ?? (_instance = new PassivePeripheryEnumerator()); }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            // The iterator runs lazily. Plugins not implementing IPassivePeripheryPlugin are
            // skipped, and the pair key is the plugin Id while the value is its Name.
            foreach (var plugin in PeripheryPluginManager.Instance.Plugins.OfType<IPassivePeripheryPlugin>())
                yield return new KeyValuePair<string, string>(plugin.Id, plugin.Name);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
