/*
 * Pairs a command kind with an untyped payload that readers cast according to Id.
 */
namespace Welnovel.Periphery.ASCommon.Helpers
{
    public class ASUIData
    {
        public ASUICommand Id { get; set; }
        public object Data { get; set; }
    }    
    
}
