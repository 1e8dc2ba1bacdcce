using System.Windows.Controls;

namespace Browser.Helpers
{
    /// <summary>
    /// Страница библиотеки SIM (кнопка "Library" стартовой страницы). Её разметка в исходниках
    /// отсутствует: страница открывается пустой.
    /// </summary>
    public class PageSimLibrary : Page
    {
        public PageSimLibrary()
        {
            Title = Properties.Resources.SimLibraryComponents;
        }
    }
}
