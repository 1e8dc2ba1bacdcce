using System;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Periphery.Processor
{
    /// <summary>
    /// 周辺機器プラグインを管理する。
    /// </summary>
    public class PeripheryPluginManager : PluginManager<IPeripheryPlugin>
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        private PeripheryPluginManager()
        {
            // Plugins loaded through this manager are kept as one shared instance each rather than
            // created anew per use.
            IsSingleInstancePlugin = true;
        }

        /// <summary>
        /// インスタンス。
        /// </summary>
        public static PeripheryPluginManager Instance { get; private set; }

        /// <summary>
        /// 初期化。
        /// </summary>
        static PeripheryPluginManager()
        {
            // The static constructor runs once, before the first access to Instance, so every
            // caller shares this one manager.
            Instance = new PeripheryPluginManager();
        }

        /// <summary>
        /// プラグインフォルダ内でのサブフォルダ名を取得。
        /// </summary>
        protected override string SubFolder
        {
            // Periphery plugins are looked for only in this subfolder of the plugin folder.
            get { return "Periphery"; }
        }

        /// <summary>
        /// 読み込むファイルを判定する。すべてのファイルを対象とする。
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        protected override bool FileFilter(string fileName)
        {
            // Every file in the subfolder is accepted, so filtering by name or extension is left
            // to the loading itself.
            return true;
        }

        /// <summary>
        /// エラーが起きたときの処理を行う。
        /// </summary>
        /// <param name="e">エラーが起きたときの例外オブジェクト</param>
        /// <param name="message">エラーメッセージ</param>
        protected override void OnError(Exception e, string message)
        {
            // Load errors go to the event log with their exception.
            EventsLogger.Error(this, e, message);
        }

        /// <summary>
        /// デバッグ出力が必要なときの処理を行う。
        /// </summary>
        /// <param name="message">デバッグメッセージ</param>
        protected override void OnDebug(string message)
        {
            EventsLogger.Debug(this, message);
        }
    }

    /// <summary>
    /// <see cref="IPeripheryPluginProcessor{T}"/>オブジェクトを作成する。
    /// </summary>
    public static class PeripheryPluginProcessorFactory
    {
        #region メソッド

        /// <summary>
        /// プロセッサを作成。
        /// </summary>
        /// <typeparam name="T">キーの型</typeparam>
        /// <returns>プロセッサを返す</returns>
        public static IPeripheryPluginProcessor<T> Create<T>()
        {
            // Each call returns a new, empty processor; processors share no table.
            return new PeripheryProcessor<T>();
        }

        #endregion
    }
}
