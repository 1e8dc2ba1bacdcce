/*
 * Holds a sample entry's list of vial numbers, a repeat count, a reserve vial number and an
 * enabled flag. It converts the list to and from compact text such as "1-3; 5". A non-negative
 * CurrentPosition picks the current number through VialNumber and locks the list, repeat count and
 * text against edits. Save and Load persist these fields after the base data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.TDS.Properties;

namespace Welnovel.Panel.Periphery.TDS.Classes
{
    public class TDSVial : ASMethodVial
    {
        #region Поля
        private bool _isEnabled = true;
        private int _vialNumberReserv;
        public const string VialNumbersStr = "VialNumbers";
        private List<int> _vialNumbers;
        public const string CountRepeatStr = "CountRepeat";
        private int _countRepeat = 1;
        public const string VialNumberTextStr = "VialNumberText";
        private string _vialNumberText;
        /// <summary>
        /// A value of -1 means unlocked, because CanEdit allows edits only while the position is
        /// negative.
        /// </summary>
        private int _currentPosition = -1;
        #endregion
        #region Конструктор
        public TDSVial()
        {
            VialNumberReserv = 1;
            IsEnabled = true;
            VialNumbers = new List<int> { 1 };
            // The list must exist before BuildNumberText walks it, and the text starts as "1".
            BuildNumberText();
        }
        #endregion
        #region Properties
        [Browsable(false)]
        public override int VialNumber
        {
            get
            {
                try
                {
                    // Each number repeats CountRepeat times. With {3,4} and CountRepeat 2,
                    // positions 0 and 1 give 3, positions 2 and 3 give 4, and position 4 is out of
                    // range and gives 0. At -1, integer division truncates toward zero, so -1/2 is
                    // 0 and 3 is returned. With CountRepeat 1 the index is -1 and 0 is returned.
                    return VialNumbers[CurrentPosition / CountRepeat];
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            set
            {
                // When locked, CanEdit re-raises the change notice so bindings reread the old
                // value, and the new value is dropped.
                if (!CanEdit("VialNumber"))
                {
                    return;
                }
                // The number is not clamped to CountVials, unlike numbers parsed from text.
                VialNumbers = new List<int> { value }; 
                BuildNumberText();
                OnPropertyChanged("VialNumber");
                OnPropertyChanged(TDSVial.VialNumberTextStr);

            }
        }

        public int VialNumberReserv
        {
            get
            {
                return _vialNumberReserv;
            }
            set
            {
                _vialNumberReserv = value;
                OnPropertyChanged("VialNumberReserv");
            }
        }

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
        #region Методы
        public override void Save(Stream stream)
        {
            base.Save(stream);
            // The order IsEnabled, reserve, CountRepeat, count, numbers must match Load exactly.
            stream.WriteBool(IsEnabled);
            stream.WriteInt(VialNumberReserv);
            stream.WriteInt(CountRepeat);
            stream.WriteCount(VialNumbers.Count);
            foreach (var vialNumber in VialNumbers)
            {
                stream.WriteInt(vialNumber);
            }
        }

        public override void Load(Stream stream)
        {
            base.Load(stream);
            // CountRepeat and VialNumbers go through their gated setters. Values read while
            // CurrentPosition is non-negative are discarded, and a repeat count below 1 becomes 1.
            IsEnabled = stream.ReadBool();
            VialNumberReserv = stream.ReadInt();
            CountRepeat = stream.ReadInt();
            var count = stream.ReadCount();
            var vials = new List<int>();
            for (var index = 0; index < count; index++)
            {
                vials.Add(stream.ReadInt());
            }
            // An empty stored list is replaced by {1}.
            if (!vials.Any())
            {
                vials.Add(1);
            }
            VialNumbers = vials;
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
                if (!CanEdit(TDSVial.VialNumbersStr))
                {
                    return;
                }
                _vialNumbers = value;
                OnPropertyChanged(TDSVial.VialNumbersStr);
            }
        }
        /// <summary>
        /// When this refuses an edit, it still raises a change notice for the named property so
        /// listeners refresh to the unchanged value. A null or empty name skips that notice.
        /// </summary>
        private bool CanEdit(string propertyName)
        {
            var result = CurrentPosition < 0;
            if (!result && !String.IsNullOrEmpty(propertyName))
            {
                OnPropertyChanged(propertyName);
            }
            return result;
        }
        public int CountRepeat
        {
            get { return _countRepeat; }
            set
            {
                if (!CanEdit(TDSVial.CountRepeatStr))
                {
                    return;
                }
                // Zero or negative counts become 1, which also keeps VialNumber's division from
                // dividing by zero.
                _countRepeat = Math.Max(value, 1);
                OnPropertyChanged(TDSVial.CountRepeatStr);
            }
        }

        public int AnalyseCount
        {
            get
            {
                // For example, 3 numbers with CountRepeat 2 give 6 positions, numbered 0 to 5.
                return VialNumbers.Count*CountRepeat;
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

        /// <summary>
        /// Numbers are taken as given, with no clamping. If editing is locked, the old list stays
        /// and its text is rebuilt.
        /// </summary>
        public void SetVialNumbers(IEnumerable<int> values)
        {
            VialNumbers = values.ToList();
            BuildNumberText();
        }
        [Localizable(false)]
        private void BuildNumberText()
        {
            // Tracing {1,2,3,5,4}: 2 starts a range with step 1 and 3 extends it. Then 5 breaks
            // it, so "-3" and "; 5" are appended. Then 4 opens a step -1 range that is closed
            // after the loop, giving "1-3; 5-4". An empty list gives an empty string.
            var result = new StringBuilder();
            var isFirst = true;
            var prev = -1;
            var step = 0;
            var space = false;
            foreach (var vialNumber in VialNumbers)
            {
                if (isFirst)
                {
                    result.Append(vialNumber);
                    prev = vialNumber;
                    isFirst = false;
                }
                else
                {
                    // A step of ±1 in either direction starts a range; the range goes on only
                    // while the step stays the same.
                    var abs = Math.Abs(vialNumber - prev);
                    if ((!space && abs == 1) || (space && vialNumber - prev == step))
                    {
                        step = vialNumber - prev;
                        prev = vialNumber;
                        space = true;
                    }
                    else
                    {
                        // An open range is closed with its last number before the next item. A
                        // repeated number has step 0, so {2,2} is written as "2; 2".
                        if (space)
                        {
                            result.Append("-" + prev);
                            space = false;
                        }
                        result.Append("; " + vialNumber);
                        prev = vialNumber;
                    }
                }

            }
            if (space)
            {
                result.Append("-" + prev);
            }
            _vialNumberText = result.ToString();
        }

        public string VialNumberText
        {
            get
            {
                return _vialNumberText;
            }
            set
            {
                // A locked vial refuses the text, and the re-raised notice makes the displayed
                // text revert.
                if (!CanEdit(TDSVial.VialNumberTextStr))
                {
                    return;
                }
                ParseVialNumbers(value);
                OnPropertyChanged(TDSVial.VialNumberTextStr);
            }
        }

        /// <summary>
        /// int.Parse throws on non-numeric text, which aborts the whole parse. Results are clamped
        /// to 1..CountVials, so with 32 vials "40" becomes 32 and "0" becomes 1.
        /// </summary>
        int GetValue(string value)
        {
            var test = int.Parse(value);
            return Math.Max(Math.Min(ASStatic.Config.CountVials, test), 1);
        }

        [Localizable(false)]
        private void ParseVialNumbers(string value)
        {
            try
            {
                var list = new List<int>();
                var numberArray = value.Split(';');
                foreach (var piece in numberArray)
                {
                    // Only a '-' after the first character marks a range, so "-3" is parsed as the
                    // single number -3 and clamped to 1.
                    if (piece.IndexOf('-') > 0)
                    {
                        var rangeParts = piece.Split('-');
                        var prev = -1;
                        var have1 = false;
                        foreach (var strVial in rangeParts)
                        {
                            if (prev<=0)
                            {
                                prev = GetValue(strVial);
                            }
                            else
                            {
                                have1 = true;
                                var vial = GetValue(strVial);
                                if (vial == prev)
                                {
                                    list.Add(prev);
                                }
                                else
                                {
                                    // The step is +1 or -1, and vial differs from prev here, so
                                    // there is no division by zero. For "5-2" this adds 5, 4, 3,
                                    // then 2. In "2-5-3" the last part continues from 5, adding 2
                                    // to 5 and then 5, 4, 3.
                                    var direction = (vial - prev)/(Math.Abs(vial - prev));
                                    var temp = prev;
                                    while (temp != vial)
                                    {
                                        list.Add(temp);
                                        temp += direction;
                                    }
                                    list.Add(vial);
                                    prev = vial;
                                }
                            }
                        }
                        if (prev>0&&!have1)
                        {
                            list.Add(prev);
                        }
                    }
                    else
                    {
                        var vial = GetValue(piece);
                        list.Add(vial);
                    }
                }
                // An exception skips this assignment, so malformed text leaves the previous list
                // in place.
                if (list.Any())
                {
                    VialNumbers = list;
                }

            }
            catch (Exception)
            {

            }
            // This runs after success or failure. Text like "1;2;3" is shown again as "1-3", and a
            // failed parse shows the old list.
            BuildNumberText();
        }

    }
}
