/*
 * Plain record of a name, a value and two flags; unlike LicenseInfo it raises no change
 * notifications.
 */
using System.Windows;

namespace Browser
{
    public class Info
    {
        public string Name
        {
            get;
            set;
        }
        public string Value
        {
            get;
            set;
        }
        public bool IsHeader
        {
            get;
            set;
        }
        public bool IsButton
        {
            get;
            set;
        }
    }
}
