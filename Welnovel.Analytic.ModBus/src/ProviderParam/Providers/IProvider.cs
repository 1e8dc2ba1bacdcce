using System;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers
{
    /// <summary>
    /// A value source that publishes changes through ValueChanged; CreateProvider gives a new
    /// instance of the same kind.
    /// </summary>
    public interface IProvider
    {
        /// <summary>
        /// 提供者的编码
        /// </summary>
        string Id { get; }
        string Name { get; }

        /// <summary>
        /// 提供者配置
        /// </summary>
        string Settings { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        object Value { get; }

        /// <summary>
        /// 当值发生变更时触发
        /// </summary>
        event Action<IProvider,object> ValueChanged;

        /// <summary>
        /// 当属性变化时触发
        /// </summary>
        event Action<string> SettingsChanged;

        /// <summary>
        /// 探测进样
        /// </summary>
        event Action<IProvider> CheckValueType;

        /// <summary>
        /// Returns a new provider of the same kind, so each parameter can hold its own settings and
        /// value.
        /// </summary>
        IProvider CreateProvider();
    }
}
