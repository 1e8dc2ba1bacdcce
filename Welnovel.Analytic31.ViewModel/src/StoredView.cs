/*
 * Plain settable record of a view: its type, the selected extension id, and whether it is an
 * extension view.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;

namespace Welnovel.Analytic31.ViewModel
{
    public class StoredView
    {
        public ViewType ViewType { get; set; }
        public string SelectedExtensionId { get; set; }
        public bool IsExtensionView { get; set; }
    }
}
