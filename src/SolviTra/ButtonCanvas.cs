/*
 * Defines five WPF attached properties so that any UIElement can carry a separate content element
 * for each of its normal, mouse-over, pressed and disabled states, plus a canvas width. The static
 * constructor registers all five. Each Set/Get pair wraps SetValue and GetValue on the element it
 * is given and casts the stored object back to the registered type. The content properties default
 * to null and the width defaults to 0.0.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolviTra
{
    /// <summary>
    /// Only static members are declared, so the class keeps no per-instance state; it serves as the
    /// owner type of the registrations.
    /// </summary>
    public class ButtonCanvas: DependencyObject
    {
        public static readonly DependencyProperty ContentNormalProperty; //TLP:IGNORE
        public static readonly DependencyProperty ContentOverProperty; //TLP:IGNORE
        public static readonly DependencyProperty ContentPressedProperty; //TLP:IGNORE
        public static readonly DependencyProperty ContentDisabledProperty; //TLP:IGNORE
        public static readonly DependencyProperty CanvasWidthProperty; //TLP:IGNORE

        static ButtonCanvas()
        {
            // The registered names must match the Set/Get method suffixes, because XAML resolves
            // ButtonCanvas.ContentNormal through the static SetContentNormal and GetContentNormal
            // pair.
            ContentNormalProperty = DependencyProperty.RegisterAttached("ContentNormal", typeof(FrameworkElement), typeof(ButtonCanvas), new FrameworkPropertyMetadata(null));
            ContentOverProperty = DependencyProperty.RegisterAttached("ContentOver", typeof(FrameworkElement), typeof(ButtonCanvas), new FrameworkPropertyMetadata(null));
            // The Pressed and Disabled properties use UIPropertyMetadata where the others use
            // FrameworkPropertyMetadata. With no flags passed, both kinds of metadata only supply
            // the null default.
            ContentPressedProperty = //TLP:IGNORE
                DependencyProperty.RegisterAttached("ContentPressed", //TLP:IGNORE
                typeof(FrameworkElement), //TLP:IGNORE
                typeof(ButtonCanvas), //TLP:IGNORE
                new UIPropertyMetadata(null)); //TLP:IGNORE
            ContentDisabledProperty = DependencyProperty.RegisterAttached("ContentDisabled", typeof(FrameworkElement), typeof(ButtonCanvas), new UIPropertyMetadata(null));
            // The default is written as 0.0 because the property type is double. A boxed int 0
            // would not match that type, and WPF rejects such a default when the property is
            // registered.
            CanvasWidthProperty = DependencyProperty.RegisterAttached("CanvasWidth", typeof(double), typeof(ButtonCanvas), new UIPropertyMetadata(0.0));

        }
        public static void SetContentNormal(UIElement element, FrameworkElement value)
        {
            element.SetValue(ContentNormalProperty, value); //TLP:IGNORE
        }
        public static FrameworkElement GetContentNormal(UIElement element)
        {
            // If the property has never been set, GetValue returns the null default and the cast
            // passes null through.
            return (FrameworkElement)element.GetValue(ContentNormalProperty); //TLP:IGNORE
        }
        public static void SetContentOver(UIElement element, FrameworkElement value)
        {
            element.SetValue(ContentOverProperty, value); //TLP:IGNORE
        }
        public static FrameworkElement GetContentOver(UIElement element)
        {
            return (FrameworkElement)element.GetValue(ContentOverProperty); //TLP:IGNORE
        }
        public static void SetContentPressed(UIElement element, FrameworkElement value)
        {
            element.SetValue(ContentPressedProperty, value); //TLP:IGNORE
        }
        public static FrameworkElement GetContentPressed(UIElement element)
        {
            return (FrameworkElement)element.GetValue(ContentPressedProperty); //TLP:IGNORE
        }
        public static void SetContentDisabled(UIElement element, FrameworkElement value)
        {
            element.SetValue(ContentDisabledProperty, value); //TLP:IGNORE
        }
        public static FrameworkElement GetContentDisabled(UIElement element)
        {
            return (FrameworkElement)element.GetValue(ContentDisabledProperty); //TLP:IGNORE
        }
        public static void SetCanvasWidth(UIElement element, double value)
        {
            element.SetValue(CanvasWidthProperty, value); //TLP:IGNORE
        }
        public static double GetCanvasWidth(UIElement element)
        {
            // The unbox only ever meets a double, because SetValue refuses values of other types
            // for a property registered as double.
            return (double)element.GetValue(CanvasWidthProperty); //TLP:IGNORE
        }

    }
}
