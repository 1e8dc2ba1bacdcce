/*
 * Converts a parameter that holds address strings into labeled IpParam rows and back. Each string
 * is parsed, its 32-bit value is kept as a long, and the row is named by its position; ToParam
 * turns every row back into a dotted string.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.SimplePM3.UI.Properties;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    public class IpParam : NotifyPropertyChanged
    {
        private string _name;
        private long _ip;
        private bool _isMask;

        public IpParam(string name, uint ip, bool isMask = false)
        {
            Name = name;
            Ip = ip;
            IsMask = isMask;
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, () => Name); }
        }

        public long Ip
        {
            get { return _ip; }
            set { SetProperty(ref _ip, value, () => Ip); }
        }

        public bool IsMask
        {
            get { return _isMask; }
            set { SetProperty(ref _isMask, value, () => IsMask); }
        }
    }

    public class IpParamsSet : ObservableCollection<IpParam>
    {
        /// <summary>
        /// Labels repeat in this order of four, so even positions are addresses and odd positions
        /// are masks.
        /// </summary>
        private readonly string[] _ipNames = { Resources.IpConfigControl_IP, Resources.IpConfigControl_Mask, 
                                                 Resources.IpConfigControl_USB, Resources.IpConfigControl_USB_Mask };

        public IpParamsSet(Param param)
        {
            if (param == null) return;
            // A single string is treated as a one-item list. Any other non-list value gives an
            // empty set, and non-string items are skipped.
            var list = param.Assigned is string ? new[] { (string)param.Assigned } : param.Assigned as IEnumerable;
            if (list == null) return;
            var i = 0;
            foreach (var item in list.OfType<string>())
            {
                IPAddress ip;
                // An unparsable entry becomes IPAddress.None instead of being dropped, so
                // positions and labels stay aligned.
                if (!IPAddress.TryParse(item, out ip)) ip = IPAddress.None;
                // For example, five entries get the labels at positions 0, 1, 2, 3, 0, with IsMask
                // false, true, false, true, false.
                if (i >= _ipNames.Length) i = 0;
                Add(new IpParam(_ipNames[i], (UInt32)ip.Address, i % 2 == 1));
                i++;
            }
        }

        public void ToParam(Param param)
        {
            // The result is always a string array, even when the parameter was read from a single
            // string.
            param.Assigned = Items.Select(p => new IPAddress(p.Ip).ToString()).ToArray();
        }
    }
}
