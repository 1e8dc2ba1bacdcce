/*
 * Exception the model throws for unknown direct-input or ionization codes.
 */
#region

using System;

#endregion

namespace Welnovel.A4MSD.Model.Classes
{
    public class MSDException : Exception
    {
        public MSDException(string message)
            : base(message)
        {
        }
    }
}
