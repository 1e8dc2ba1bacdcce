/*
 * Pairs a menu item key with a caption; CreateMenuItem in PluginPassportFields matches levels on
 * Key and copies Caption.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public class MenuItemCaption
    {
        public string Key { get; set; }
        public string Caption { get; set; }

        public MenuItemCaption(string key, string caption)
        {
            Key = key;
            Caption = caption;
        }
    }
}
