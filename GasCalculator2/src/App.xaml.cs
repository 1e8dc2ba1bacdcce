using System.Windows;

namespace GasCalculator2
{
    public partial class App : Application
    {
    }
}
