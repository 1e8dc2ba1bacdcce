using System.Collections.Specialized;

namespace Welnovel.Converter.CommonTypes.Visual
{
    /// <summary>Handed to the GUI dispatcher to change a presenter's child list.</summary>
    public delegate void PresenterCollectionChanged(NotifyCollectionChangedAction action);

    /// <summary>Handed to the GUI dispatcher to add one child presenter.</summary>
    public delegate void PresenterCollectionChangedNewItem(Presenter newItem);
}
