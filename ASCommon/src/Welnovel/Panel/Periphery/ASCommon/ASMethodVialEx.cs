/*
 * Extends ASMethodVial so one method covers a list of vial numbers, each analysed CountRepeat
 * times, with CurrentPosition tracking the analysis in progress. While CurrentPosition is 0 or
 * more, CanEdit rejects changes to the vial list, the repeat count, VialNumber and VialNumberText.
 * The list also has a compact text form: BuildNumberText renders it with runs such as "1-3; 7",
 * and ParseVialNumbers turns such text back into a list, then re-renders it. Save and Load add the
 * extra fields after the base data in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Text;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public class ASMethodVialEx : ASMethodVial
    {
        public const string VialNumbersStr = "VialNumbers";
        public const string CountRepeatStr = "CountRepeat";
        public const string VialNumberTextStr = "VialNumberText";
        private List<int> _vialNumbers;
        private string _vialNumberText;

        public ASMethodVialEx()
        {
            IsEnabled = true;
            VialNumbers = new List<int> { 1 };
            BuildNumberText();
        }

        #region Properties overriding

        [Browsable(false)]
        public override int VialNumber
        {
            // The analysis index is divided by CountRepeat: vials [3, 7] with CountRepeat 2 give 3
            // at positions 0 and 1 and 7 at 2 and 3. Any exception yields 0; at position -1
            // division truncates toward zero, so CountRepeat 1 gives 0 but CountRepeat 2 gives the
            // first vial.
            get
            {
                try
                {
                    return VialNumbers[CurrentPosition/CountRepeat];
                }
                catch (Exception)
                {
                    
                }
                return 0;
            }
            set
            {
                if (CanEdit(VialNumberStr)==false)
                    return;
                VialNumbers = new List<int> { value };
                BuildNumberText();
                OnPropertyChanged(VialNumberStr);
                OnPropertyChanged(VialNumberTextStr);
            }
        }

        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        #endregion

        #region Persistance

        /// <summary>
        /// Load reads these fields back in exactly this order, so the two methods must change
        /// together.
        /// </summary>
        public override void Save(Stream stream)
        {
            base.Save(stream);
            stream.WriteBool(IsEnabled);
            stream.WriteInt(CountRepeat);
            stream.WriteCount(VialNumbers.Count);
            foreach (var number in VialNumbers)
            {
                stream.WriteInt(number);
            }
        }

        public override void Load(Stream stream)
        {
            base.Load(stream);
            IsEnabled = stream.ReadBool();
            CountRepeat = stream.ReadInt();
            var count = stream.ReadCount();
            var numbers = new List<int>();
            for (int i = 0; i < count; i++)
            {
                numbers.Add(stream.ReadInt());
            }
            // A stored empty list loads as vial 1. Values go through the property setters, so
            // while CurrentPosition is 0 or more CountRepeat and VialNumbers keep their old
            // values.
            if (numbers.Any()==false)
                numbers.Add(1);
            VialNumbers = numbers;
            BuildNumberText();
        }

        #endregion

        public List<int> VialNumbers
        {
            get
            {
                return _vialNumbers;
            }
            private set
            {
                if (!CanEdit(VialNumbersStr))
                    return;
                _vialNumbers = value;
                OnPropertyChanged(VialNumbersStr);
            }
        }

        /// <summary>
        /// Edits are allowed only while CurrentPosition is below 0; a refused edit still raises
        /// PropertyChanged for that name, so listeners are notified of the unchanged value.
        /// </summary>
        private bool CanEdit(string propertyName)
        {
            bool result = CurrentPosition < 0;
            if (!result && !String.IsNullOrEmpty(propertyName))
                OnPropertyChanged(propertyName);
            return result;
        }

        private int _countRepeat = 1;
        public int CountRepeat
        {
            get
            {
                return _countRepeat;
            }
            set
            {
                if (CanEdit(CountRepeatStr)==false)
                    return;
                // Values below 1 become 1, which also keeps the divisor in VialNumber nonzero.
                _countRepeat = Math.Max(value, 1);
                OnPropertyChanged(CountRepeatStr);
            }
        }

        public int AnalyseCount
        {
            get { return VialNumbers.Count*CountRepeat; }
        }

        private int _currentPosition = -1;
        [Browsable(false)]
        public int CurrentPosition
        {
            get
            {
                return _currentPosition;
            }
            set
            {
                _currentPosition = value;
                OnPropertyChanged("CurrentPosition");
            }
        }

        public void SetVialNumbers(IEnumerable<int> values)
        {
            // The text is rebuilt even when CanEdit refuses the list, and no VialNumberText change
            // is raised here.
            VialNumbers = values.ToList();
            BuildNumberText();
        }

        [Localizable(false)]
        private void BuildNumberText()
        {
            var sb = new StringBuilder();
            bool first = true;
            int position=-1;
            int step = 0;
            bool startRange = false;
            foreach (var number in VialNumbers)
            {
                if (first)
                {
                    sb.Append(number);
                    position = number;
                    first = false;
                }
                else if ((!startRange && Math.Abs(number - position) == 1) || (startRange && number - position == step))
                {
                    step = number - position;
                    position = number;
                    startRange = true;
                }
                else
                {
                    if (startRange)
                    {
                        sb.Append("-" + position.ToString());
                        startRange = false;
                    }
                    sb.Append("; " + number.ToString());
                    position = number;
                }
            }
            if (startRange)
                sb.Append("-" + position.ToString());
            _vialNumberText = sb.ToString();
        }

        public string VialNumberText
        {
            get
            {
                return _vialNumberText;
            }
            set
            {
                if (CanEdit(VialNumberTextStr)==false)
                    return;
                
                ParseVialNumbers(value);
                OnPropertyChanged(VialNumberTextStr);
            }
        }

        private int GetValue(string value)
        {
            var result = int.Parse(value);
            // Clamped to 1 through ASStatic.Config.CountVials, so with 50 vials "80" becomes 50
            // and "0" becomes 1; text int.Parse rejects throws.
            return Math.Max(Math.Min(ASStatic.Config.CountVials, result), 1);
        }

        private void ParseVialNumbers(string value)
        {
            try
            {
                var list = new List<int>();
                // An empty segment, such as after a trailing ';', fails int.Parse, and any
                // exception drops the whole text, leaving the list as it was.
                foreach (var segment in value.Split(';'))
                {
                    // A dash after the first character marks a range; a leading dash is parsed as
                    // a negative number and clamped to 1.
                    if (segment.IndexOf('-') > 0)
                    {
                        var ranges = segment.Split('-');
                        int prev = -1;
                        bool one = false;
                        foreach (var range in ranges)
                        {
                            if (prev <= 0)
                            {
                                prev = GetValue(range);
                                continue;
                            }
                            one = true;
                            int vial = GetValue(range);
                            if (vial == prev)
                            {
                                list.Add(prev);
                                continue;
                            }
                            // The range is expanded one step at a time toward the end point,
                            // inclusive, in either direction: "5-2" adds 5, 4, 3, 2.
                            int sign = (vial - prev)/Math.Abs(vial-prev);
                            int i = prev;
                            while (i != vial)
                            {
                                list.Add(i);
                                i += sign;
                            }
                            list.Add(vial);
                            prev = vial;
                        }
                        if (prev > 0 && (one==false))
                        {
                            list.Add(prev);
                        }
                    }
                    else
                    {
                        list.Add(GetValue(segment));
                    }
                }
                // An empty result leaves the list unchanged; BuildNumberText then re-renders the
                // current list, so "3;4;5" reads back as "3-5".
                if (list.Any())
                {
                    VialNumbers = list;
                }
            }
            catch (Exception)
            {
            }
            BuildNumberText();
        }
    }
}
