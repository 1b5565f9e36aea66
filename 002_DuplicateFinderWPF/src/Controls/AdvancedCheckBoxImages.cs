namespace DuplicateFinder.WPF.Controls
{
    /// <summary>
    /// AdvancedCheckBox.Images under a name XAML can write (XAML has no nested types), so a check
    /// box's images can be given in markup.
    /// </summary>
    public class AdvancedCheckBoxImages : AdvancedCheckBox.Images
    {
    }
}
