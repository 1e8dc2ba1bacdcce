/*
 * Wraps a ContentControl so its content is swapped through a single Navigate call. Navigate skips
 * reassigning the element already shown and performs the assignment inside
 * PanelThreadHelper.Invoke.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.UI.Helpers
{
    #region NavigationServiceDummy

    /// <summary>
    /// Используется для обхода утечки памяти, при непрямом создании controlов на основании их типов,
    /// при перезаписи Content.
    /// </summary>
    class NavigationServiceDummy
    {
        private readonly ContentControl _contentControl;

        public NavigationServiceDummy(ContentControl contentControl)
        {
            _contentControl = contentControl;
        }

        public void Navigate(FrameworkElement content)
        {
            // This comparison runs on the calling thread, before Invoke is reached.
            if (Equals(_contentControl.Content, content)) return;

            PanelThreadHelper.Invoke(() =>
            {
                try
                {
                    _contentControl.Content = content;
                }
                catch (System.Exception ex)
                {
                    // After a failed assignment the content is cleared and then set again, giving
                    // the control a second attempt from an empty state.
                    EventsLogger.Error(this, ex, "{b4065313-b5c7-4458-944b-b15c83a12b9f}");
                    _contentControl.Content = null;
                    _contentControl.Content = content;
                }
            });
        }

        public object Content
        {
            get { return _contentControl.Content; }
        }
    }
    #endregion
}
