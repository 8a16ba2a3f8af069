using System.Windows;

namespace BasicTrigGraph
{
    public partial class App : Application
    {
    }
}
