/*
 * A validation message made of a topic and a text.
 */
namespace Welnovel.Periphery.Pal
{
    public class PalValidationMessage
    {
        public string xNS { get; set; }

        public string Topic { get; set; }

        public string Message { get; set; }
    }
}
