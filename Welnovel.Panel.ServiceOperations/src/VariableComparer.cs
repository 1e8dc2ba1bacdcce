/*
 * Treats two variables as equal when their Id strings match, ignoring Value and Description.
 */
using System.Collections.Generic;

namespace Welnovel.Panel.ServiceOperations
{
    class VariableComparer : IEqualityComparer<Variable>
    {
        public bool Equals(Variable x, Variable y)
        {
            return string.Equals(x.Id, y.Id);
        }


        public int GetHashCode(Variable obj)
        {
            // Null or empty Ids hash to 0.
            if (obj != null && !string.IsNullOrEmpty(obj.Id))
                return obj.Id.GetHashCode();
            return 0;
        }
    }
}
