/*
 * Registers an attached HeaderStyle property that holds a Style on any UIElement and defaults to
 * null. SetHeaderStyle and GetHeaderStyle are the accessor pair that WPF looks up for
 * ExpanderCustom.HeaderStyle in XAML.
 */
using System.Windows;

namespace SolviTra
{
    public class ExpanderCustom : DependencyObject
    {
        public static readonly DependencyProperty HeaderStyleProperty;

        static ExpanderCustom()
        {

            HeaderStyleProperty = DependencyProperty.RegisterAttached("HeaderStyle", typeof(Style), typeof(ExpanderCustom), new FrameworkPropertyMetadata(null));
            
        }

        public static void SetHeaderStyle(UIElement element, Style value)
        {
            element.SetValue(HeaderStyleProperty, value);
        }

        public static Style GetHeaderStyle(UIElement element)
        {
            return (Style)element.GetValue(HeaderStyleProperty);
        }

     

    
    }
}
