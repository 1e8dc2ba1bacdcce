/*
 * Lists the carrier gases a user can choose, each tagged with a resource key so its displayed name
 * comes from localized resources.
 */
using GasCalculator2.Helpers;
using GasCalculator2.Properties;

namespace GasCalculator2.Model
{
    /// <summary>
    /// Содержит выбор возможных газов-носителей
    /// </summary>
    public enum CarrierGasEnum
    {
        [LocalizedDescription("Nitrogen_Enum", typeof(Resources))] Nitrogen,
        [LocalizedDescription("Helium_Enum", typeof(Resources))] Helium,
        [LocalizedDescription("Hydrogen_Enum", typeof(Resources))] Hydrogen,
        [LocalizedDescription("Argon_Enum", typeof(Resources))] Argon
    }
}
