using System.Collections.ObjectModel;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M
{
    /// <summary>
    /// A sample-preparation method: its identifier and its ordered stages.
    /// </summary>
    public interface ISamplePreparationBase
    {
        /// <summary>
        /// Идентификатор метода подготовки пробы
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Стадии метода подготовки пробы
        /// </summary>
        ObservableCollection<Stage> Stages { get; }
    }
}
