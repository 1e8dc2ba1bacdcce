namespace Welnovel.Panel.UI.Helpers
{
    /// <summary>
    /// Colours (ARGB) of the popup messages, as MessageHelper.PopupMessage takes them.
    /// </summary>
    public static class AlertLogLevel
    {
        public const uint Red = 0xFFFF0000;
        public const uint Green = 0xFF00FF00;
    }
}
