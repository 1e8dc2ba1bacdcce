/*
 * Carries a vial's number and mode text as strings, plus a flag marking it fake.
 */
namespace Welnovel.Panel.Periphery.Common
{
    public struct VialInfo
    {
        public string Number { get; set; }
        public string ModeText { get; set; }
        public bool IsFake { get; set; }
    }
}
