using System.Collections.Generic;
using System.Windows;

namespace Welnovel.UI.Chart.Helpers {
  /// <summary>Restrict overlapping rectangles.</summary>
  public class Decimator {
    
    private readonly List<Rect> _items;

    /// <summary>
    /// Try to add the item to the list and return true if succesful.
    /// </summary>
    /// <param name="rect">An item to add.</param>
    /// <returns>True if <paramref name="rect"/> does not overlap other items in the list, false otherwise.</returns>
    public bool Check(Rect rect) {
      // First come, first kept: a rectangle touching any already accepted one is rejected, so call
      // order decides which labels survive.
      if (_items.Exists(item => item.IntersectsWith(rect))) {
        return false;
      }
      _items.Add(rect);
      return true;
    }

    /// <summary>Clear the list of items.</summary>
    public void Clear() {
      _items.Clear();
    }

    /// <summary>Initializes a new instance of <see cref="Decimator"/> class.</summary>
    public Decimator(int capacity = 0) {
      _items = new List<Rect>(capacity);
    }
    
  }
  
}
