/*
 * Exposes GotoBrowserCommand, which starts the program whose path is read from the registry and
 * passes it the command parameter as a slash switch, logging any failure instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Welnovel.Account;

namespace Validation.Helpers
{
    public class BrowserView
    {
        public ICommand GotoBrowserCommand { get; set; }

        public BrowserView() {
            GotoBrowserCommand = new SelectionCommand(GotoBrowser);
        }

        public void GotoBrowser(object value) {
            try {
            // A value of "Help" gives the argument "/Help"; a null value throws here and is only
            // logged.
            string mode = value.ToString();
            Process process = new Process
            {
                StartInfo = {
                    FileName = Registr.GetRegistrSoftValue(@"Welnovel\Browser", "AppProgram"),
                    Arguments = "/" + mode
                }
            };
            process.Start();
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }
        }
    }
}
