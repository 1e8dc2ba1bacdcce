/*
 * Ordered, observable list of correction steps; Run applies them in this order.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Welnovel.Chromatogram.BaselineCorrection.Process.Classes
{
    [Serializable]
    public class CorrectionActions : ObservableCollection<CorrectionAction>
    {
    }
}
