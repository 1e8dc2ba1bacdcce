/*
 * Marks events that pull the owning operation's variables through a callback the operation
 * subscribes.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Panel.ServiceOperations
{
    public interface IVariableDependentEvent
    {
        event Func<IEnumerable<Variable>> OnGetValues;
    }
}
