namespace Welnovel.Panel.UI.Common.Helpers
{
  using System.Windows;

  /// <summary>
  /// Asks a list whether the dragged item may be dragged or dropped at InsertPosition (CanDo);
  /// DropComplitedPanel tells that the item was moved.
  /// </summary>
  public class DragDropListEventArgs : RoutedEventArgs
  {
    public DragDropListEventArgs(RoutedEvent routedEvent, object source, object dragItem, int insertPosition)
        : base(routedEvent, source)
    {
      DragItem = dragItem;
      InsertPosition = insertPosition;
      CanDo = true;
    }

    public object DragItem { get; set; }

    public int InsertPosition { get; private set; }

    public bool CanDo { get; set; }
  }
}
