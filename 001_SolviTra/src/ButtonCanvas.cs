using System.Windows;
using System.Windows.Controls;

namespace SolviTra
{
    /// <summary>
    /// Attached properties only; the class is never instantiated for use. Each value goes on the
    /// target element, and a button template reads it to pick content for one visual state.
    /// </summary>
    public class ButtonCanvas : DependencyObject
    {
        /// <summary>
        /// Default null means no content for the normal state unless a value is set on the element.
        /// </summary>
        public static readonly DependencyProperty ContentNormalProperty =
        DependencyProperty.RegisterAttached("ContentNormal", typeof(FrameworkElement),
        typeof(ButtonCanvas), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Content for the hovered state, null by default like the other state slots.
        /// </summary>
        public static readonly DependencyProperty ContentOverProperty =
        DependencyProperty.RegisterAttached("ContentOver", typeof(FrameworkElement),
        typeof(ButtonCanvas), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Content for the pressed state. The metadata type differs from the first two slots, but
        /// every slot has the same null default.
        /// </summary>
        public static readonly DependencyProperty ContentPressedProperty =
        DependencyProperty.RegisterAttached("ContentPressed", typeof(FrameworkElement),
        typeof(ButtonCanvas), new UIPropertyMetadata(null));

        /// <summary>
        /// Content for the disabled state, null by default.
        /// </summary>
        public static readonly DependencyProperty ContentDisabledProperty =
        DependencyProperty.RegisterAttached("ContentDisabled", typeof(FrameworkElement),
        typeof(ButtonCanvas), new UIPropertyMetadata(null));

        public static readonly DependencyProperty CanvasWidthProperty =
        DependencyProperty.RegisterAttached("CanvasWidth", typeof(double),
        typeof(ButtonCanvas), new UIPropertyMetadata(null));


        /// <summary>
        /// The same FrameworkElement instance can have only one visual parent, so sharing one value
        /// across several buttons can conflict.
        /// </summary>
        public static void SetContentNormal(UIElement element, FrameworkElement value)
        {
            element.SetValue(ContentNormalProperty, value);
        }

        /// <summary>
        /// Returns null when nothing was set on the element.
        /// </summary>
        public static FrameworkElement GetContentNormal(UIElement element)
        {
            return (FrameworkElement)element.GetValue(ContentNormalProperty);
        }


        public static void SetContentOver(UIElement element, FrameworkElement value)
        {
            element.SetValue(ContentOverProperty, value);
        }

        public static FrameworkElement GetContentOver(UIElement element)
        {
            return (FrameworkElement)element.GetValue(ContentOverProperty);
        }


        public static void SetContentPressed(UIElement element, FrameworkElement value)
        {
            element.SetValue(ContentPressedProperty, value);
        }

        public static FrameworkElement GetContentPressed(UIElement element)
        {
            return (FrameworkElement)element.GetValue(ContentPressedProperty);
        }


        public static void SetContentDisabled(UIElement element, FrameworkElement value)
        {
            element.SetValue(ContentDisabledProperty, value);
        }

        public static FrameworkElement GetContentDisabled(UIElement element)
        {
            return (FrameworkElement)element.GetValue(ContentDisabledProperty);
        }


        public static void SetCanvasWidth(UIElement element, double value)
        {
            element.SetValue(CanvasWidthProperty, value);
        }

        public static double GetCanvasWidth(UIElement element)
        {
            return (double)element.GetValue(CanvasWidthProperty);
        }

    }
}
