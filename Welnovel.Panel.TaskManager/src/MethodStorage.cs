/*
 * Keeps a dictionary that maps method keys to their latest calibration sets. The dictionary is
 * stored as a serialized string under the "Iterations" entry of the instrument settings. Every
 * assignment through the indexer writes the whole dictionary back to the settings, and Load must
 * run first.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;

namespace Welnovel.Panel.TaskManager
{
    public class MethodStorage
    {
        private const string IterationsKey = "Iterations";
        private InstrumentSettings _settings;
        private SerializableDictionary<string, MethodsSet> _methods;

        internal void Load(InstrumentSettings settings)
        {
            _settings = settings;
            // Missing or undeserializable stored data gives an empty dictionary rather than null.
            _methods = Serializer.DeserializeFromString<SerializableDictionary<string, MethodsSet>>(_settings[IterationsKey]) ?? new SerializableDictionary<string, MethodsSet>();
        }

        private void Save()
        {
            _settings[IterationsKey] = Serializer.SerializeToStrig(_methods);
        }

        public MethodsSet this[string methodName]
        {
            get { return _methods[methodName]; }
            set
            {
                _methods[methodName] = value;
                Save();
            }
        }
    }
}
