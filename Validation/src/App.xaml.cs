using System.Windows;

namespace Validation
{
    public partial class App : Application
    {
    }
}
