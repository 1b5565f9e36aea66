namespace DuplicateFinder.Core.IoC
{
    /// <summary>
    /// Same values as the shell dialog's result.
    /// </summary>
    public enum DialogResult { None = 0, OK = 1, Cancel = 2 }

    public interface IFolderPicker
    {
        DialogResult ShowDialog();
        string GetSelectedFolder();
    }
}
