/*
 * Identifier, format label and file mask shared across the Anz plugin.
 */
namespace Welnovel.Converter.AnzPlugin
{
    static class AnzConsts
    {
        public const string Id = "Anz";
        public const string SpecificId = "XML.GZIP";
        public const string Extension = "*.anz";
    }
}
