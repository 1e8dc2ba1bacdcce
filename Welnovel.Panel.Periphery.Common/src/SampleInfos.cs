/*
 * Names a serializable observable list of SampleInfo objects with no behaviour of its own.
 */
using System;
using System.Collections.ObjectModel;

namespace Welnovel.Panel.Periphery.Common
{
    [Serializable]
    public class SampleInfos : ObservableCollection<SampleInfo>
    {
    }
}
