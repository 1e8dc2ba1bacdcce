/*
 * Persists, per method path, the current and previous calibration chromatogram as a serialized
 * dictionary under the "Iterations" key of the instrument settings.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;


namespace Welnovel.Panel.Profile
{
    public class MethodStorage
    {
        private InstrumentSettings _settings;
        private const string IterationsKey = "Iterations";
        /// <summary>
        /// Null until Load runs, so the indexer needs Load first.
        /// </summary>
        private SerializableDictionary<string, MethodsSet> _methods;
 
        public MethodStorage()
        {
            
        }

        internal void Load(InstrumentSettings settings)
        {
            _settings = settings;
            // When the settings yield no dictionary, storage starts from an empty one.
            _methods = Serializer.DeserializeFromString<SerializableDictionary<string, MethodsSet>>(_settings[IterationsKey]) ?? new SerializableDictionary<string, MethodsSet>();
        }

        private void Save()
        {
            _settings[IterationsKey] = Serializer.SerializeToStrig(_methods);
        }
        public MethodsSet this[string methodName]
        {
            get
            {
                return _methods[methodName];
            }
            set
            {
                // Every assignment writes the whole dictionary back to the settings.
                _methods[methodName] = value;
                Save();
            }
        }
    }
}
