/*
 * Code-behind for the StartUp window, whose constructor only loads its XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace WpfExpander
{
    public partial class StartUp : Window
    {
       
        public StartUp()
        {
            InitializeComponent();
           
        }
    }
}
