/*
 * Declares a callback type taking one untyped argument and returning nothing.
 */
using System.Windows;

namespace Welnovel.Chromatogram.Project
{
    public delegate void AsyncRunerDelegate(object value);
}
