namespace BRAVATRO.Shell.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>The shell's strings (Resources.resx).</summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return _resourceManager ?? (_resourceManager = new ResourceManager("BRAVATRO.Shell.Properties.Resources", typeof(Resources).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string Add { get { return ResourceManager.GetString("Add", Culture); } }
        internal static string AlreadyExistsDoYouWantToReplaceIt { get { return ResourceManager.GetString("AlreadyExistsDoYouWantToReplaceIt", Culture); } }
        internal static string AnErrorOccurredWhileSendingTheEmail { get { return ResourceManager.GetString("AnErrorOccurredWhileSendingTheEmail", Culture); } }
        internal static string Authenticating { get { return ResourceManager.GetString("Authenticating", Culture); } }
        internal static string Cancel { get { return ResourceManager.GetString("Cancel", Culture); } }
        internal static string CannotOpenAndEmptyImage { get { return ResourceManager.GetString("CannotOpenAndEmptyImage", Culture); } }
        internal static string Connected { get { return ResourceManager.GetString("Connected", Culture); } }
        internal static string DownloadInformation { get { return ResourceManager.GetString("DownloadInformation", Culture); } }
        internal static string DownloadRawCodecLink { get { return ResourceManager.GetString("DownloadRawCodecLink", Culture); } }
        internal static string FileCannotBeOpened { get { return ResourceManager.GetString("FileCannotBeOpened", Culture); } }
        internal static string FileTypeIsNotSupported { get { return ResourceManager.GetString("FileTypeIsNotSupported", Culture); } }
        internal static string FilterCountTextFormat { get { return ResourceManager.GetString("FilterCountTextFormat", Culture); } }
        internal static string FilterNameAlreadyExists { get { return ResourceManager.GetString("FilterNameAlreadyExists", Culture); } }
        internal static string LoadingImageInformation { get { return ResourceManager.GetString("LoadingImageInformation", Culture); } }
        internal static string NewDeviceDetected { get { return ResourceManager.GetString("NewDeviceDetected", Culture); } }
        internal static string NgmTrayProject { get { return ResourceManager.GetString("NgmTrayProject", Culture); } }
        internal static string No { get { return ResourceManager.GetString("No", Culture); } }
        internal static string NoEMailClientInstalledMessage { get { return ResourceManager.GetString("NoEMailClientInstalledMessage", Culture); } }
        internal static string NoNetworkDetected { get { return ResourceManager.GetString("NoNetworkDetected", Culture); } }
        internal static string NoWebcamFound { get { return ResourceManager.GetString("NoWebcamFound", Culture); } }
        internal static string NoUpdateAvailable { get { return ResourceManager.GetString("NoUpdateAvailable", Culture); } }
        internal static string UpdateAvailable { get { return ResourceManager.GetString("UpdateAvailable", Culture); } }
        internal static string NotAllProjectItemsPresent { get { return ResourceManager.GetString("NotAllProjectItemsPresent", Culture); } }
        internal static string NotConnected { get { return ResourceManager.GetString("NotConnected", Culture); } }
        internal static string Ok { get { return ResourceManager.GetString("Ok", Culture); } }
        internal static string PP_AlignBottom { get { return ResourceManager.GetString("PP_AlignBottom", Culture); } }
        internal static string PP_AlignCenter { get { return ResourceManager.GetString("PP_AlignCenter", Culture); } }
        internal static string PP_AlignLeft { get { return ResourceManager.GetString("PP_AlignLeft", Culture); } }
        internal static string PP_AlignMiddle { get { return ResourceManager.GetString("PP_AlignMiddle", Culture); } }
        internal static string PP_AlignRight { get { return ResourceManager.GetString("PP_AlignRight", Culture); } }
        internal static string PP_AlignTop { get { return ResourceManager.GetString("PP_AlignTop", Culture); } }
        internal static string PP_ApplyOrCancel { get { return ResourceManager.GetString("PP_ApplyOrCancel", Culture); } }
        internal static string PP_BringForward { get { return ResourceManager.GetString("PP_BringForward", Culture); } }
        internal static string PP_BringToFront { get { return ResourceManager.GetString("PP_BringToFront", Culture); } }
        internal static string PP_Cliparts { get { return ResourceManager.GetString("PP_Cliparts", Culture); } }
        internal static string PP_Connection_Disconnected { get { return ResourceManager.GetString("PP_Connection_Disconnected", Culture); } }
        internal static string PP_DoYouWantToSaveChanges { get { return ResourceManager.GetString("PP_DoYouWantToSaveChanges", Culture); } }
        internal static string PP_DocumentFilter { get { return ResourceManager.GetString("PP_DocumentFilter", Culture); } }
        internal static string PP_DropObjects { get { return ResourceManager.GetString("PP_DropObjects", Culture); } }
        internal static string PP_NonLocalFile { get { return ResourceManager.GetString("PP_NonLocalFile", Culture); } }
        internal static string PP_Pictures { get { return ResourceManager.GetString("PP_Pictures", Culture); } }
        internal static string PP_SendBackward { get { return ResourceManager.GetString("PP_SendBackward", Culture); } }
        internal static string PP_SendToBack { get { return ResourceManager.GetString("PP_SendToBack", Culture); } }
        internal static string PP_Texts { get { return ResourceManager.GetString("PP_Texts", Culture); } }
        internal static string PP_Tool_Ellipse_Description { get { return ResourceManager.GetString("PP_Tool_Ellipse_Description", Culture); } }
        internal static string PP_Tool_Images_Description { get { return ResourceManager.GetString("PP_Tool_Images_Description", Culture); } }
        internal static string PP_Tool_Line_Description { get { return ResourceManager.GetString("PP_Tool_Line_Description", Culture); } }
        internal static string PP_Tool_Pen_Description { get { return ResourceManager.GetString("PP_Tool_Pen_Description", Culture); } }
        internal static string PP_Tool_Pencil_Description { get { return ResourceManager.GetString("PP_Tool_Pencil_Description", Culture); } }
        internal static string PP_Tool_Polygon_Description { get { return ResourceManager.GetString("PP_Tool_Polygon_Description", Culture); } }
        internal static string PP_Tool_Rectangle_Description { get { return ResourceManager.GetString("PP_Tool_Rectangle_Description", Culture); } }
        internal static string PP_Tool_Text_Description { get { return ResourceManager.GetString("PP_Tool_Text_Description", Culture); } }
        internal static string PP_Tool_Texts_Description { get { return ResourceManager.GetString("PP_Tool_Texts_Description", Culture); } }
        internal static string PP_Tool_UserImages_Description { get { return ResourceManager.GetString("PP_Tool_UserImages_Description", Culture); } }
        internal static string PP_UserPictures { get { return ResourceManager.GetString("PP_UserPictures", Culture); } }
        internal static string PictureFormat { get { return ResourceManager.GetString("PictureFormat", Culture); } }
        internal static string Processing { get { return ResourceManager.GetString("Processing", Culture); } }
        internal static string PromptSaveEffect { get { return ResourceManager.GetString("PromptSaveEffect", Culture); } }
        internal static string ResizedPhotos { get { return ResourceManager.GetString("ResizedPhotos", Culture); } }
        internal static string SelectedFolderAlreadyExcludedParentFolder { get { return ResourceManager.GetString("SelectedFolderAlreadyExcludedParentFolder", Culture); } }
        internal static string SelectedFolderNotUnderSelectSource { get { return ResourceManager.GetString("SelectedFolderNotUnderSelectSource", Culture); } }
        internal static string SerialNumberDlg_DaysLeft { get { return ResourceManager.GetString("SerialNumberDlg_DaysLeft", Culture); } }
        internal static string ShareOnline1 { get { return ResourceManager.GetString("ShareOnline1", Culture); } }
        internal static string SignIn { get { return ResourceManager.GetString("SignIn", Culture); } }
        internal static string TheTrayIsEmpty { get { return ResourceManager.GetString("TheTrayIsEmpty", Culture); } }
        internal static string UnableToConnectToFlickr { get { return ResourceManager.GetString("UnableToConnectToFlickr", Culture); } }
        internal static string Unknown { get { return ResourceManager.GetString("Unknown", Culture); } }
        internal static string WriteYourSubjectHere { get { return ResourceManager.GetString("WriteYourSubjectHere", Culture); } }
        internal static string WriteYourTextHere { get { return ResourceManager.GetString("WriteYourTextHere", Culture); } }
        internal static string Yes { get { return ResourceManager.GetString("Yes", Culture); } }
        internal static string YouAreLoggedIntoYourFacebookAccountAs { get { return ResourceManager.GetString("YouAreLoggedIntoYourFacebookAccountAs", Culture); } }
        internal static string YouAreLoggedIntoYourFlickrAccountAs { get { return ResourceManager.GetString("YouAreLoggedIntoYourFlickrAccountAs", Culture); } }
        internal static string YouAreNotLoggedIntoYourFacebookAccount { get { return ResourceManager.GetString("YouAreNotLoggedIntoYourFacebookAccount", Culture); } }
        internal static string YouAreNotLoggedIntoYourFlickrAccount { get { return ResourceManager.GetString("YouAreNotLoggedIntoYourFlickrAccount", Culture); } }
    }
}
