/*
 * Root of a wrapper tree built over one chromatogram. Its path id and visual name are just its
 * Name, and its indexer turns a splitter-joined path back into the PropertyWrapper it names by
 * walking the Properties dictionaries of the nested wrappers.
 */
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers
{
  public class ChromatogramWrapper : ClassWrapper
  {
    private readonly Chromatogram.Model.Chromatogram _chromatogram;

    public ChromatogramWrapper(WrapperBase parent, string name, Chromatogram.Model.Chromatogram chromatogram) : base(parent, name, chromatogram)
    {
      _chromatogram = chromatogram;
    }

    internal Chromatogram.Model.Chromatogram Chromatogram
    {
      get { return _chromatogram; }
    }

    protected override string GetPathId()
    {
      return Name;
    }

    protected override string GetVisualName()
    {
      return Name;
    }

    /// <summary>
    /// Child dictionaries are keyed by full Path, so the key is rebuilt one segment at a time from
    /// the start. For "R\0A\0B" the first key "R\0A" is looked up in this wrapper and yields a
    /// ClassWrapper, then "R\0A\0B" is looked up in that one and yields a PropertyWrapper, which is
    /// returned. The first PropertyWrapper met ends the walk, so later segments are ignored; an
    /// empty or one-segment path, a missing key, or a path ending on a non-leaf gives null.
    /// </summary>
    public PropertyWrapper this[string path]
    {
      get
      {
        if (string.IsNullOrEmpty(path))
        {
          return null;
        }

        var properties = path.Split(new[]{WrapperBase.PropertySplitter}, System.StringSplitOptions.None);
        if (properties.Length < 2)
        {
          return null;
        }

        WrapperBase wrapper = this;

        var pathSum = properties[0];
        foreach (var property in properties.Skip(1))
        {
          pathSum += WrapperBase.PropertySplitter + property;

          WrapperBase subProperty = null;
          var classWrapper = wrapper as ClassWrapper;
          if (classWrapper != null)
          {
            if (!classWrapper.Properties.TryGetValue(pathSum, out subProperty))
            {
              return null;
            }

            wrapper = subProperty;
          }
          else
          {
            var collectionWrapper = wrapper as EnumerableWrapper;
            if (collectionWrapper != null)
            {
              if (!collectionWrapper.Properties.TryGetValue(pathSum, out subProperty))
              {
                return null;
              }

              wrapper = subProperty;
            }
          }

          var propertyWrapper = wrapper as PropertyWrapper;
          if (propertyWrapper != null)
          {
            return propertyWrapper;
          }
        }

        return null;

      }
    }

    /// <summary>
    /// True only when the chromatogram's IsCalcExecuted extra holds boolean true; a missing
    /// chromatogram or a null entry gives false.
    /// </summary>
    public bool IsCalcExecuted
    {
      get
      {
        var value = _chromatogram?.Extras["IsCalcExecuted"];
        return value != null && object.Equals(value.Value, true);
      }
    }
  }


}
