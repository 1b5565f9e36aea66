// Stand-in for Xamarin.Forms.Platform.WPF's FormsApplicationPage: the WPF window that hosts a
// Xamarin.Forms application. Without the real renderer platform it keeps the application as the
// current one and draws nothing of it.
using System.Windows;

namespace Xamarin.Forms.Platform.WPF
{
    public class FormsApplicationPage : Window
    {
        public void LoadApplication(Application application)
        {
            Application.Current = application;
        }
    }
}
