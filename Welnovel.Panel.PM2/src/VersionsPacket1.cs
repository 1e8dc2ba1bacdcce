/*
 * Gives the inherited VersionsPacket fields the packet identifier 0x59 through an explicit
 * IPacket<byte>.Id implementation.
 */
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    public class VersionsPacket1 : VersionsPacket, IPacket<byte>
    {
        private const byte Id = 0x59;

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }
    }
}
