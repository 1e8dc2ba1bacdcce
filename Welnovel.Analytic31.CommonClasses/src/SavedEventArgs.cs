/*
 * Carries the file name that a save wrote, for the Saved event.
 */
using System;

namespace Welnovel.Analytic31.CommonClasses
{
    public class SavedEventArgs : EventArgs
    {
        public SavedEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
