/*
 * Exposes a string Source dependency property, with no default and so null until set, for the
 * control's markup to use; the code here only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DuplicateFinder.WPF.Controls
{
    public partial class AdvancedImage : UserControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(string), typeof(AdvancedImage));

        public string Source
        {
            get
            {
                return (string)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        public AdvancedImage()
        {
            InitializeComponent();
        }
    }
}
