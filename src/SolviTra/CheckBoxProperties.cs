/*
 * Registers a single attached property, CheckIcon, which stores a DataTemplate on any UIElement
 * and defaults to null. The static Set/Get pair is what XAML calls when markup writes
 * CheckBoxProperties.CheckIcon.
 */
using System.Windows;

namespace SolviTra
{
    class CheckBoxProperties: DependencyObject //TLP:IGNORE
    {
        public static readonly DependencyProperty CheckIconProperty; //TLP:IGNORE

        static CheckBoxProperties()
        {
            CheckIconProperty = DependencyProperty.RegisterAttached("CheckIcon", typeof(DataTemplate), typeof(CheckBoxProperties), new FrameworkPropertyMetadata(null)); //TLP:IGNORE
        }

        public static void SetCheckIcon(UIElement element, DataTemplate value) //TLP:IGNORE
        {
            element.SetValue(CheckIconProperty, value); //TLP:IGNORE
        }

        public static DataTemplate GetCheckIcon(UIElement element) //TLP:IGNORE
        {
            return (DataTemplate)element.GetValue(CheckIconProperty); //TLP:IGNORE
        }
    }
}
