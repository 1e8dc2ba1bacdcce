/*
 * Nested enums of the view class: one picks which storage-related setting is meant, the other
 * tells a load apart from a save.
 */
namespace Welnovel.Analytic31.ViewModel
{
    public partial class Analytic31View : 
        Welnovel.Analytic31.DataProcess.BaseAsyncCalculation, 
        System.Windows.IWeakEventListener, 
        Welnovel.Analytic31.CommonClasses.UI.IAnalytic31ViewGui, 
        Welnovel.Analytic31.CommonClasses.IAnalytic31View,
        Welnovel.Analytic31.CommonClasses.IView,
        Welnovel.Analytic31.CommonClasses.UI.IProjectViewer,
        Welnovel.Analytic31.CommonClasses.IAnalytic31SpecialView,
        System.IDisposable
    
{
        /// <summary>
        /// Members take implicit values zero, one and two, in declared order.
        /// </summary>
        internal enum StorageParamType
        {
            Storage,
            Extension,
            ExtensionDesc
        }

        internal enum BackInfoType
        {
            Load,
            Save
        }
    }
}
