namespace Welnovel.Panel.UI.Mnemo
{
    /// <summary>
    /// Константы, используемые при построении разъемов прибора
    /// </summary>
    public static class ConnectorConsts
    {
        /// <summary>
        /// Shared by every connector; the radius is half of this, 7.5.
        /// </summary>
        public const double CONNECTOR_DIAMETER = 15d;
    }
}
