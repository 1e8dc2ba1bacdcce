/*
 * Base for table, row and column nodes. Each node carries a path whose segments are joined with
 * PathSeparator, for example "T; R; C".
 */
namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.NaturalGas
{
    public abstract class GasItem
    {
        /// <summary>
        /// GasWrapper splits lookup paths on this same string, so changing it changes how every
        /// stored path is read back.
        /// </summary>
        public const string PathSeparator = "; ";

        protected GasItem(string path)
        {
            Path = path;
        }

        public abstract string Name { get; }

        public string Path { get; private set; }

    }
}
