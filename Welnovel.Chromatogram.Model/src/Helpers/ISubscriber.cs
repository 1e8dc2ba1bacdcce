/*
 * Contravariant message handler, so a base-type subscriber also accepts derived messages.
 */
namespace Welnovel.Chromatogram.Model.Helpers
{
    public interface ISubscriber<in TMessage>
    {
        void HandleMessage(TMessage message);
    }
}
