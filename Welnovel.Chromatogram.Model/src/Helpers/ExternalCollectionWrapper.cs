/*
 * Holds an external collection together with a tag object that records where its data came from.
 * It also holds a "changing" flag that is forwarded to the collection when that collection is an
 * IdItems<T>.
 */
namespace Welnovel.Chromatogram.Model.Helpers
{
  #region Using directives

  using System.Collections.Generic;

  #endregion

  public class ExternalCollectionWrapper<T>
  {
    #region Fields

    private bool _isCollectionChanging;

    #endregion

    #region Properties

    public ICollection<T> ExternalCollection { get; private set; }

    public object Tag { get; private set; } // для узнавания, откуда данные

    #endregion

    #region Internal properties

    internal bool IsCollectionChanging
    {

      get
      {
        return _isCollectionChanging;
      }

      set
      {
        _isCollectionChanging = value;
        // The flag reaches the collection only when it is an IdItems<T>; any other ICollection
        // keeps just the local field.
        var collection = ExternalCollection as IdItems<T>;
        if (collection != null)
          collection.SyncChange = value;
      }
    }

    #endregion

    #region .ctor

    internal ExternalCollectionWrapper(ICollection<T> collection, object tag)
    {
      ExternalCollection = collection;
      Tag = tag;
    }

    #endregion
  }
}
