/*
 * Handler signature for a project-opened notification with its event arguments.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public delegate void OpenedDelegate(object sender, ProjectOpenedEventArgs args);
}
