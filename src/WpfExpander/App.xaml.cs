using System.Windows;

namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
          
        
    }
}
