/*
 * Maps keys of type T to periphery plugins in one dictionary and looks entries up in both
 * directions: by key, by a predicate over keys, or by plugin instance to find or re-key its entry.
 * Lookups by plugin scan every entry and compare by reference. GetPlugin ignores this dictionary
 * and asks the shared PeripheryPluginManager instead. Reset empties all mappings.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Periphery.Common;

namespace Welnovel.Panel.Periphery.Processor
{
    /// <summary>
    /// プラグインデータの処理プロセッサ。
    /// </summary>
    internal class PeripheryProcessor<T> : IPeripheryPluginProcessor<T>
    {
        #region メンバ変数

        private readonly Dictionary<T, IPeripheryPlugin> _plugins = new Dictionary<T, IPeripheryPlugin>();

        #endregion

        #region プロパティ

        /// <summary>
        /// キーのプラグインを取得。
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>プラグインを返す</returns>
        public IPeripheryPlugin this[T key]
        {
            get
            {
                IPeripheryPlugin plugin;

                // A missing key yields null instead of a KeyNotFoundException.
                if (!_plugins.TryGetValue(key, out plugin))
                    return null;

                return plugin;
            }
            // Adds or overwrites, so one plugin can sit under several keys; lookups by plugin then
            // return whichever entry is enumerated first.
            set { _plugins[key] = value; }
        }

        /// <summary>
        /// キーのプラグインを取得。
        /// </summary>
        IPeripheryPlugin IPeripheryPluginProcessor<T>.this[System.Predicate<T> predicate]
        {
            // With no matching key, the default pair's Value is null.
            get { return _plugins.FirstOrDefault(p => predicate.Invoke(p.Key)).Value; }
        }

        /// <summary>
        /// プラグインのキーを取得。
        /// </summary>
        /// <param name="key">プラグイン</param>
        /// <returns>キーを返す</returns>
        T IPeripheryPluginProcessor<T>.this[IPeripheryPlugin key]
        {
            // An unregistered plugin yields default(T), e.g. 0 for int, which looks the same as a
            // real key 0.
            get { return _plugins.FirstOrDefault(p => p.Value == key).Key; }
            set
            {
                var orgKey = _plugins.FirstOrDefault(p => p.Value == key).Key;

                // orgKey is default(T) when the plugin is absent, so without this check an
                // unrelated entry stored under default(T) would be removed.
                if (!_plugins.Any(p => p.Value == key))
                    return;

                _plugins.Remove(orgKey);
                // If the new key already holds another plugin, that plugin is replaced.
                _plugins[value] = key;
            }
        }

        /// <summary>
        /// プラグインを削除。
        /// </summary>
        /// <param name="key">キー</param>
        public void Remove(T key)
        {
            _plugins.Remove(key);
        }

        /// <summary>
        /// プラグインを削除。
        /// </summary>
        /// <param name="plugin">プラグイン</param>
        public void Remove(IPeripheryPlugin plugin)
        {
            var orgKey = _plugins.FirstOrDefault(p => p.Value == plugin).Key;

            // Same guard as in the re-keying setter, for the same default(T) reason.
            if (!_plugins.Any(p => p.Value == plugin))
                return;

            _plugins.Remove(orgKey);
        }

        /// <summary>
        /// プラグインを取得。
        /// </summary>
        public IEnumerable<IPeripheryPlugin> Plugins
        {
            // A live view of the dictionary; changing the processor while enumerating it throws.
            get { return _plugins.Values; }
        }

        /// <summary>
        /// アクティブプラグインを優先してプラグインを返す。
        /// </summary>
        /// <param name="id">プラグインID</param>
        /// <returns>プラグインのオブジェクト。取得できない場合は<see langword="null"/>を返す。</returns>
        IPeripheryPlugin IPeripheryPluginProcessor<T>.GetPlugin(string id)
        {
            // Active plugins that claim support for the id win over the manager's plain id lookup.
            var activePlugin = PeripheryPluginManager.Instance.Plugins.OfType<IActivePeripheryPlugin>()
                .FirstOrDefault(p => p.CheckSupport(id));

            return activePlugin ?? PeripheryPluginManager.Instance[id];
        }

        /// <summary>
        /// プラグインの登録件数を取得。
        /// </summary>
        public int PluginsCount
        {
            get { return _plugins.Count; }
        }

        #endregion

        #region メソッド

        public void Reset()
        {
            _plugins.Clear();
        }

        #endregion
    }
}
