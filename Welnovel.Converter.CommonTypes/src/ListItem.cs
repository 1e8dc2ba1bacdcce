/*
 * Name-and-value pair holding one property as two strings.
 */
namespace Welnovel.Converter.CommonTypes
{
    public class ListItem
    {
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
    }
}
