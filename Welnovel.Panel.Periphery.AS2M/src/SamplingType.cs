/*
 * A named group item with an identifier string and a list of AS2M stages, which starts empty and
 * is filled by callers.
 */
using System.Collections.Generic;
using Welnovel.Panel.Periphery.ASCommon;
using System;

namespace Welnovel.Panel.Periphery.AS2M
{
    public class SamplingType : GroupItem
    {
        public string Guid { get; private set; }

        public SamplingType(string name, string guid) : base(name)
        {
            ASStages = new List<AS2MStage>();
            Guid = guid;
        }

        public List<AS2MStage> ASStages { get; private set; }
    }    
}
