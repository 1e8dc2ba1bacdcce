/*
 * Holds a setting's key, display name and original default value, so that BaseProcess can replay
 * registered settings and restore enum values.
 */
namespace Welnovel.Analytic3.SourceProcess
{
    internal class ReinitInfo
    {
        public ReinitInfo(string key, string name, object value)
        {
            Key = key;
            Name = name;
            Value = value;
        }

        public string Key { get; private set; }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
