/*
 * A Channel3D that also carries fixed channel positions and widths as float arrays. The two
 * setters convert from double element by element, and a null argument clears the matching array.
 */
namespace Welnovel.Analytic31.CommonClasses.PDA
{
    public class FixChannel3D : Channel3D
    {
        public float[] FixChannels { get; set; }

        public float[] FixChannelWidths { get; set; }

        public void SetFixChannels(double[] mus)
        {
            if (mus == null)
            {
                FixChannels = null;
                return;
            }

            FixChannels = new float[mus.Length];
            for (var i = 0; i < mus.Length; i++)
            {
                FixChannels[i] = (float)mus[i];
            }
        }

        public void SetFixChannelWidths(double[] mus)
        {
            if (mus == null)
            {
                FixChannelWidths = null;
                return;
            }

            FixChannelWidths = new float[mus.Length];
            for (var i = 0; i < mus.Length; i++)
            {
                FixChannelWidths[i] = (float)mus[i];
            }
        }
    }
}
