using System;

namespace Welnovel.ModBus.Slave.UI.Helpers
{
    /// <summary>
    /// Asks a list whether the dragged item may be dragged or dropped (CanDo).
    /// </summary>
    public class DragDropListEventArgs : EventArgs
    {
        public object DragItem { get; set; }

        public bool CanDo { get; set; }
    }
}
