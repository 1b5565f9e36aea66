// Stand-in for the Windows API Code Pack shell package's CommonOpenFileDialog (the Windows shell's
// file and folder dialog, which exists only on Windows): only the members DuplicateFinder.WPF
// calls. With no shell dialog to show, ShowDialog answers Cancel and picks nothing.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }

        public bool Multiselect { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            return CommonFileDialogResult.Cancel;
        }
    }
}
