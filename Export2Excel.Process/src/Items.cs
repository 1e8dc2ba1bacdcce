/*
 * Serializable containers for peak results, calibration levels, component groups, channel images,
 * response points and user parameters, plus a generic list with lookup by string key. Items<T>
 * hands every key comparison to a predicate given at construction, so the caller decides what a
 * key matches, whether a name, a key field or anything else.
 */
using System;
using System.Collections.Generic;

namespace Export2Excel
{
    /// <summary>
    /// Value0 to Value9 and String0 to String9 are free slots next to the named results. Number is
    /// a double here, unlike the int Number of Level.
    /// </summary>
    [Serializable]
    public class PeakX
    {
        public double Number { get; set; }
        public string Name { get; set; }
        public string Detector { get; set; }
        public string Group { get; set; }
        public string Standard { get; set; }
        public double Time { get; set; }
        public double Index { get; set; }
        public double Multiplier { get; set; }
        public string Function { get; set; }
        public double Area { get; set; }
        public double AreaPercent { get; set; }
        public double AreaAverage { get; set; }
        public double AreaAveragePercent { get; set; }
        public double Height { get; set; }
        public double HeightPercent { get; set; }
        public double HeightAverage { get; set; }
        public double HeightAveragePercent { get; set; }
        public double Concentration { get; set; }
        public double ConcentrationAverage { get; set; }
        public double ConcentrationStandard { get; set; }
        public string Unit { get; set; }
        public double Plates { get; set; }
        public double PlatesPerMeter { get; set; }
        public double PlatesAverage { get; set; }
        public double PlatesPerMeterAverage { get; set; }
        public double Width { get; set; }
        public double SignalNoise { get; set; }
        public double Asymmetry { get; set; }
        public double Resolution { get; set; }
        public double Accuracy { get; set; }
        public double AccuracyPercent { get; set; }
        public double RsdTime { get; set; }
        public double RsdArea { get; set; }
        public double RsdHeight { get; set; }
        public double Rsd { get; set; }
        public double R2 { get; set; }
        public double Range { get; set; }
        public double RangePercent { get; set; }
        public double Value0 { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public double Value3 { get; set; }
        public double Value4 { get; set; }
        public double Value5 { get; set; }
        public double Value6 { get; set; }
        public double Value7 { get; set; }
        public double Value8 { get; set; }
        public double Value9 { get; set; }
        public string String0 { get; set; }
        public string String1 { get; set; }
        public string String2 { get; set; }
        public string String3 { get; set; }
        public string String4 { get; set; }
        public string String5 { get; set; }
        public string String6 { get; set; }
        public string String7 { get; set; }
        public string String8 { get; set; }
        public string String9 { get; set; }
        public string CAS { get; set; }
        /// <summary>
        /// Levels is not initialized, so it stays null until a caller assigns a list; check for
        /// null before iterating.
        /// </summary>
        public List<Level> Levels { get; set; }

        /// <summary>
        /// Averages is a string, while the other average values on this class are doubles.
        /// </summary>
        public string Averages { get; set; }
    }

    [Serializable]
    public class Level
    {
        public string Name { get; set; }
        public int Number { get; set; }
        public string Date { get; set; }
        public double Volume { get; set; }
        public double Area { get; set; }
        public double Concentration { get; set; }
        public string Function { get; set; }
        public double Rsd { get; set; }
        public double R2 { get; set; }
        public double Accuracy { get; set; }
    }

    [Serializable]
    public class Group
    {
        public string Name { get; set; }
        public string Components { get; set; }
        public double ConcSum { get; set; }
        public double AreaSum { get; set; }
    }

    /// <summary>
    /// The Bitmap is a disposable object; this class never disposes it, so whoever creates or
    /// replaces the image must release it.
    /// </summary>
    [Serializable]
    public class ChannelImage
    {
        public string Name { get; set; }
        public System.Drawing.Bitmap Image { get; set; }
    }

    [Serializable]
    public class Point
    {
        /// <summary>
        /// Time is a string while Response is a double, so code that needs Time as a number must
        /// parse it.
        /// </summary>
        public string Time { get; set; }
        public double Response { get; set; }
    }

    [Serializable]
    public class UserParam
    {
        public string Key { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Value is typed as object, so it can hold any type or null; readers must cast or
        /// type-check it.
        /// </summary>
        public object Value { get; set; }
    }

    /// <summary>
    /// Deriving from List&lt;T&gt; keeps Add, Count and the int indexer. The string indexer below
    /// is an extra overload, so list[0] still works by position.
    /// </summary>
    [Serializable]
    public class Items<T>:List<T>
    {
        /// <summary>
        /// Called as (key, element); readonly, so the matching rule is fixed for the list's
        /// lifetime.
        /// </summary>
        private readonly Func<string, T, bool> _predicate;

        /// <summary>
        /// Scans in list order and returns the first element the predicate accepts. With
        /// duplicates, later matches can't be reached by key: for the predicate (k, p) =&gt; p.Name
        /// == k and elements named A, B, A, the key "A" returns the first A. If nothing matches, or
        /// the list is empty, it returns default(T), which is null for reference types. It never
        /// throws for a missing key. Each lookup is a linear scan.
        /// </summary>
        public T this[string key]
        {
            get
            {
                foreach (var c in this)
                {
                    if (_predicate(key, c))
                    {
                        return c;
                    }
                }
                return default(T);
            }
        }

        /// <summary>
        /// The predicate is not null-checked. A null predicate only fails on the first lookup over
        /// a non-empty list, with a NullReferenceException.
        /// </summary>
        public Items(Func<string, T, bool> predicate)
        {
            _predicate = predicate;
        }

    }
}
