/*
 * Observable list of mode parameters with no members of its own.
 */
using System.Collections.ObjectModel;
using Welnovel.Panel.MelsaNia.Model;

namespace ZensaTia.Peripheral
{
    public class SamplerConfig : ObservableCollection<ModeParameterBase>
    {
    }
}
