/*
 * Groups three TestSection objects, each created non-null at construction. They are exposed both
 * as separate properties with their own name constants and as one fixed-order sequence for
 * iteration.
 */
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.Tasks.VacuumTest
{
    public class VacuumTest : NotifyPropertyChanged
    {
        public const string Section1PropertyName = "Section1";
        private TestSection _section1 = new TestSection();

        public TestSection Section1
        {
            get
            {
                return _section1;
            }
            set
            {
                SetProperty(ref _section1, value, Section1PropertyName);
            }
        }

        public const string Section2PropertyName = "Section2";
        private TestSection _section2 = new TestSection();

        public TestSection Section2
        {
            get
            {
                return _section2;
            }
            set
            {
                SetProperty(ref _section2, value, Section2PropertyName);
            }
        }

        public const string Section3PropertyName = "Section3";
        private TestSection _section3 = new TestSection();

        public TestSection Section3
        {
            get
            {
                return _section3;
            }
            set
            {
                SetProperty(ref _section3, value, Section3PropertyName);
            }
        }

        /// <summary>
        /// Yields Section1, Section2 and then Section3, reading the properties anew on each
        /// enumeration, so a replaced section appears next time. A section set to null is yielded
        /// as null. The section setters pass only their own names, not Secions.
        /// </summary>
        public IEnumerable<TestSection> Secions
        {
            get
            {
                yield return Section1;
                yield return Section2;
                yield return Section3;
            }
        }
    }
}
