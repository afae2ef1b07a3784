/*
 * Starts a WPF application on an STA thread, loading ExampleWindow's XAML and running it as the
 * main window.
 */
using System;
using System.Windows;

namespace SolviTraExample
{
    // Shows ExampleWindow.xaml, SolviTra's example.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            ExampleWindow window = new ExampleWindow();
            window.InitializeComponent();
            new Application().Run(window);
        }
    }
}
