/*
 * Looks up a brush in the current WPF application's resources by key.
 */
using System.Windows;

namespace Welnovel.Panel.Peripheral.Common.UI
{
    public static class IconResourceHelper
    {
        public static System.Windows.Media.Brush GetIcon(string id)
        {
            var app = Application.Current;
            if (app == null)
                return null;

            // An exception from the lookup and a resource that is not a Brush both give null, so
            // callers need only a null check.
            try
            {
                return app.TryFindResource(id) as System.Windows.Media.Brush;
            }
            catch
            {
                return null;
            }
        }
    }
}
