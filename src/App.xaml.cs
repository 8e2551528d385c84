using System.Windows;

namespace app1synevia
{
    public partial class App : Application
    {
    }
}
