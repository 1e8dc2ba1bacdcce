/*
 * Parses a vial list such as "1-3;7" into numbered Vial items, expanding ranges in either
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.Tasks.Analysis
{
    public class Vial : NotifyPropertyChanged
    {
        private int _number;
        private bool _completed;

        public int Number
        {
            get { return _number; }
            set { SetProperty(ref _number, value); }
        }

        public bool Completed
        {
            get { return _completed; }
            set { SetProperty(ref _completed, value); }
        }

        /// <summary>
        /// Null or empty input gives an empty list, and text with no digits gives null. Otherwise
        /// the result is an array, so it can't grow.
        /// </summary>
        public static IList<Vial> Compile(string source)
        {
            var list = new List<Vial>();
            if (string.IsNullOrEmpty(source))
                return list;

            // Each match is one number or a range. Dashes and semicolons are optional, and other
            // characters are skipped while scanning for the next digits.
            var regEx = new Regex(@"(([0-9]+)[-]*([0-9]*))[;]*");
            var matchRanges = regEx.Matches(source);

            if (matchRanges.Count == 0)
                return null;

            foreach (Match range in matchRanges)
            {
                if (range == null || !range.Success)
                    return list;

                // Skipping the whole match and the outer group leaves the two number groups. An
                // empty second group is dropped, so "7" yields one number. A number beyond int
                // range makes Convert.ToInt32 throw.
                var numbers = range.Groups.OfType<Group>().ToArray().Skip(2)
                    .Where(gr => !string.IsNullOrEmpty(gr.Value)).Select(g => Convert.ToInt32(g.Value)).ToArray();

                if (numbers.Length == 1)
                    list.Add(new Vial { Number = numbers[0] });

                if (numbers.Length == 2)
                {
                    if (numbers[0] <= numbers[1])
                        for (var i = numbers[0]; i <= numbers[1]; i++)
                            list.Add(new Vial { Number = i });

                    // A descending range counts down, so "5-3" gives 5, 4, 3.
                    if (numbers[0] > numbers[1])
                        for (var i = numbers[0]; i >= numbers[1]; i--)
                            list.Add(new Vial { Number = i });
                }
            }

            return list.ToArray();
        }
    }
}
