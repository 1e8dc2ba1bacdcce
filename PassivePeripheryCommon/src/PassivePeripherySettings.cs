/*
 * Holds one analysis sequence: a string identifier, the ordered Analyses collection, and a
 * run-time IsInAnalysis flag that is left out of XML. It exposes the same collection as the
 * ISample list that ISequence asks for.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;

namespace PassivePeripheryCommon
{
    [Serializable]
    public class PassivePeripherySettings : NotifyPropertyChanged, ISequence
    {
        private Analyses _analyses = new Analyses();

        /// <summary>
        /// Each new instance gets a fresh GUID in braces form ("B" format); a loaded value replaces
        /// it through the setter.
        /// </summary>
        private string _id = Guid.NewGuid().ToString("B");

        private bool _isInAnalysis;

        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public Analyses Analyses
        {
            get { return _analyses; }
            set { SetProperty(ref _analyses, value); }
        }

        [XmlIgnore]
        public bool IsInAnalysis
        {
            get { return _isInAnalysis; }
            set { SetProperty(ref _isInAnalysis, value); }
        }

        /// <summary>
        /// Returns the live Analyses collection itself, so additions and removals show through it.
        /// </summary>
        public IEnumerable<ISample> Samples
        {
            get { return Analyses; }
        }
    }
}
