// Stand-in for Xamarin.Forms.Platform.WPF's Forms class (the WPF renderer platform, which no
// registry serves here). The real Init installs the WPF platform services; this one only marks the
// platform as started for a desktop idiom, which is all it can do without that platform.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init()
        {
            if (IsInitialized)
                return;
            Device.SetIdiom(TargetIdiom.Desktop);
            IsInitialized = true;
        }
    }
}
