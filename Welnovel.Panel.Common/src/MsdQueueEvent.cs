/*
 * Two plain data holders: an event pairs a category with one item holding a name, a number and a
 * result.
 */
namespace Welnovel.Panel.Common
{
    public class MsdQueueEventItem
    {
          public string Name { get; set; }
        public int Number { get; set; }
        public bool Result { get; set; }
    }

    public class MsdQueueEvent
    {
        public MsdQueueEventCategory Category { get; set; }

        public MsdQueueEventItem Item { get; set; }

    }
}
