/*
 * Provides DeveloperPage as a singleton created on first access of Instance. The public
 * constructor still allows separate instances.
 */
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    /// <summary>
    /// Interaction logic for DeveloperPage.xaml
    /// </summary>
    public partial class DeveloperPage
    {
        private static DeveloperPage _instance;

        public DeveloperPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The first read builds and caches the page; later reads reuse it.
        /// </summary>
        public static DeveloperPage Instance { get { return _instance ?? (_instance = new DeveloperPage()); } }
    }
}
