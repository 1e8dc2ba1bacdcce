/*
 * Untyped observable list holding conditions interleaved with logic operators for
 * ConditionCalculator.
 */
using System.Collections.ObjectModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public class ConditionCollection : ObservableCollection<object> { }
}
