/*
 * A named numeric variable shared among the processing items of one section. Id defaults to
 * "Value", and each property raises a change notification under its own name.
 */
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    public class ProcessingVariable : NotifyPropertyChanged
    {
        private string _id = "Value";
        private double _value;
        private string _description;

        #region Properties

        public string Id
        {
            get { return _id;}
            set { SetProperty(ref _id, value, "Id"); }
        }

        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value, "Value"); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description"); }
        }

        #endregion
    }
}
