/*
 * Extends IExtEdit with a write-only Action property assigned by the host.
 */
using System;

namespace Welnovel.Panel.UI.ExtControls.Common
{
        public interface ICloseableExtEdit : IExtEdit
        {
            Action CloseAction { set; }
        }
}
