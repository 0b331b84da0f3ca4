namespace CapPerformer.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CapPerformer.Properties.Resources", typeof(Resources).Assembly);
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

        public static System.Drawing.Bitmap about_main {
            get {
                object obj = ResourceManager.GetObject("about_main", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static string AboutProgram {
            get {
                return ResourceManager.GetString("AboutProgram", resourceCulture);
            }
        }

        public static string AccessPath {
            get {
                return ResourceManager.GetString("AccessPath", resourceCulture);
            }
        }

        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        public static string ChooseCorrectFolderNameRight {
            get {
                return ResourceManager.GetString("ChooseCorrectFolderNameRight", resourceCulture);
            }
        }

        public static string ChooseCorrectNameRight {
            get {
                return ResourceManager.GetString("ChooseCorrectNameRight", resourceCulture);
            }
        }

        public static string ChooseFolderForNewCap {
            get {
                return ResourceManager.GetString("ChooseFolderForNewCap", resourceCulture);
            }
        }

        public static string ChooseFolderWithCollection {
            get {
                return ResourceManager.GetString("ChooseFolderWithCollection", resourceCulture);
            }
        }

        public static string ChooseScan {
            get {
                return ResourceManager.GetString("ChooseScan", resourceCulture);
            }
        }

        public static string Collection {
            get {
                return ResourceManager.GetString("Collection", resourceCulture);
            }
        }

        public static string CommentExampleTextOnEdge {
            get {
                return ResourceManager.GetString("CommentExampleTextOnEdge", resourceCulture);
            }
        }

        public static string ConnectWithWebsite {
            get {
                return ResourceManager.GetString("ConnectWithWebsite", resourceCulture);
            }
        }

        public static string Cork {
            get {
                return ResourceManager.GetString("Cork", resourceCulture);
            }
        }

        public static string CorrectPhotoNotChosen {
            get {
                return ResourceManager.GetString("CorrectPhotoNotChosen", resourceCulture);
            }
        }

        public static string CorrectPhotoNotChosenErrorOccured {
            get {
                return ResourceManager.GetString("CorrectPhotoNotChosenErrorOccured", resourceCulture);
            }
        }

        public static string Deleted {
            get {
                return ResourceManager.GetString("Deleted", resourceCulture);
            }
        }

        public static string DoYouReallyWantToDelete {
            get {
                return ResourceManager.GetString("DoYouReallyWantToDelete", resourceCulture);
            }
        }

        public static string ErrorDuringSortingOccured {
            get {
                return ResourceManager.GetString("ErrorDuringSortingOccured", resourceCulture);
            }
        }

        public static string ErrorWhileCreatingClient {
            get {
                return ResourceManager.GetString("ErrorWhileCreatingClient", resourceCulture);
            }
        }

        public static string ErrorWhileCreatingDifference {
            get {
                return ResourceManager.GetString("ErrorWhileCreatingDifference", resourceCulture);
            }
        }

        public static string ErrorWhileCreatingListOfCaps {
            get {
                return ResourceManager.GetString("ErrorWhileCreatingListOfCaps", resourceCulture);
            }
        }

        public static string ErrorWhileGettingListOfCapsFromServer {
            get {
                return ResourceManager.GetString("ErrorWhileGettingListOfCapsFromServer", resourceCulture);
            }
        }

        public static string ErrorWhileLoadingPhoto {
            get {
                return ResourceManager.GetString("ErrorWhileLoadingPhoto", resourceCulture);
            }
        }

        public static string ErrorWhileLoadingPhotosFromCatalog {
            get {
                return ResourceManager.GetString("ErrorWhileLoadingPhotosFromCatalog", resourceCulture);
            }
        }

        public static string ErrorWhileProcessingDataOnServer {
            get {
                return ResourceManager.GetString("ErrorWhileProcessingDataOnServer", resourceCulture);
            }
        }

        public static string ErrorWhileSending {
            get {
                return ResourceManager.GetString("ErrorWhileSending", resourceCulture);
            }
        }

        public static string ErrorWhileSendingInformationAboutCatalogs {
            get {
                return ResourceManager.GetString("ErrorWhileSendingInformationAboutCatalogs", resourceCulture);
            }
        }

        public static string ErrorWhileUpdatingCatalogsOnTheServer {
            get {
                return ResourceManager.GetString("ErrorWhileUpdatingCatalogsOnTheServer", resourceCulture);
            }
        }

        public static string ErrorWhileUpdatingWebsiteInformation {
            get {
                return ResourceManager.GetString("ErrorWhileUpdatingWebsiteInformation", resourceCulture);
            }
        }

        public static string EstablishingConnectionWait {
            get {
                return ResourceManager.GetString("EstablishingConnectionWait", resourceCulture);
            }
        }

        public static System.Drawing.Icon favicon {
            get {
                object obj = ResourceManager.GetObject("favicon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        public static string FileAlreadyExists {
            get {
                return ResourceManager.GetString("FileAlreadyExists", resourceCulture);
            }
        }

        public static string FileNameChanged {
            get {
                return ResourceManager.GetString("FileNameChanged", resourceCulture);
            }
        }

        public static string FileNameNotChanged {
            get {
                return ResourceManager.GetString("FileNameNotChanged", resourceCulture);
            }
        }

        public static string FolderAlreadyExists {
            get {
                return ResourceManager.GetString("FolderAlreadyExists", resourceCulture);
            }
        }

        public static string FolderName {
            get {
                return ResourceManager.GetString("FolderName", resourceCulture);
            }
        }

        public static string FolderOrFileNameMustConsistsOf {
            get {
                return ResourceManager.GetString("FolderOrFileNameMustConsistsOf", resourceCulture);
            }
        }

        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }

        public static string ImageSize {
            get {
                return ResourceManager.GetString("ImageSize", resourceCulture);
            }
        }

        public static string IncorrectWebsiteAddress {
            get {
                return ResourceManager.GetString("IncorrectWebsiteAddress", resourceCulture);
            }
        }

        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }

        public static string IsCapCorklined {
            get {
                return ResourceManager.GetString("IsCapCorklined", resourceCulture);
            }
        }

        public static string IsCapLargerThanNormal {
            get {
                return ResourceManager.GetString("IsCapLargerThanNormal", resourceCulture);
            }
        }

        public static string IsCapUnbottled {
            get {
                return ResourceManager.GetString("IsCapUnbottled", resourceCulture);
            }
        }

        public static string LastSelectedFolderNotFoundChooseNew {
            get {
                return ResourceManager.GetString("LastSelectedFolderNotFoundChooseNew", resourceCulture);
            }
        }

        public static string Level {
            get {
                return ResourceManager.GetString("Level", resourceCulture);
            }
        }

        public static string ListOfCapsDeletedOnServer {
            get {
                return ResourceManager.GetString("ListOfCapsDeletedOnServer", resourceCulture);
            }
        }

        public static string ListOfCapsSentToServer {
            get {
                return ResourceManager.GetString("ListOfCapsSentToServer", resourceCulture);
            }
        }

        public static string LoadedPhoto {
            get {
                return ResourceManager.GetString("LoadedPhoto", resourceCulture);
            }
        }

        public static string LoadingDataFromServer {
            get {
                return ResourceManager.GetString("LoadingDataFromServer", resourceCulture);
            }
        }

        public static string LoadingFilesFromFolder {
            get {
                return ResourceManager.GetString("LoadingFilesFromFolder", resourceCulture);
            }
        }

        public static string LoadingPhoto {
            get {
                return ResourceManager.GetString("LoadingPhoto", resourceCulture);
            }
        }

        public static string New {
            get {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }

        public static string NewFolder {
            get {
                return ResourceManager.GetString("NewFolder", resourceCulture);
            }
        }

        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }

        public static System.Drawing.Icon no {
            get {
                object obj = ResourceManager.GetObject("no", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        public static string NotEnaughPermissionToDelete {
            get {
                return ResourceManager.GetString("NotEnaughPermissionToDelete", resourceCulture);
            }
        }

        public static string NoTxt {
            get {
                return ResourceManager.GetString("NoTxt", resourceCulture);
            }
        }

        public static System.Drawing.Icon ok {
            get {
                object obj = ResourceManager.GetObject("ok", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }

        public static string PhotoWasNotSaved {
            get {
                return ResourceManager.GetString("PhotoWasNotSaved", resourceCulture);
            }
        }

        public static string Previous {
            get {
                return ResourceManager.GetString("Previous", resourceCulture);
            }
        }

        public static string ProcessingNumberOutOfNumberRecognizedCaps {
            get {
                return ResourceManager.GetString("ProcessingNumberOutOfNumberRecognizedCaps", resourceCulture);
            }
        }

        public static string ProgramAcceleratingProcessingOfScans {
            get {
                return ResourceManager.GetString("ProgramAcceleratingProcessingOfScans", resourceCulture);
            }
        }

        public static System.Drawing.Bitmap question_mark_large {
            get {
                object obj = ResourceManager.GetObject("question_mark_large", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static string RadiusOfCapOnScan {
            get {
                return ResourceManager.GetString("RadiusOfCapOnScan", resourceCulture);
            }
        }

        public static string RecentlyEditedFolderDoesNotExist {
            get {
                return ResourceManager.GetString("RecentlyEditedFolderDoesNotExist", resourceCulture);
            }
        }

        public static string RefreshingCatalogsDataPleaseWait {
            get {
                return ResourceManager.GetString("RefreshingCatalogsDataPleaseWait", resourceCulture);
            }
        }

        public static string RefreshingInformationAboutFilesOnComputerWait {
            get {
                return ResourceManager.GetString("RefreshingInformationAboutFilesOnComputerWait", resourceCulture);
            }
        }

        public static string RestAccessPoint {
            get {
                return ResourceManager.GetString("RestAccessPoint", resourceCulture);
            }
        }

        public static string RootFolder {
            get {
                return ResourceManager.GetString("RootFolder", resourceCulture);
            }
        }

        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }

        public static string SearchInBrowser {
            get {
                return ResourceManager.GetString("SearchInBrowser", resourceCulture);
            }
        }

        public static string SearchPictograms {
            get {
                return ResourceManager.GetString("SearchPictograms", resourceCulture);
            }
        }

        public static string SelectedFolderDoesNotContainFiles {
            get {
                return ResourceManager.GetString("SelectedFolderDoesNotContainFiles", resourceCulture);
            }
        }

        public static string SendCapsToWebsite {
            get {
                return ResourceManager.GetString("SendCapsToWebsite", resourceCulture);
            }
        }

        public static string SendingInformationAboutCatalogsToServerWait {
            get {
                return ResourceManager.GetString("SendingInformationAboutCatalogsToServerWait", resourceCulture);
            }
        }

        public static string SendingInformationAboutWebsiteToServerWait {
            get {
                return ResourceManager.GetString("SendingInformationAboutWebsiteToServerWait", resourceCulture);
            }
        }

        public static string SendingInformationToServerWait {
            get {
                return ResourceManager.GetString("SendingInformationToServerWait", resourceCulture);
            }
        }

        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }

        public static string SortingSuccessfull {
            get {
                return ResourceManager.GetString("SortingSuccessfull", resourceCulture);
            }
        }

        public static string SortingWait {
            get {
                return ResourceManager.GetString("SortingWait", resourceCulture);
            }
        }

        public static string SuccessfullyConnectedWithWebsite {
            get {
                return ResourceManager.GetString("SuccessfullyConnectedWithWebsite", resourceCulture);
            }
        }

        public static string SuccessfullyDeletedCap {
            get {
                return ResourceManager.GetString("SuccessfullyDeletedCap", resourceCulture);
            }
        }

        public static string SuccessfullyLoadedFolderWithCollection {
            get {
                return ResourceManager.GetString("SuccessfullyLoadedFolderWithCollection", resourceCulture);
            }
        }

        public static string SuccessfullyLoadedPhotos {
            get {
                return ResourceManager.GetString("SuccessfullyLoadedPhotos", resourceCulture);
            }
        }

        public static string SuccessfullyRefreshedInformation {
            get {
                return ResourceManager.GetString("SuccessfullyRefreshedInformation", resourceCulture);
            }
        }

        public static string SuccessfullySavedImage {
            get {
                return ResourceManager.GetString("SuccessfullySavedImage", resourceCulture);
            }
        }

        public static string SuccessSentAllInformation {
            get {
                return ResourceManager.GetString("SuccessSentAllInformation", resourceCulture);
            }
        }

        public static string TooManyNestedFoldersMoveOrDelete {
            get {
                return ResourceManager.GetString("TooManyNestedFoldersMoveOrDelete", resourceCulture);
            }
        }

        public static string Unbottled {
            get {
                return ResourceManager.GetString("Unbottled", resourceCulture);
            }
        }

        public static string UnexpectedErrorDuringAuthentication {
            get {
                return ResourceManager.GetString("UnexpectedErrorDuringAuthentication", resourceCulture);
            }
        }

        public static string UnexpectedErrorWhileRefreshing {
            get {
                return ResourceManager.GetString("UnexpectedErrorWhileRefreshing", resourceCulture);
            }
        }

        public static string Updated {
            get {
                return ResourceManager.GetString("Updated", resourceCulture);
            }
        }

        public static string Username {
            get {
                return ResourceManager.GetString("Username", resourceCulture);
            }
        }

        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }

        public static string WebsiteAddress {
            get {
                return ResourceManager.GetString("WebsiteAddress", resourceCulture);
            }
        }

        public static string WrongWebsiteUrlLoginPassword {
            get {
                return ResourceManager.GetString("WrongWebsiteUrlLoginPassword", resourceCulture);
            }
        }

        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
