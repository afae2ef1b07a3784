using System.Windows;
using System.Windows.Controls;

namespace SolviTra
{
    /// <summary>
    /// Holder for one attached property; the expander template reads its value to style the header.
    /// </summary>
    public class ExpanderCustom : DependencyObject
    {
        /// <summary>
        /// A null default leaves the header with whatever style the template applies without it.
        /// </summary>
        public static readonly DependencyProperty HeaderStyleProperty =
        DependencyProperty.RegisterAttached("HeaderStyle", typeof(Style),
        typeof(ExpanderCustom), new FrameworkPropertyMetadata(null));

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
