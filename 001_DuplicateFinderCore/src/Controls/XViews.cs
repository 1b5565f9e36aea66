using Xamarin.Forms;

namespace DuplicateFinder.Core.Controls
{
    /// <summary>
    /// The states of a three-state mark; the names are those of the WPF control's visual states.
    /// </summary>
    public enum SelectionStates { Selected, UnSelected, PartiallySelected }

    /// <summary>
    /// An image sized for the display's DPI by the WPF head.
    /// </summary>
    public class XDPIAwareImage : Image
    {
    }

    /// <summary>
    /// The window's own title bar (move, maximise, close), drawn by the WPF head.
    /// </summary>
    public class XDesktopWindowTitleBar : View
    {
    }

    /// <summary>
    /// A three-state mark, drawn by the WPF head.
    /// </summary>
    public class XTrippleStateControl : View
    {
    }
}
