using System;

namespace Welnovel.ModBus.Slave.UI.Helpers
{
    /// <summary>
    /// Shows short messages of the ModBus editors where the last SlaveControl presents them.
    /// </summary>
    public static class ModBusMessageHelper
    {
        public static Action<string> MessagePresenter { get; set; }

        public static void ShowMessage(string message)
        {
            MessagePresenter?.Invoke(message);
        }
    }
}
