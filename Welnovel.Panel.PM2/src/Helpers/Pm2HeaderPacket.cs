/*
 * The header written before each packet body: a length byte followed by the packet Id, except that
 * answer packets carry only the Id.
 */
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Helpers
{
    public class Pm2HeaderPacket : HeaderPacket<byte>
    {
        public override void Serialize(Wrapper wrapper)
        {
            //if not answer packet
            if (Id != (byte)DataId.Answer)
            {                
                wrapper.AsByte<byte>(() => Length, b => Length = b);
            }
            wrapper.AsByte<byte>(() => Id, b => Id = b);
        }
    }
}
