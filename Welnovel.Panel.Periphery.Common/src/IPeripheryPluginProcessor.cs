/*
 * Two-way registry between keys of type T and plug-ins. It looks up a plug-in by key, by a
 * predicate over keys or by id, and looks up a key by plug-in.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Panel.Periphery.Common
{
    public interface IPeripheryPluginProcessor<T>
    {
        IPeripheryPlugin this[T key] { get; set; }
        IPeripheryPlugin this[Predicate<T> predicate] { get; }
        T this[IPeripheryPlugin key] {get; set;}
        void Remove(T key);
        void Remove(IPeripheryPlugin plugin);
        IEnumerable<IPeripheryPlugin> Plugins { get; }

        IPeripheryPlugin GetPlugin(string id);
        int PluginsCount { get; }
        void Reset();
    }
}
