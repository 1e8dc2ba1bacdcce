using System;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Analytic.ModBus.ModBusParams.ComponentParam;
using Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam
{
    /// <summary>
    /// Serves the value of a provider (the natural-gas table or the special-calculation report,
    /// chosen by ProviderId and set up by its Settings) in slave registers as a float or a double.
    /// </summary>
    public class ModBusProviderParam : ModBusParam
    {
        /// <summary>
        /// One of each provider kind of this assembly, to choose from.
        /// </summary>
        public static IProvider[] AvailableProviders => Providers.Value;

        /// <summary>
        /// Built once, on first use: one instance of each concrete IProvider class in that
        /// assembly. Each class needs a parameterless constructor, otherwise Activator throws and
        /// Lazy caches the exception.
        /// </summary>
        private static readonly Lazy<IProvider[]> Providers = new Lazy<IProvider[]>(() => typeof(IProvider).Assembly.GetTypes()
            .Where(t => typeof(IProvider).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
            .Select(t => (IProvider)Activator.CreateInstance(t))
            .ToArray());

        private string _providerId;
        private IProvider _provider;
        private ComponentParamValueType _valueType;
        private object _value;

        public string ProviderId
        {
            get => _providerId;
            set
            {
                if (SetProperty(ref _providerId, value))
                {
                    // Catalog entries serve only as templates; each parameter gets its own
                    // provider from CreateProvider. An unknown id gives no provider.
                    Provider = Providers.Value.FirstOrDefault(p => p.Id == value)?.CreateProvider();
                }
            }
        }

        public string ProviderSettings
        {
            get => Provider?.Settings;
            set
            {
                // Settings given while no provider exists are dropped, so ProviderId has to be set
                // first.
                if (Provider != null)
                {
                    Provider.Settings = value;
                }
            }
        }

        [XmlIgnore]
        public IProvider Provider
        {
            get => _provider;
            private set
            {
                // Unsubscribe before replacing, so a dropped provider stops updating Value.
                // Setting null leaves the last Value in place.
                if (_provider != null)
                {
                    _provider.ValueChanged -= ProviderValueChanged;
                }
                SetProperty(ref _provider, value);
                if (_provider != null)
                {
                    _provider.ValueChanged += ProviderValueChanged;
                    // Takes the current value at once instead of waiting for the next change.
                    Value = _provider.Value;
                }
            }
        }

        public ComponentParamValueType ValueType
        {
            get => _valueType;
            // Length and the register encoding depend on the type, so those are announced as well.
            set => SetProperty(ref _valueType, value, nameof(ValueType), nameof(Value), nameof(Length));
        }

        [XmlIgnore]
        public object Value
        {
            get => _value;
            set => SetProperty(ref _value, value, nameof(Value));
        }

        private void ProviderValueChanged(IProvider provider, object value)
        {
            Value = value;
        }

        public override string Name => Provider?.Name ?? "Провайдер";

        /// <summary>
        /// Float types take 2 registers (32 bits) and double types take 4 (64 bits).
        /// </summary>
        public override ushort Length => (ushort)(ValueType == ComponentParamValueType.Float || ValueType == ComponentParamValueType.FloatInverse ? 2 : 4);

        public override string Description => Provider?.Settings;

        public override string ParamTypeStr => ValueType.ToString();

        /// <summary>
        /// Read-only for the master; a value that is missing or not a number goes out as NaN.
        /// </summary>
        public override byte Serialize(StreamWrapper wrapper)
        {
            double value;
            try
            {
                value = Value == null ? double.NaN : Convert.ToDouble(Value);
            }
            catch (Exception)
            {
                value = double.NaN;
            }

            var inverse = ValueType == ComponentParamValueType.FloatInverse || ValueType == ComponentParamValueType.DoubleInverse;
            if (Length == 2)
            {
                // The setters do nothing, so writes from the master are ignored.
                wrapper.AsSingle(() => (float)value, f => { }, inverse);
            }
            else
            {
                wrapper.AsDouble(() => value, d => { }, inverse);
            }

            return 0;
        }

        public override void Dispose()
        {
            // Going through the setter unsubscribes from the provider's ValueChanged.
            Provider = null;
        }
    }
}
