using System.Windows;
using System.Windows.Controls;

namespace SolviTra
{
    /// <summary>
    /// Internal, so code outside this assembly cannot call these accessors.
    /// </summary>
    internal class CheckBoxProperties : DependencyObject
    {
        /// <summary>
        /// The template, null by default, supplies the check icon drawn for a checked box.
        /// </summary>
        public static readonly DependencyProperty CheckIconProperty =
        DependencyProperty.RegisterAttached("CheckIcon", typeof(DataTemplate),
        typeof(CheckBoxProperties), new FrameworkPropertyMetadata(null));

        public static void SetCheckIcon(UIElement element, DataTemplate value)
        {
            element.SetValue(CheckIconProperty, value);
        }

        public static DataTemplate GetCheckIcon(UIElement element)
        {
            return (DataTemplate)element.GetValue(CheckIconProperty);
        }

    }
}
