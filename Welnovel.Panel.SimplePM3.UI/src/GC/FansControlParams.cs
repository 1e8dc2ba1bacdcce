/*
 * Converts a parameter whose Assigned value is a sequence of numbers into an observable list of
 * named FanParam rows, and back again. FromParam replaces the list contents, naming each row from
 * a numbered resource format and casting each number to FanUser. ToParam writes the FanUser values
 * back as a List<int>.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.SimplePM3.UI.Properties;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    using System.Collections;

    public class FanParam: NotifyPropertyChanged
    {
        private string _name;

        private FanUser _fanUser;

        public string Name
        {
            get { return _name; }
            set
            {
                this.SetProperty(ref this._name, value);
            }
        }

        public FanUser FanUser
        {
            get { return _fanUser; }
            set
            {
                this.SetProperty(ref this._fanUser, value);
            }
        }
    }

    public class FanParams : ObservableCollection<FanParam>
    {
        /// <summary>
        /// Used as a composite format string whose argument is the 1-based row number.
        /// </summary>
        private static readonly string ParamName = Resources.FansControl_Fan;

        public FanParams(Param param)
        {
            this.FromParam(param);
        }

        public void FromParam(Param param)
        {
            this.Clear();
            // A null or non-enumerable Assigned value leaves the list empty.
            if (!(param.Assigned is IEnumerable paramsValues))
            {
                return;
            }
            int i = 1;
            // Each item goes through Convert.ToInt32, so boxed ints, doubles or numeric strings
            // all convert, and an item that cannot convert throws. For example, [2, 0] gives rows
            // 1 and 2 with FanUser values 2 and 0.
            foreach (var value in paramsValues.OfType<object>().Select(item => (FanUser)Convert.ToInt32(item)))
            {
                this.Add(new FanParam() {Name = string.Format(ParamName, i++), FanUser = value});
            }
        }

        public void ToParam(Param param)
        {
            param.Assigned = this.Items.Select(i => (int)i.FanUser).ToList();
        }
    }
}
