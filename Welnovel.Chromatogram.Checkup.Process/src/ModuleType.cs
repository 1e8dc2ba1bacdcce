/*
 * Module kinds read through ICheckupSettings.ModuleType. Values are numbered 0 to 17 in
 * declaration order, so inserting or reordering members changes every later number.
 */
namespace Welnovel.Chromatogram.Checkup.Process
{
	using System.ComponentModel;

    [TypeConverter(typeof(Helpers.ResourceEnumConverter))]
    public enum ModuleType
    {
        Pid12EzdPfd,
        PidEzdPfd,
        EzdTid,
        Fid,
        Dtp,
        PidDtp,
        Pid12,
        Pid,
        Dtp12,
        PidTidEzd,
        PidFid,
        FidDtp,
        External,
        Pid12Dtp12,
        PfdDtp,
        Ezd12,
        EzdFid,
        PfdFid
    }
}
