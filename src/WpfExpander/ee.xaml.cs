/*
 * A window that, when constructed, loads a small inline HTML page embedding an autoplaying Flash
 * video into the wb browser control. It closes itself as soon as it is hidden.
 */
using System.Windows;
using System.Windows.Controls;

namespace WpfExpander
{
    /// <summary>
    /// Interaction logic for ee.xaml
    /// </summary>
    public partial class ee : Window
    {
        public ee()
        {
            InitializeComponent();

            // Write the HTML code to embed
            
            string str_html=
                "<html><body>" +
                "<object width=\"960\" height=\"745\">" +
                    "<param name=\"movie\" value=\"http://www.youtube.com/v/OQSNhk5ICTI?autoplay=1\"></param>" +
                    "<embed src=\"http://www.youtube.com/v/OQSNhk5ICTI?autoplay=1\"type=\"application/x-shockwave-flash\"width=\"960\" " +
                    "height=\"745\"></embed>" +
                "</object>" + 
                "</body></html>";
            
            // Embed
            wb.NavigateToString(str_html);
            // Hiding is treated as closing, so the page is not kept running inside a hidden
            // window.
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(ee_IsVisibleChanged);
        }

        void ee_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds the new IsVisible value; false means the window has just been hidden.
            if (!(bool)e.NewValue)
            {
                Close();
            }
        }
    }
}
