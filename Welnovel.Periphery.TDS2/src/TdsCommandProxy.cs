/*
 * Two plain data holders, each pairing a command value with a free-form string parameter, with no
 * behaviour of their own.
 */
namespace Welnovel.Periphery.TDS2
{
    public class TdsCommandProxy {
        public TdsCommand Command { get; set; }
        public string Parameter { get; set; }
    }


    public class TdsCommandToUIProxy
    {
        public TdsCommandToUi Command { get; set; }
        public string Parameter { get; set; }
    }
}
