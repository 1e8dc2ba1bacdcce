/*
 * Names the three modes a dialog can be set to.
 */
namespace Welnovel.Converter.Common.CommonControls
{
    public enum DialogMode
    {
        DmConverter,
        DmOpenManager,
        DmSaveManager
    }
}
