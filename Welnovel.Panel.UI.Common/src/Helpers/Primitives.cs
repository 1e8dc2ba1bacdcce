/*
 * Declares the desktop or mobile application mode and the handler delegate type for drag-and-drop
 * list events.
 */
using System.Windows;

// ReSharper disable once RedundantUsingDirective
using System.Windows.Markup.Primitives;
using Welnovel.Panel.UI.Common.Controls;

namespace Welnovel.Panel.UI.Common.Helpers
{
    public enum ApplicationMode { Desktop, Mobile }

    public delegate void DragDropListEventHandler(object sender, DragDropListEventArgs e);
}
