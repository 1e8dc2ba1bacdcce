/*
 * Supplies four shared dialog commands (OK, Cancel, Yes, No), each with matching Id and Name. They
 * let callers compare a result against a known instance. NameParams is left unset on all of them.
 */
namespace Welnovel.Panel.Common.Services
{
    public class InteractivityCommand
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string NameParams { get; set; }

        private static InteractivityCommand _ok;
        public static InteractivityCommand Ok
        {
            // Created on first access and then reused. The instances are mutable, so changing Name
            // on one changes it for every caller.
            get { return _ok ?? (_ok = new InteractivityCommand { Id = "OK", Name = "OK" }); }
        }

        private static InteractivityCommand _cancel;
        public static InteractivityCommand Cancel
        {
            get { return _cancel ?? (_cancel = new InteractivityCommand { Id = "Cancel", Name = "Cancel" }); }
        }

        private static InteractivityCommand _yes;
        public static InteractivityCommand Yes
        {
            get { return _yes ?? (_yes = new InteractivityCommand { Id = "Yes", Name = "Yes" }); }
        }

        private static InteractivityCommand _no;
        public static InteractivityCommand No
        {
            get { return _no ?? (_no = new InteractivityCommand { Id = "No", Name = "No" }); }
        }
    }
}
