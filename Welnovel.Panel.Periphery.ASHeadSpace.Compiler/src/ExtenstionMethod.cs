/*
 * Converts a byte to the Reg type and returns that value's ToString text.
 */
namespace Welnovel.Panel.Periphery.ASHeadSpace {
    public static class ExtenstionMethod {
        public static string ToReg(this byte value) {
            return ((Reg)value).ToString();
        }
    }
}
