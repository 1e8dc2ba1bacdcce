/*
 * Shared plugin identifier, format tag and .anx file search pattern.
 */
namespace Welnovel.Converter.AnxPlugin
{
    internal static class AnxConsts
    {
        public const string Id = "Anx";
        public const string SpecificId = "XML";
        public const string Extension = "*.anx";
    }
}
