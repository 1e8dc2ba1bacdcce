/*
 * Frames every packet with a 0xff lead byte, then Length, then Id; on read, the lead byte lands in
 * a local and is dropped.
 */
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.UsrManagement
{
    public class UsrHeaderPacket : HeaderPacket<byte>
    {
        public override void Serialize(Wrapper wrapper)
        {
            byte head = 0xff;
            wrapper.AsByte(() => head, b => head = b);
            wrapper.AsByte(() => Length, b => Length = b);
            wrapper.AsByte(() => Id, b => Id = b);
        }
    }
}
