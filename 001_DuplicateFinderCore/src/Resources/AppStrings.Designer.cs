namespace DuplicateFinder.Core.Resources {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    public class AppStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal AppStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DuplicateFinder.Resources.AppStrings", typeof(AppStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Algorithms_CalculateHashes_Full {
            get {
                return ResourceManager.GetString("Algorithms_CalculateHashes_Full", resourceCulture);
            }
        }
        
        public static string Algorithms_CalculateHashes_Medium {
            get {
                return ResourceManager.GetString("Algorithms_CalculateHashes_Medium", resourceCulture);
            }
        }
        
        public static string Algorithms_CalculateHashes_Small {
            get {
                return ResourceManager.GetString("Algorithms_CalculateHashes_Small", resourceCulture);
            }
        }
        
        public static string CleaningPage_ItemsSelectedForRemoval {
            get {
                return ResourceManager.GetString("CleaningPage_ItemsSelectedForRemoval", resourceCulture);
            }
        }
        
        public static string CleaningPage_OneItemSelectedForRemoval {
            get {
                return ResourceManager.GetString("CleaningPage_OneItemSelectedForRemoval", resourceCulture);
            }
        }
        
        public static string CleaningProgressView_AllDuplicatesDeleted {
            get {
                return ResourceManager.GetString("CleaningProgressView_AllDuplicatesDeleted", resourceCulture);
            }
        }
        
        public static string CleaningProgressView_Caption {
            get {
                return ResourceManager.GetString("CleaningProgressView_Caption", resourceCulture);
            }
        }
        
        public static string CleaningProgressView_ProgressText {
            get {
                return ResourceManager.GetString("CleaningProgressView_ProgressText", resourceCulture);
            }
        }
        
        public static string CleaningResultView_BuyCaption {
            get {
                return ResourceManager.GetString("CleaningResultView_BuyCaption", resourceCulture);
            }
        }
        
        public static string CleaningResultView_BuyDescription {
            get {
                return ResourceManager.GetString("CleaningResultView_BuyDescription", resourceCulture);
            }
        }
        
        public static string CleaningResultView_FileCleaned {
            get {
                return ResourceManager.GetString("CleaningResultView_FileCleaned", resourceCulture);
            }
        }
        
        public static string CleaningResultView_FilesCleaned {
            get {
                return ResourceManager.GetString("CleaningResultView_FilesCleaned", resourceCulture);
            }
        }
        
        public static string CleaningResultView_SizeCleaned {
            get {
                return ResourceManager.GetString("CleaningResultView_SizeCleaned", resourceCulture);
            }
        }
        
        public static string CleaningView_BtnClean {
            get {
                return ResourceManager.GetString("CleaningView_BtnClean", resourceCulture);
            }
        }
        
        public static string CleaningView_BtnForAllInFolder {
            get {
                return ResourceManager.GetString("CleaningView_BtnForAllInFolder", resourceCulture);
            }
        }
        
        public static string CleaningView_BtnMain_DescriptionCount {
            get {
                return ResourceManager.GetString("CleaningView_BtnMain_DescriptionCount", resourceCulture);
            }
        }
        
        public static string CleaningView_BtnMain_DescriptionEmpty {
            get {
                return ResourceManager.GetString("CleaningView_BtnMain_DescriptionEmpty", resourceCulture);
            }
        }
        
        public static string CleaningView_BtnMain_DescriptionSize {
            get {
                return ResourceManager.GetString("CleaningView_BtnMain_DescriptionSize", resourceCulture);
            }
        }
        
        public static string CleaningView_CheckBox_ApplyForAll_Tooltip {
            get {
                return ResourceManager.GetString("CleaningView_CheckBox_ApplyForAll_Tooltip", resourceCulture);
            }
        }
        
        public static string CleaningView_DuplicateDetailsCaption {
            get {
                return ResourceManager.GetString("CleaningView_DuplicateDetailsCaption", resourceCulture);
            }
        }
        
        public static string CleaningView_FileTypeFilter_ToolTip {
            get {
                return ResourceManager.GetString("CleaningView_FileTypeFilter_ToolTip", resourceCulture);
            }
        }
        
        public static string CleaningView_FileTypeFilter_ToolTip_NoneSelected {
            get {
                return ResourceManager.GetString("CleaningView_FileTypeFilter_ToolTip_NoneSelected", resourceCulture);
            }
        }
        
        public static string CleaningView_FileTypeFilter_ToolTip_Single {
            get {
                return ResourceManager.GetString("CleaningView_FileTypeFilter_ToolTip_Single", resourceCulture);
            }
        }
        
        public static string CleaningView_FilterAll {
            get {
                return ResourceManager.GetString("CleaningView_FilterAll", resourceCulture);
            }
        }
        
        public static string CleaningView_FoundDuplicates {
            get {
                return ResourceManager.GetString("CleaningView_FoundDuplicates", resourceCulture);
            }
        }
        
        public static string CleaningView_OpenFile_Tooltip {
            get {
                return ResourceManager.GetString("CleaningView_OpenFile_Tooltip", resourceCulture);
            }
        }
        
        public static string CleaningView_OpenPath_Tooltip_Format {
            get {
                return ResourceManager.GetString("CleaningView_OpenPath_Tooltip_Format", resourceCulture);
            }
        }
        
        public static string ExternalChecksView_Advertisement {
            get {
                return ResourceManager.GetString("ExternalChecksView_Advertisement", resourceCulture);
            }
        }
        
        public static string ExternalChecksView_Caption {
            get {
                return ResourceManager.GetString("ExternalChecksView_Caption", resourceCulture);
            }
        }
        
        public static string ExternalChecksView_Caption_AutoStartModule {
            get {
                return ResourceManager.GetString("ExternalChecksView_Caption_AutoStartModule", resourceCulture);
            }
        }
        
        public static string ExternalChecksView_Caption_TrashFileCleanerModule {
            get {
                return ResourceManager.GetString("ExternalChecksView_Caption_TrashFileCleanerModule", resourceCulture);
            }
        }
        
        public static string ExternalChecksView_Description_AutoStartModule {
            get {
                return ResourceManager.GetString("ExternalChecksView_Description_AutoStartModule", resourceCulture);
            }
        }
        
        public static string ExternalChecksView_Description_AutoStartModule_Single {
            get {
                return ResourceManager.GetString("ExternalChecksView_Description_AutoStartModule_Single", resourceCulture);
            }
        }
        
        public static string ExternalChecksView_Description_TrashFileCleanerModule {
            get {
                return ResourceManager.GetString("ExternalChecksView_Description_TrashFileCleanerModule", resourceCulture);
            }
        }
        
        public static string FileSystemHelper_Win_CalculatingPaths {
            get {
                return ResourceManager.GetString("FileSystemHelper_Win_CalculatingPaths", resourceCulture);
            }
        }
        
        public static string FileSystemHelper_Win_GetFileSizes {
            get {
                return ResourceManager.GetString("FileSystemHelper_Win_GetFileSizes", resourceCulture);
            }
        }
        
        public static string FileSystemHelper_Win_ReadingMFT {
            get {
                return ResourceManager.GetString("FileSystemHelper_Win_ReadingMFT", resourceCulture);
            }
        }
        
        public static string FileType_Audio {
            get {
                return ResourceManager.GetString("FileType_Audio", resourceCulture);
            }
        }
        
        public static string FileType_Document {
            get {
                return ResourceManager.GetString("FileType_Document", resourceCulture);
            }
        }
        
        public static string FileType_Other {
            get {
                return ResourceManager.GetString("FileType_Other", resourceCulture);
            }
        }
        
        public static string FileType_Picture {
            get {
                return ResourceManager.GetString("FileType_Picture", resourceCulture);
            }
        }
        
        public static string FileType_Video {
            get {
                return ResourceManager.GetString("FileType_Video", resourceCulture);
            }
        }
        
        public static string General_Back {
            get {
                return ResourceManager.GetString("General_Back", resourceCulture);
            }
        }
        
        public static string General_Cancel {
            get {
                return ResourceManager.GetString("General_Cancel", resourceCulture);
            }
        }
        
        public static string General_Canceling {
            get {
                return ResourceManager.GetString("General_Canceling", resourceCulture);
            }
        }
        
        public static string General_Close {
            get {
                return ResourceManager.GetString("General_Close", resourceCulture);
            }
        }
        
        public static string General_Continue {
            get {
                return ResourceManager.GetString("General_Continue", resourceCulture);
            }
        }
        
        public static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }
        
        public static string ProgressView_Caption {
            get {
                return ResourceManager.GetString("ProgressView_Caption", resourceCulture);
            }
        }
        
        public static string ResultView_Buy {
            get {
                return ResourceManager.GetString("ResultView_Buy", resourceCulture);
            }
        }
        
        public static string ResultView_Caption {
            get {
                return ResourceManager.GetString("ResultView_Caption", resourceCulture);
            }
        }
        
        public static string ResultView_DuplicatesFound {
            get {
                return ResourceManager.GetString("ResultView_DuplicatesFound", resourceCulture);
            }
        }
        
        public static string ResultView_FilesSearched {
            get {
                return ResourceManager.GetString("ResultView_FilesSearched", resourceCulture);
            }
        }
        
        public static string ResultView_NoDuplicatesFound {
            get {
                return ResourceManager.GetString("ResultView_NoDuplicatesFound", resourceCulture);
            }
        }
        
        public static string StartView_Caption {
            get {
                return ResourceManager.GetString("StartView_Caption", resourceCulture);
            }
        }
        
        public static string StartView_Description {
            get {
                return ResourceManager.GetString("StartView_Description", resourceCulture);
            }
        }
        
        public static string StartView_Description2 {
            get {
                return ResourceManager.GetString("StartView_Description2", resourceCulture);
            }
        }
        
        public static string UpdatePage_DownloadProgress {
            get {
                return ResourceManager.GetString("UpdatePage_DownloadProgress", resourceCulture);
            }
        }
        
        public static string UpdateView_DownloadComplete {
            get {
                return ResourceManager.GetString("UpdateView_DownloadComplete", resourceCulture);
            }
        }
        
        public static string UpdateView_Downloading {
            get {
                return ResourceManager.GetString("UpdateView_Downloading", resourceCulture);
            }
        }
        
        public static string UpdateView_DownloadNow {
            get {
                return ResourceManager.GetString("UpdateView_DownloadNow", resourceCulture);
            }
        }
        
        public static string UpdateView_InstallUpdate {
            get {
                return ResourceManager.GetString("UpdateView_InstallUpdate", resourceCulture);
            }
        }
        
        public static string UpdateView_SearchingUpdate {
            get {
                return ResourceManager.GetString("UpdateView_SearchingUpdate", resourceCulture);
            }
        }
        
        public static string UpdateView_UpdateFound {
            get {
                return ResourceManager.GetString("UpdateView_UpdateFound", resourceCulture);
            }
        }
    }
}
