/*
 * Typed view over the import's process settings. Each property reads or writes one string-keyed
 * entry through the BaseSettings Get and Set helpers, with a default when unset. ImportFromExcel
 * builds a fresh instance from the plugin data and extras in both Run and Init.
 */
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;

namespace ImportFromExcel
{

public class ImportFromExcelSettings : BaseSettings
{

    public ImportFromExcelSettings(string id, PluginData data, Extras settings)
        : base(id, data, settings)
    {
    }
        /// <summary>
        /// Full path of the workbook; Run checks that it exists before opening it.
        /// </summary>
        public string InputFile
        {
            get
            {
                return Get<string>("InputFile", string.Empty);
            }
            set
            {
                Set<string>("InputFile", value, VariableLevel.Conserved);
            }
        }

        public string Sheet
        {
            get
            {
                return Get<string>("Sheet", string.Empty);
            }
            set
            {
                Set<string>("Sheet", value, VariableLevel.Conserved);
            }
        }

        /// <summary>
        /// Base64-serialized collection of Param entries, decoded by LoadFromString.
        /// </summary>
        public string Params
        {
            get
            {
                return Get<string>("Params", string.Empty);
            }
            set
            {
                Set<string>("Params", value, VariableLevel.Conserved);
            }
        }

        /// <summary>
        /// One-based worksheet row where import starts; Run replaces values outside 1 to the last
        /// used row with 1.
        /// </summary>
        public int FirstRow
        {
            get
            {
                return Get<int>("FirstRow", 1);
            }
            set
            {
                Set<int>("FirstRow", value, VariableLevel.Conserved);
            }
        }

        /// <summary>
        /// Looked up in the package chromatogram's Channels; no match ends Run with an error.
        /// </summary>
        public string ChannelName
        {
            get
            {
                return Get<string>("ChannelName", string.Empty);
            }
            set
            {
                Set<string>("ChannelName", value, VariableLevel.Conserved);
            }
        }

    }
}
