// Stand-in for Xamarin.Forms.Platform.WPF's Forms class (the WPF renderer platform, which no
// registry serves here). The real Init installs the WPF platform services; this one only sets the
// desktop idiom, which is all it can do without that platform.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init()
        {
            Device.SetIdiom(TargetIdiom.Desktop);
        }
    }
}
