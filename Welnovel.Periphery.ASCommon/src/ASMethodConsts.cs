/*
 * Holds constant defaults; DefaultId is the string id "default".
 */
namespace Welnovel.Periphery.ASCommon
{
    public static class ASMethodConsts
    {
#region Значения по умолчанию

        public const string DefaultId = "default";

#endregion
    }
}
