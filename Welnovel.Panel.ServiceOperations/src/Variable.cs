/*
 * A named number that formula steps read and GetParamValueEvent writes; each setter raises a
 * property change notification.
 */
using System;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.ServiceOperations
{
    [Serializable]
    public class Variable : NotifyPropertyChanged
    {
        /// <summary>
        /// New variables are all named Value until renamed, and lookups take the first match by Id.
        /// </summary>
        private string _id = "Value";
        private double _value;
        private string _description;

        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
    }
}
