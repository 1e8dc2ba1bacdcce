/*
 * Pairs a name with a path as two settable strings, both null until set.
 */
namespace Browser
{
    public class Revision
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }
}
