/*
 * Holds one lazily created MyComputerPresenter and a Projects collection that only this class can
 * assign.
 */
using Welnovel.Converter.Common.CommonControls;
using Welnovel.Converter.CommonTypes.Visual;

namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    internal static class ComputerPresenter
    {
        private static MyComputerPresenter _myComputerPresenter;

        public static MyComputerPresenter Current
        {
            get
            {
                // The first read of Current creates the presenter, and later reads return that
                // same instance.
                return _myComputerPresenter ?? (_myComputerPresenter = new MyComputerPresenter());
            }
        }

        public static CompositeCollection<ProjectPresenter> Projects { get; private set; }
    }
}
