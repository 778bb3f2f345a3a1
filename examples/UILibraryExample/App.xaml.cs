using System.Windows;

namespace UILibraryExample
{
    public partial class App : Application
    {
    }
}
