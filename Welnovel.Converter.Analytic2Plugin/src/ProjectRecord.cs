/*
 * Holds one registry project record's values, with Id taken from its subkey name.
 */
namespace Welnovel.Converter.Analytic2Plugin
{
    public class ProjectRecord
    {
        public string Name { get; set; }
        public string Comment { get; set; }
        public string Path { get; set; }
        public string Version { get; set; }
        public string Id { get; set; }
    }
}
