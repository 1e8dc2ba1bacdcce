/*
 * Turns a setting's flat Assigned list of doubles into rows of Value, Time and Speed, and writes
 * the rows back as a flat list. The number of names in ProgInfo sets the row width. Loading reuses
 * rows by index, adds missing ones and trims extra ones, with IsUpdating true so watchers can
 * ignore the load. Settings outside the exclude list store the first row as Value, Time and each
 * later row as Speed, Value, Time, so the first speed is NaN; excluded settings store each row as
 * Value, Time, Speed. Column names and range limits also come from ProgInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// This class represents programmable parameter's section collection.
    /// </summary>
    public class ProgrammableParameters : ObservableCollection<ProgrammableParam>
    {
        private Param _param;

        #region Constructors
        public ProgrammableParameters(Param param)
        {
            // The layout is chosen once from the setting given here; Update keeps it even when a
            // different setting is passed.
            _isFirstSpeedRemoveEnabled = IsFirstSpeedRemoveEnabled(param);
            _param = param;
            LoadFromParam(_param);
        }

        public void Update(Param param)
        {
            _param = param;
            LoadFromParam(_param);
        }

        #endregion

        #region from and to param values

        /// <summary>
        /// Returns the name count, which LoadFromParam uses as the row width; names past the third
        /// count toward the width but are shown nowhere. A missing range leaves its limits at the
        /// full double range.
        /// </summary>
        private int LoadNames(ProgInfo progInfo)
        {
            // General info
            Min = progInfo.Range == null ? double.MinValue : progInfo.Range.Minimum;
            Max = progInfo.Range == null ? double.MaxValue : progInfo.Range.Maximum;
            Min1 = progInfo.Range1 == null ? double.MinValue : progInfo.Range1.Minimum;
            Max1 = progInfo.Range1 == null ? double.MaxValue : progInfo.Range1.Maximum;
            Min2 = progInfo.Range2 == null ? double.MinValue : progInfo.Range2.Minimum;
            Max2 = progInfo.Range2 == null ? double.MaxValue : progInfo.Range2.Maximum;
            for (int i = 0; i < progInfo.Names.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        ValueName = progInfo.Names[i];
                        break;
                    case 1:
                        TimeName = progInfo.Names[i];
                        break;
                    case 2:
                        SpeedName = progInfo.Names[i];
                        break;
                }
            }
            return progInfo.Names.Count;
        }

        public double Max2 { get; set; }

        public double Min2 { get; set; }

        public double Max1 { get; set; }

        public double Min1 { get; set; }

        private void LoadFromParam(Param param)
        {
            IsUpdating = true;
            try
            {
                if (param == null || param.Info == null)
                {
                    return;
                }
                var progInfo = param.Info as ProgInfo;
                if (progInfo == null)
                {
                    return;
                }
                var width = LoadNames(progInfo);
                Format = param.Info.Format;
                Range range = progInfo.Range;
                Min = range == null ? double.MinValue : range.Minimum;
                Max = range == null ? double.MaxValue : range.Maximum;
                // When Assigned is not enumerable, the rows stay as they were.
                var assigned = param.Assigned as IEnumerable;
                if (assigned == null)
                {
                    return;
                }
                // Only boxed doubles are kept, so items of other types drop out and shift later
                // positions.
                var values = assigned.OfType<double>().ToArray();
                var current = new ProgrammableParam();
                for (int i = 0; i < values.Length; i++)
                {
                    switch (i % width)
                    {
                        case 0:
                            var index = i / width;
                            if (index >= Count)
                            {
                                current = new ProgrammableParam { Format = ((ParamInfo)progInfo).Format };
                                Add(current);
                            }
                            else
                            {
                                current = this[index];
                            }
                            current.Value = values[i];
                            // With width 3 and values v0, t0, s1, v1, t1, row 0 gets Value v0,
                            // Time t0 and Speed NaN, and row 1 gets Speed s1 from the item before
                            // its value; case 2 then ignores the third item of each group.
                            if (_isFirstSpeedRemoveEnabled)
                            {
                                current.Speed = i == 0 ? double.NaN : values[i - 1];
                            }
                            break;
                        case 1:
                            current.Time = values[i];
                            break;
                        case 2:
                            if (!_isFirstSpeedRemoveEnabled)
                            {
                                current.Speed = values[i];
                            }
                            break;
                    }
                }
                // Trims surplus rows. For 4 values of width 2, the limit is 4/2 = 2 rows.
                while (Count > (values.Length + width - 1) / width)
                {
                    RemoveAt(Count - 1);
                }
            }
            finally
            {
                IsUpdating = false;
            }
        }

        private readonly static string[] _firstSpeedRemoveExcludes = new string[]
                                                         {
                                                             "DES_IsoTherm"
                                                         };
        private readonly bool _isFirstSpeedRemoveEnabled;

        private static bool IsFirstSpeedRemoveEnabled(Param param)
        {
            // The key joins the device id and the parameter id with an underscore and is matched
            // against the exclude list.
            return !_firstSpeedRemoveExcludes.Contains(string.Format("{0}_{1}", param.Id.DeviceId, param.Id.ParamId));
        }


        public void SaveToParam()
        {
            // Rows with a NaN speed write only Value and Time. For example, with the first speed
            // removed, rows (NaN, v0, t0) and (s1, v1, t1) give v0, t0, s1, v1, t1, which the
            // loader reads back into the same rows.
            List<double> @params = new List<double>();
            foreach (var pe in this)
            {
                if (_isFirstSpeedRemoveEnabled && !double.IsNaN(pe.Speed))
                {
                    @params.Add(pe.Speed);
                }
                @params.Add(pe.Value);
                @params.Add(pe.Time);
                if (!_isFirstSpeedRemoveEnabled && !double.IsNaN(pe.Speed))
                {
                    @params.Add(pe.Speed);
                }
            }
            // Assigned is replaced by a new list each time rather than edited in place.
            _param.Assigned = @params;
        }

        #endregion

        #region Properties

        public string SpeedName { get; private set; }

        public string ValueName { get; private set; }

        public string TimeName { get; private set; }

        public string Format { get; private set; }

        public double Min { get; set; }

        public double Max { get; set; }

        /// <summary>
        /// True only while LoadFromParam runs; the editor checks it to avoid saving rows during a
        /// load.
        /// </summary>
        public bool IsUpdating { get; set; }

        #endregion
    }
}
