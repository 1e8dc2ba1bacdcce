namespace Welnovel.Analytic31.CommonClasses.PDA
{
    /// <summary>
    /// Layout of stored PDA data; readers must reverse Old data and handle the last scan of Bug
    /// data.
    /// </summary>
    internal enum PDADataType
    {
        None,
        /// <summary>
        /// Старые данные, которые хранятся в обратном порядке
        /// </summary>
        Old,
        /// <summary>
        /// данные, которые хранятся не в обратном порядке, но с ошибкой на последнем сканировании
        /// </summary>
        Bug,
        /// <summary>
        /// оки данные
        /// </summary>
        Normal
    }
}
