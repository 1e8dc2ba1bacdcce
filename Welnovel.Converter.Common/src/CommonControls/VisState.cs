/*
 * Maps a T to a Visibility; contravariant T accepts base-type handlers.
 */
using System.Windows;

namespace Welnovel.Converter.Common.CommonControls
{
    public delegate Visibility VisState<in T>(T parameter);
}
