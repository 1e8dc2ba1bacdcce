namespace Welnovel.Msd.Communication.Web
{

    /// <summary>
    /// Информационная ячейка таблицы.
    /// </summary>
    public struct TableCell
    {
        /// <summary>
        /// Выводимое значение.
        /// </summary>
        public string Value;

        /// <summary>
        /// Информация о значении.
        /// </summary>
        public string Info;

        /// <summary>
        /// Цвет.
        /// <para>0x00FF0000 или <see langword="null"/> --- NoValue.</para>
        /// <para>0x0000FF00 или <see langword="true"/> --- Positive.</para>
        /// <para>0x000000FF или <see langword="false"/> --- Negative.</para>
        /// </summary>
        public uint Color;
    }
}
