/*
 * Holds a list of variables for the operation and does nothing when run.
 * ServiceOperation.GetVariables collects variables from every such event, in event order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.ServiceOperations
{
    [Serializable]
    public class VariablesEvent : ServiceOperationEvent, IVariablesContainerEvent
    {
        private readonly ObservableCollection<Variable> _variables = new ObservableCollection<Variable>(); 

        public override string Description
        {
            get { return Properties.Resources.VariablesEvent_Description; }
        }
        protected override void DoWork()
        {
            
        }

        protected override bool IsFinished()
        {
            return true;
        }

        public override ServiceOperationEvent CreateInstance()
        {
            return new VariablesEvent();
        }

        public IEnumerable<Variable> GetVariables()
        {
            // Returns a snapshot array, so editing Variables while a lookup enumerates does not
            // throw. The array holds the same Variable objects, so writes to their Value reach
            // this list.
            return _variables.ToArray();
        }

        public ObservableCollection<Variable> Variables{get { return _variables; }}
    }
}
