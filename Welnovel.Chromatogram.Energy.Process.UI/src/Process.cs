/*
 * Builds the plugin's editing control. It reads a database path from the registry, opens the
 * shared connection and loads the station and factor lookup lists. It then hands these lists, the
 * connection and the host settings to a ProcessUI, whose place, transformer and sampling-place
 * lists start empty. If the path is not an existing file, or reading the registry or opening the
 * database throws, a TextBlock with the message is returned instead, so the host still gets
 * something to show.
 */
using System;
using System.IO;
using Welnovel.Chromatogram.Energy.Process.Properties;
using Welnovel.Chromatogram.Model;
using static Welnovel.Chromatogram.Energy.Process.Helpers.Registr;
using Welnovel.Chromatogram.Energy.Process.Helpers;

namespace Welnovel.Chromatogram.Energy.Process.UI
{
    [PluginExport("Rennodex.Chromatogram.Energy.Process")]
    public class Process : IEditPlugin, IPluginMetadata
    {
        /// <summary>
        /// Public, and the same instance is given to ProcessUI, which keeps querying through it
        /// after this method returns.
        /// </summary>
        public GetDataBase Connection = new GetDataBase();
        string IPluginMetadata.Id { get; } = "Rennodex.Chromatogram.Energy.Process";
        object IEditPlugin.GetUserControl(PluginData data, Extras settings)
        {
            try
            {
                var database = GetRegistrValue(@"\Welnovel\Energetic3", "DataBase");
                // The existence check runs before Open, so a missing file gives the localized
                // message rather than an exception text.
                if (!File.Exists(database))
                {
                    return new System.Windows.Controls.TextBlock() { Text = Resources.EnergyProcess_DatabaseNotFound };
                }
                Connection.Open(database);
            }
            catch (Exception ex)
            {
                // The full exception, not only its message, is shown after a line break.
                return new System.Windows.Controls.TextBlock() { Text = "Connection failed.\r\n" + ex };
            }
            // These queries sit outside the try block, so any exception they raise is not turned
            // into a TextBlock here and reaches the caller.
            var stationList = Connection.GetStringCollection("SELECT DISTINCT * FROM TransformerStation;", "TransformerStation");
            var increaseList = Connection.GetStringCollection("SELECT * FROM FactorIncrease;", "FactorIncrease");
            var decreaseList = Connection.GetStringCollection("SELECT * FROM FactorDecrease;", "FactorDecrease");

            // The three empty lists are filled later by ProcessUI's selection handlers as the user
            // picks a station, place and transformer.
            return new ProcessUI()
            {
                Settings = new EnergySettings(settings),
                StationList = new System.Collections.ObjectModel.ObservableCollection<string>(stationList),
                PlaceList = new System.Collections.ObjectModel.ObservableCollection<string>(),
                TransformerList = new System.Collections.ObjectModel.ObservableCollection<string>(),
                Connection = Connection,
                FactorIncreaseList = new System.Collections.ObjectModel.ObservableCollection<string>(increaseList),
                FactorDecreaseList = new System.Collections.ObjectModel.ObservableCollection<string>(decreaseList),
                SamplingPlaceList = new System.Collections.ObjectModel.ObservableCollection<string>()
        };
        }
    }
}
