namespace Welnovel.Panel.UI.Mnemo
{
    /// <summary>
    /// Ориентация разъема
    /// </summary>
    public enum ConnectorOrientation
    {
        /// <summary>
        /// Левый
        /// </summary>
        Left = 0,
        /// <summary>
        /// Верхний
        /// </summary>
        Top = 1,
        /// <summary>
        /// Правый
        /// </summary>
        Right = 2,
        /// <summary>
        /// Нижний
        /// </summary>
        Bottom = 3
    }
}
