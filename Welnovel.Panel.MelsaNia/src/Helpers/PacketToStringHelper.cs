/*
 * Builds a readable multi-line dump of a packet for logs: its type name and every public readable
 * property with its current value, set between two separator lines.
 */
using System.Linq;
using System.Text;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    internal static class PacketToStringHelper
    {
        public static string ToStringEx(this IPacket packet)
        {
            var type = packet.GetType();
            var propertyInfos = type.GetProperties().Where(p => p.CanRead);
            var builder = new StringBuilder();
            builder.AppendLine();
            builder.AppendLine(@"!///--------------------------------------------");
            builder.AppendLine($@"Packet : {type.Name}");
            foreach (var propertyInfo in propertyInfos)
            {
                // GetValue invokes each getter, so one getter that throws aborts the whole dump.
                builder.AppendLine($"{propertyInfo.Name} = {propertyInfo.GetValue(packet, null)}");
            }
            builder.AppendLine(@"!///--------------------------------------------");
            return builder.ToString();
        }
    }
}
