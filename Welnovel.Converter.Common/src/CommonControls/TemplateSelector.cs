/*
 * Picks the data template for each explorer tree item by checking its runtime presenter type and
 * returning one of the five templates set from markup.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Converter.CommonTypes.Visual;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Создание разных шаблонов для проводника
    /// </summary>
    public class TemplateSelector : DataTemplateSelector
    {
        public DataTemplate FolderTemplate { get; set; }
        public DataTemplate FileTemplate { get; set; }
        public DataTemplate DriveTemplate { get; set; }
        public DataTemplate NetworkFolderTemplate { get; set; }
        public DataTemplate ProjectTemplate { get; set; }
        
        /// <summary>
        /// The first matching check wins. Both network presenter kinds share NetworkFolderTemplate,
        /// and DrivesPresenter shares ProjectTemplate. Anything that matches no check, null
        /// included, falls through to DriveTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is FilePresenter)
                return FileTemplate;
            if (item is FoldersPresenter)
                return FolderTemplate;
            if (item is NetworkGroupsPresenter)
                return NetworkFolderTemplate;
            if (item is NetworkFoldersPresenter)
                return NetworkFolderTemplate;
            if (item is ProjectPresenter)
                return ProjectTemplate;
            if (item is DrivesPresenter)
                return ProjectTemplate;
            return DriveTemplate;
        }
    }
}
