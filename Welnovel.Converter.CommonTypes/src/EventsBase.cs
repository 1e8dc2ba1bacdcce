
/*
 * Names the XML element of an event collection "events"; the collection behaviour comes from
 * CollectionElementBase.
 */
namespace Welnovel.Converter.CommonTypes
{
    /// <summary>
    /// Класс списка событий
    /// </summary>
    public abstract class EventsBase : CollectionElementBase
    {
        protected override string ClassName
        {
            get { return "events"; }
        }
    }
}
