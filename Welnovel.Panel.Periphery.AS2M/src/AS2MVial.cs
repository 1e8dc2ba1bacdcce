/*
 * Holds one entry made of an ordered list of vial numbers, a repeat count and a run position, and
 * keeps a text form of the list alongside it. Text assigned to VialNumberText is parsed into the
 * list by ParseVialNumbers, and BuildNumberText rebuilds the text from the list, so bad input
 * falls back to the text of the list already held. While CurrentPosition is 0 or more, the setters
 * that call CanEdit refuse changes, and VialNumber then reports the vial for that position. Load
 * and Save handle the fields in the same fixed order.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.AS2M.Properties;

namespace Welnovel.Panel.Periphery.AS2M
{
    public class AS2MVial : ASMethodVial
    {
        public const string VialNumber2Str = "VialNumber2";
        public const string IsEnabledStr = "IsEnabled";
        public const string VialNumberTextStr = "VialNumberText";
        /// <summary>
        /// Only written by BuildNumberText, so it always reflects the list held at the time of the
        /// last rebuild.
        /// </summary>
        string _vialNumberText;

        public const string CountRepeatStr = "CountRepeat";
        public const string VialNumbersStr = "VialNumbers";

        List<int> _vialNumbers;

        /// <summary>
        /// A position of -1 means no run is in progress, which is what lets CanEdit accept edits.
        /// </summary>
        int _currentPosition = -1, _countRepeat = 1;

        public AS2MVial()
        {
            VialNumber2 = 1;
            IsEnabled = true;
            // The list must be set before BuildNumberText, which iterates it and would throw on
            // null.
            VialNumbers = new List<int> { 1 };
            BuildNumberText();
        }

        [Browsable(false)]
        public override int VialNumber
        {
            get
            {
                try
                {
                    // Each vial is used CountRepeat times in a row: with CountRepeat 2, positions
                    // 0 and 1 give VialNumbers[0], and positions 2 and 3 give VialNumbers[1].
                    return VialNumbers[CurrentPosition / CountRepeat];
                }
                catch (Exception)
                {
                    // An index outside the list gives 0, e.g. position -1 with CountRepeat 1 gives
                    // index -1.
                    return 0;
                }
            }
            set
            {
                if (!CanEdit("VialNumber")) return;
                // Setting a single vial replaces the whole list with just that number.
                VialNumbers = new List<int> { value };
                BuildNumberText();
                OnPropertyChanged("VialNumber");
                OnPropertyChanged(VialNumberTextStr);
            }
        }


        [Browsable(false)]
        public int CurrentPosition
        {
            get { return _currentPosition; }
            set
            {
                _currentPosition = value;
                OnPropertyChanged("CurrentPosition");
            }
        }


        public int VialNumber2
        {
            get { return Get<int>(VialNumber2Str); }
            set
            {
                if (!CanEdit(VialNumber2Str)) return;
                // Zero or negative values are stored as 1.
                var val = value <= 0 ? 1 : value;
                Set(VialNumber2Str, val);
            }
        }

        public bool IsEnabled
        {
            get { return Get<bool>(IsEnabledStr); }
            set
            {
                if (!CanEdit(IsEnabledStr)) return;
                Set(IsEnabledStr, value);
            }
        }

        bool CanEdit(string propertyName)
        {
            // Edits are allowed only while no run position is set; a refused edit still raises
            // PropertyChanged for that name, so listeners are notified again while the value stays
            // unchanged.
            var can = CurrentPosition < 0;
            if (!can && !string.IsNullOrEmpty(propertyName))
                OnPropertyChanged(propertyName);
            return can;
        }


        public string VialNumberText
        {
            get { return _vialNumberText; }
            set
            {
                if (!CanEdit(VialNumberTextStr)) return;
                
                ParseVialNumbers(value);
                OnPropertyChanged(VialNumberTextStr);
            }
        }

        public int CountRepeat
        {
            get { return _countRepeat; }
            set
            {
                if (!CanEdit(CountRepeatStr)) return;
                // Values below 1 become 1, so the divisions in VialNumber never divide by zero.
                _countRepeat = Math.Max(value, 1);
                OnPropertyChanged(CountRepeatStr);
            }
        }

        int GetValue(string value)
        {
            // int.Parse throws on text that is not an integer; ParseVialNumbers catches this.
            // Outside loading, the value is clamped to 1..CountVials.
            var nValue = int.Parse(value);
            if (IsLoading) return nValue;
            return Math.Max(Math.Min(ASStatic.Config.CountVials, nValue), 1);
        }

        void ParseVialNumbers(string value)
        {
            try
            {
                var nVialNumbers = new List<int>();
                var vialNumbersItems = value.Split(';');
                foreach (var vialNumbersItem in vialNumbersItems)
                {
                    // A '-' at index 0 is not treated as a range, so "-3" is parsed as one number
                    // and clamped to 1.
                    if (vialNumbersItem.IndexOf('-') > 0)
                    {
                        var rangeItems = vialNumbersItem.Split('-');
                        int startValue = -1;
                        bool allConvert = false;
                        foreach (var rangeItem in rangeItems)
                        {
                            // Range ends chain: "1-3-2" first expands 1 to 3, then continues from
                            // 3 down to 2, giving 1, 2, 3, 3, 2.
                            if (startValue <= 0)
                                startValue = GetValue(rangeItem);
                            else
                            {
                                allConvert = true;
                                var endValue = GetValue(rangeItem);
                                if (endValue == startValue)
                                    nVialNumbers.Add(startValue);
                                else
                                {
                                    // sign is +1 or -1, so "5-3" adds 5, 4, 3 and "1-3" adds 1, 2,
                                    // 3.
                                    var sign = (endValue - startValue) / Math.Abs(endValue - startValue);
                                    var start = startValue;
                                    while (start != endValue)
                                    {
                                        nVialNumbers.Add(start);
                                        start += sign;
                                    }
                                    nVialNumbers.Add(endValue);
                                    startValue = endValue;
                                }
                            }
                        }
                        // A range with a single readable end, such as "4-", adds just that start
                        // value.
                        if (startValue > 0 && !allConvert)
                            nVialNumbers.Add(startValue);
                    }
                    else
                    {
                        var number = GetValue(vialNumbersItem);
                        nVialNumbers.Add(number);
                    }
                }
                // The list is replaced only when the whole text parsed; any exception leaves the
                // old list in place.
                if(nVialNumbers.Any())
                    VialNumbers = nVialNumbers;
            }
            catch (Exception)
            {
                //Do nothing.
            }
            // Rebuilding from the list in effect rewrites the text in its own canonical form, or
            // reverts it after a failed parse.
            BuildNumberText();
        }
 
        [Localizable(false)]
        void BuildNumberText()
        {
            var sb = new StringBuilder();
            bool first = true;
            int prevValue = -1;
            int step = 0;
            bool needSave = false;
            foreach (var vialNumber in VialNumbers)
            {
                if (first)
                {
                    sb.Append(vialNumber);
                    prevValue = vialNumber;
                    first = false;
                }
                else
                {
                    // A run starts only with a step of exactly +1 or -1 and continues while that
                    // step repeats: [1, 2, 3, 5] gives "1-3; 5", and [5, 4, 3] gives "5-3".
                    if((!needSave && Math.Abs(vialNumber - prevValue) == 1) || (needSave && vialNumber - prevValue == step))
                    {
                        step = vialNumber - prevValue;
                        prevValue = vialNumber;
                        needSave = true;
                    }
                    else
                    {
                        if (needSave)
                        {
                            sb.Append("-"+prevValue);
                            needSave = false;
                        }
                        // The "; " separator is accepted back by ParseVialNumbers, since int.Parse
                        // allows surrounding spaces.
                        sb.Append("; " + vialNumber);
                        prevValue = vialNumber;
                    }
                }
            }
            if (needSave)
                sb.Append("-" + prevValue);
            var text = sb.ToString();
            _vialNumberText = text;
        }

        [Browsable(false)]
        public List<int> VialNumbers
        {
            get { return _vialNumbers; }
            private set
            {
                if (!CanEdit(VialNumbersStr)) return;
                _vialNumbers = value;
                OnPropertyChanged(VialNumbersStr);
            }
        }

        public void SetVialNumbers(IEnumerable<int> values)
        {
            VialNumbers = values.ToList();
            BuildNumberText();
        }

        [Browsable(false)]
        public int AnalyseCount
        {
            // For example, 3 vials with CountRepeat 2 give 6 analyses, matching positions 0 to 5
            // in VialNumber.
            get { return VialNumbers.Count * CountRepeat; }
        }

        public override void Load(Stream stream)
        {
            base.Load(stream);
            // The read order must match Save; these setters go through CanEdit, so values are
            // dropped while a run position is set.
            IsEnabled = stream.ReadBool();
            VialNumber2 = stream.ReadInt();
            CountRepeat = stream.ReadInt();
            var count = stream.ReadCount();
            var vialNumbers = new List<int>();
            for(var i=0; i<count; i++)
            {
                vialNumbers.Add(stream.ReadInt());
            }
            // An empty stored list is replaced by vial 1, so the list is not left empty.
            if (!vialNumbers.Any()) vialNumbers.Add(1);
            VialNumbers = vialNumbers;
            BuildNumberText();
        }

        public override void Save(Stream stream)
        {
            base.Save(stream);
            stream.WriteBool(IsEnabled);
            stream.WriteInt(VialNumber2);
            stream.WriteInt(CountRepeat);
            stream.WriteCount(VialNumbers.Count);
            foreach (var value in VialNumbers)
            {
                stream.WriteInt(value);
            }
        }

        public AS2MVial Clone()
        {
            var clone = new AS2MVial
            {
                IsEnabled = IsEnabled,
                SampleInfo = SampleInfo.Clone(),
                State = State,
                MethodId = MethodId
            };
            // The clone starts with CurrentPosition -1, so its setters accept these values.
            // VialNumbers is assigned afterwards, so the list wins over the single vial set here.
            clone.VialNumber = VialNumber;
            clone.VialNumber2 = VialNumber2;
            clone.VialNumbers = VialNumbers;
            clone.BuildNumberText();
            clone.CountRepeat = CountRepeat;
            return clone;
        }
    }
}
