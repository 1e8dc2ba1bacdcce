using System.Windows;

namespace Welnovel.ModBus.Slave.UI.Helpers
{
    public static class CustomClipboard
    {
        /// <summary>
        /// Puts the text on the clipboard and leaves it there after the program exits.
        /// </summary>
        public static void SetText(string text)
        {
            Clipboard.SetDataObject(text, true);
        }
    }
}
