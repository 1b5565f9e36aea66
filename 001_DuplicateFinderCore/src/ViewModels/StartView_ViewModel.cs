/*
 * Starts a duplicate search from the start screen, either with a folder chosen in the platform's
 * folder picker or with a path from a drop event. Both are handed to the app's
 * StartDuplicateSearch.
 */
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.IoC;
using Xamarin.Forms;

namespace DuplicateFinder.Core.ViewModels
{
    public class StartView_ViewModel
    {
        public Command BtnClickCommand { get; private set; }

        public StartView_ViewModel()
        {
            BtnClickCommand = new Command(BtnClicked);

            //Beim Drag and Drop muss die Ansicht gewechselt werden 
            UIEventAggregator.DropWithValidPath += DragDropOverOpenFolder;
        }

        private void DragDropOverOpenFolder(object sender, string e)
        {
            ((App)Application.Current).StartDuplicateSearch(e);
        }

        public void BtnClicked()
        {
            IFolderPicker picker = DependencyService.Get<IFolderPicker>();
            string folderPath = "";

            var pickerResult = picker.ShowDialog();

            // Any result other than OK leaves the start view as it is.
            if (pickerResult == IoC.DialogResult.OK)
            {
                folderPath = picker.GetSelectedFolder();
                ((App)Application.Current).StartDuplicateSearch(folderPath);
            }
        }

    }
}
