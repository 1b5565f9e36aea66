// Stand-in for DevComponents.DotNetBar's ButtonX, a commercial control library that no registry
// serves: a plain Windows Forms button with the two style members the tool window sets.
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eButtonColor
    {
        Blue
    }

    public enum eDotNetBarStyle
    {
        StyleManagerControlled
    }

    public class ButtonX : Button
    {
        public eButtonColor ColorTable { get; set; }

        public eDotNetBarStyle Style { get; set; }
    }
}
