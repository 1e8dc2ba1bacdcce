namespace Welnovel.Panel.SimplePM3
{
    /// <summary>
    /// 欄位資訊。
    /// </summary>
    struct Column
    {
        /// <summary>
        /// 起始裝置編號。
        /// </summary>
        public int StartChannel { get; set; }

        /// <summary>
        /// 每個載盤欄位包含的裝置數量。
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 欄位名稱。
        /// </summary>
        public string Name { get; set; }
    }
}
